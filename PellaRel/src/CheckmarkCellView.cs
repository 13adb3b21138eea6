/*
 * A text cell that mirrors a Checkable's IsChecked in both directions. It listens to the bound
 * item's change events and copies its state into the bindable IsChecked property. It also writes
 * the cell's own changes back to the item, so a tap toggles the underlying item.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class CheckmarkCellView : TextCell
	{
		public static BindableProperty IsCheckedProperty =
			BindableProperty.Create(
			nameof(IsChecked), typeof(bool), typeof(CheckmarkCellView),
			false, BindingMode.TwoWay);

		private Checkable checkable;

		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Unhook the previous item first, so a reused cell stops reacting to, and writing
			// into, an item it no longer shows.
			if (checkable != null)
				checkable.PropertyChanged -= CheckablePropertyChanged;
			checkable = BindingContext as Checkable;
			if (checkable != null)
			{
				checkable.PropertyChanged += CheckablePropertyChanged;

				Text = checkable.DisplayName;
				IsChecked = checkable.IsChecked;
			}
		}

		void CheckablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
				IsChecked = checkable.IsChecked;
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Writes back only when a Checkable is bound; with any other binding context the cell
			// keeps its own state.
			if ((propertyName == IsCheckedProperty.PropertyName) && (checkable != null))
				checkable.IsChecked = IsChecked;
		}

		protected override void OnTapped()
		{
			base.OnTapped();

			// Bubble value change event to the parent
			IsChecked = !IsChecked;
		}
	}
}
