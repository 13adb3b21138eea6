/*
 * Provides the fixed set of states built from a short-code to name table; Init fills the item list
 * once, and ResetAsync lets it be filled again.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace PellaRel
{
	public class StateStore : MyStore<State>
	{		
		List<State> fixedList = null;		
		bool initialized;

		/// <summary>
		/// Keys become State.ShortName, which RoadStore matches against the codes in streets.json.
		/// </summary>
		Dictionary<string,string> fixedStates = new Dictionary<string, string> {
			{ "BW", "Baden-Württemberg" },
			{ "BY", "Bayern" },
			{ "BE", "Berlin" },
			{ "BB", "Brandenburg" },
			{ "HB", "Bremen" },
			{ "HH", "Hamburg" },
			{ "HE", "Hessen" },
			{ "MV", "Mecklenburg-Vorpommern" },
			{ "NI", "Niedersachsen" },
			{ "NW", "Nordrhein-Westfalen" },
			{ "RP", "Rheinland-Pfalz" },
			{ "SL", "Saarland" },
			{ "ST", "Sachsen-Anhalt" },
			{ "SN", "Sachsen" },
			{ "SH", "Schleswig-Holstein" },
			{ "TH", "Thüringen" },
		};

		public async override Task Init()
		{
			if (initialized) return;

			await base.Init();
			initialized = true;

			// load an fix default list
			if (fixedList == null)
			{
				fixedList = new List<State>();
				foreach (var state in fixedStates)
				{
					fixedList.Add(new State { ShortName = state.Key, Name = state.Value });
				}
			}
			else
			{
				// check the values
				foreach (var state in fixedList)
				{
					state.IsChecked = true;
				}
			}

			items.AddRange(fixedList);
		}

		public override async Task ResetAsync()
		{
			// Reset clears items through the base store and lets the next Init add the list again.
			initialized = false;
			await base.ResetAsync();
		}
	}
}
