/*
 * Provides the fixed list of roads read from the embedded streets.json resource, each linked both
 * ways to the states whose short names it lists. The State objects come from the state store, so
 * that store's states gain their Roads entries here.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;

namespace PellaRel
{
	public class RoadStore : MyStore<Road>
	{
		List<Road> fixedList = null;
		IStore<State> stateStore;
		bool initialized;

		public RoadStore()
		{
			stateStore = DependencyService.Get<IStore<State>>();
		}

		public async override Task Init()
		{			
			if (initialized) return;

			await base.Init();
			initialized = true;

			// load an fix default list
			if (fixedList == null)
			{
				fixedList = new List<Road>();

				// States are loaded first so the short names in the JSON can be resolved; names
				// with no matching state are skipped.
				var states = (await stateStore.GetItemsAsync()).ToList();

				var assembly = typeof(RoadStore).GetTypeInfo().Assembly;
				using (var reader = new StreamReader(assembly.GetManifestResourceStream("PellaRel.streets.json")))
				{
					// The JSON maps each road name to an array of state short names.
					var obj = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(reader.ReadToEnd());
					foreach (var kvp in obj)
					{
						var road = new Road { Name = kvp.Key };
						var array = kvp.Value;
						for (int i = 0; i < array.Length; i++)
						{
							var tmcState = array[i];
							var state = states.Find(arg => arg.ShortName == tmcState);
							if (state != null)
							{
								road.States.Add(state);
								state.Roads.Add(road);
							}
						}
						fixedList.Add(road);
					}
				}
			}
			else
			{
				// check the values
				foreach (var road in fixedList)
				{
					road.IsChecked = true;
				}
			}

			items.AddRange(fixedList);
		}

		public override async Task ResetAsync()
		{
			// Clearing the flag lets the next Init refill items.
			initialized = false;
			await base.ResetAsync();
		}
	}
}
