/*
 * Lets the user pick a subset of Checkable options, with a toggle row that flips the view model's
 * AllOption between select-all and deselect-all. The constructor builds the view model from the
 * passed list, and UpdatePage rebuilds one CheckmarkCellView per option whenever the page appears
 * or resumes. Leaving by Done or back is allowed only when CheckOptions accepts the selection;
 * otherwise an alert is sent and the page stays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
	public partial class FilterOptionsPage : ContentPage
	{
		private FilterOptionsViewModel vm;
		private FilterOptionsViewModel ViewModel => vm ?? (vm = BindingContext as FilterOptionsViewModel);

		public FilterOptionsPage (List<Checkable> options, string title = null)
		{
			InitializeComponent ();
			NavigationPage.SetHasBackButton (this, false);
			if (title != null)
				Title = title;

			BindingContext = vm = new FilterOptionsViewModel (options);
			// Keeps the toggle label in step whenever AllOption changes, whether from the toggle
			// row or elsewhere.
			vm.AllOption.PropertyChanged += AllOption_PropertyChanged;

			ToolbarItemDone.Command = new Command (async () => {
				if (vm.IsBusy)
					return;

				if (CheckOptions ())
					await Navigation.PopAsync ();
			});
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			UpdatePage ();
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
		}

		public void OnResume ()
		{
			UpdatePage ();
		}

		private void UpdatePage ()
		{
			UpdateToggleText ();
			TableSectionOptions.Clear ();
			foreach (var option in vm.Options) {
				TableSectionOptions.Add (new CheckmarkCellView {
					BindingContext = option
				});
			}
		}

		void AllOption_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			UpdateToggleText ();
		}

		void UpdateToggleText ()
		{
			if (vm.AllOption.IsChecked)
				TextCellToggle.Text = Resx.Resources.FilterOptionsDeselectAll;
			else
				TextCellToggle.Text = Resx.Resources.FilterOptionsSelectAll;
		}

		void TextCellToggle_Tapped (object sender, EventArgs e)
		{
			vm.AllOption.IsChecked = !vm.AllOption.IsChecked;
		}

		protected override bool OnBackButtonPressed ()
		{
			// Returning true cancels the back navigation, so a rejected selection keeps the page
			// open.
			return !CheckOptions () || base.OnBackButtonPressed ();
		}

		private bool CheckOptions ()
		{
			// With AllOption checked the count stays 0 and the method returns true. Otherwise, say
			// 6 options are checked: the count reaches 6, one alert is sent, the loop stops, and 6
			// <= 5 gives false. With 0 checked, the alert is sent and false is returned.
			int checkedCount = 0;
			if (!vm.AllOption.IsChecked) {
				foreach (var option in vm.Options) {
					if (option.IsChecked) {
						checkedCount++;
					}
					if (checkedCount > 5) {
						MessagingService.Current.SendMessage ("message", new MessagingServiceAlert {
							Title = Resx.Resources.AlertFilterOptionsInvalidTitle,
							Message = Resx.Resources.AlertFilterOptionsInvalidDescription,
							Cancel = Resx.Resources.OkLabel
						});
						break;
					}
				}

				if (checkedCount == 0) {

					MessagingService.Current.SendMessage ("message", new MessagingServiceAlert {
						Title = Resx.Resources.AlertFilterOptionsInvalidTitle,
						Message = Resx.Resources.AlertFilterOptionsInvalidDescription,
						Cancel = Resx.Resources.OkLabel
					});

					return false;
				}
			}

			// only five roads
			return checkedCount <= 5;
		}
	}
}
