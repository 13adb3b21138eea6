/*
 * Shows the current selection of states, highways, roads and categories, opens a FilterOptionsPage
 * for each, and lists saved filters that can be applied or cleared. The persist flag is cleared
 * while a child page is pushed or a saved filter is applied, so OnDisappearing stores the
 * selection only when the user leaves this page normally. On that path it saves through the view
 * model, or, when a checked set is empty, sends an alert and clears the current filter. UpdatePage
 * refreshes the detail texts and rebuilds the saved-filter rows once LoadFiltersAsync completes.
 */
using System;
using System.Linq;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
	public partial class FilterPage : ContentPage
	{
		private FilterViewModel vm;
		private FilterViewModel ViewModel => vm ?? (vm = BindingContext as FilterViewModel);
		private bool persist;

		public FilterPage ()
		{
			persist = true;
			InitializeComponent ();
			NavigationPage.SetBackButtonTitle (this, "");
			BindingContext = vm = new FilterViewModel ();
			// Passing true loads states, roads and categories and applies the stored
			// CurrentFilter, or checks every option when no stored filter is found.
			ViewModel.OptionsCommand.Execute (true);

			var cell = new TextCell {
				Text = Resx.Resources.FilterOptionsReset
			};
			// Reset clears the current filter name, so the forced reload checks every option again
			// before the page redraws.
			cell.Tapped += (sender, e) => {
				MySettings.Current.CurrentFilter = null;
				ViewModel.OptionsCommand.Execute (true);
				UpdatePage ();
			};
			TableSectionFilter.Add (cell);
		}

		async void FilterStatesCellView_Tapped (object sender, EventArgs e)
		{
			// Pushing a child page makes this page disappear; clearing persist first keeps
			// OnDisappearing from saving, and it is set back once the push completes.
			persist = false;
			App.Logger.TrackPage (Pages.FilterStates.ToString ());
			await MyNavigation.PushAsync (Navigation, new FilterOptionsPage (vm.AvailableStates.ToList<Checkable> (), Resx.Resources.FilterOptionsStates), true);
			persist = true;
		}

		async void FilterHighwaysCellView_Tapped (object sender, EventArgs e)
		{
			persist = false;
			App.Logger.TrackPage (Pages.FilterHighways.ToString ());
			await MyNavigation.PushAsync (Navigation, new FilterOptionsPage (vm.AvailableHighways.ToList<Checkable> (), Resx.Resources.FilterOptionsHighways), true);
			persist = true;
		}

		async void FilterRoadsCellView_Tapped (object sender, EventArgs e)
		{
			persist = false;
			App.Logger.TrackPage (Pages.FilterRoads.ToString ());
			await MyNavigation.PushAsync (Navigation, new FilterOptionsPage (vm.AvailableRoads.ToList<Checkable> (), Resx.Resources.FilterOptionsRoads), true);
			persist = true;
		}

		async void FilterCategoriesCellView_Tapped (object sender, EventArgs e)
		{
			persist = false;
			App.Logger.TrackPage (Pages.FilterCategories.ToString ());
			await MyNavigation.PushAsync (Navigation, new FilterOptionsPage (vm.Categories.ToList<Checkable> (), Resx.Resources.FilterOptionsCategories), true);
			persist = true;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			UpdatePage ();
		}

		protected async override void OnDisappearing ()
		{
			base.OnDisappearing ();

			if (persist) {
				if (vm.States.Count (arg => arg.IsChecked) > 0 &&
					vm.States.Count (arg => arg.IsChecked) > 0 &&
					vm.Categories.Count (arg => arg.IsChecked) > 0) {
					await ViewModel.PersistsFilterAsync ();
				} else {
					MessagingService.Current.SendMessage ("message", new MessagingServiceAlert {
						Title = Resx.Resources.AlertFilterStoreFailedTitle,
						Message = Resx.Resources.AlertFilterStoreFailedDescription,
						Cancel = Resx.Resources.OkLabel
					});
					MySettings.Current.CurrentFilter = null;
				}
			}
		}

		public void OnResume ()
		{
			UpdatePage ();
		}

		private void UpdatePage ()
		{
			// The view model returns the literal "All" when every available item is checked; here
			// it is swapped for the localized text.
			FilterStatesCellView.Detail = vm.SelectedStatesString.Replace ("All", Resx.Resources.FilterAllOptionString);
			FilterHighwaysCellView.Detail = vm.SelectedHighwaysString.Replace ("All", Resx.Resources.FilterAllOptionString);
			FilterRoadsCellView.Detail = vm.SelectedRoadsString.Replace ("All", Resx.Resources.FilterAllOptionString);
			FilterCategoriesCellView.Detail = vm.SelectedCategoriesTranslatedString.Replace ("All", Resx.Resources.FilterAllOptionString);

			// Load filters
			vm.LoadFiltersAsync ().ContinueWith (result => {
				Device.BeginInvokeOnMainThread (() => {
					TableSectionFilters.Clear ();
					foreach (var filter in vm.FiltersSorted) {
						var cell = new FilterCell {
							BindingContext = filter
						};
						cell.Tapped += async (sender, e) => {
							// Applying a saved filter stores its name as CurrentFilter and pops
							// the page without saving the on-screen selection.
							persist = false;
							MySettings.Current.CurrentFilter = filter.Name;
							await Navigation.PopAsync();
							persist = true;
						};
						TableSectionFilters.Add (cell);	
					}

					// The history reset row is added only when more than one saved filter exists;
					// tapping it removes the non-favorite filters and redraws.
					if (vm.Filters.Count () > 1) {
						var resetCell = new TextCell {
							Text = Resx.Resources.FilterHistoryReset
						};
						resetCell.Tapped += async (sender, e) => {
							await vm.ResetFilterAsync ();
							UpdatePage ();
						};
						TableSectionFilters.Add (resetCell);
					}
				});
			});
		}
	}
}
