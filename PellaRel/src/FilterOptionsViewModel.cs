/*
 * Keeps an "All" checkbox in step with a list of Checkable options: toggling All copies its state
 * to every option, and toggling an option recomputes All as true only when all options are
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PellaRel
{
	public class FilterOptionsViewModel : MyViewModel
	{
		public bool optionSet;
		public bool allSet;

		public Checkable AllOption { get; set; }
		public List<Checkable> Options { get; }

		public FilterOptionsViewModel(List<Checkable> options)
		{
			Options = options;

			AllOption = new Checkable
			{
				Name = "All",
				IsChecked = Options.Count() == Options.Count(arg => arg.IsChecked)
			};

			AllOption.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Checkable.IsChecked) && !optionSet)
				{
					allSet = true;

					foreach (var option in Options)
					{
						option.IsChecked = AllOption.IsChecked;
					}

					allSet = false;
				}
			};

			foreach (var option in Options)
			{
				option.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == nameof(option.IsChecked) && !allSet)
					{
						// Raising optionSet stops the AllOption handler from copying the
						// recomputed value back onto every option; allSet does the reverse while a
						// bulk copy runs.
						optionSet = true;

						if (!option.IsChecked && AllOption.IsChecked)
						{
							AllOption.IsChecked = false;
						}

						AllOption.IsChecked = Options.Count == Options.Count(arg => arg.IsChecked);

						optionSet = false;
					}

				};
			}
		}
	}
}
