/*
 * Renders CheckmarkCellView rows in Android lists using CheckmarkCell views. GetCellCore reuses a
 * recycled CheckmarkCell when one is passed in and points it at the current cell. It then copies
 * text, check state, height and enabled state onto the view. OnCellPropertyChanged pushes later
 * property changes to the same view, held in _view.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PellaRel.CheckmarkCellView), typeof(PellaRel.Droid.CheckmarkCellRenderer))]
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using CheckBox = Android.Widget.CheckBox;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using System.ComponentModel;

    public class CheckmarkCellRenderer : TextCellRenderer
    {
        internal CheckmarkCell _view { get; private set; }

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {


            var cellView = (CheckmarkCellView)Cell;

            // Android hands back scrolled-off views as convertView. Only one that is already a
            // CheckmarkCell is reused; anything else, including null, gets a fresh view.
            if ((_view = convertView as CheckmarkCell) == null)
                _view = new CheckmarkCell(context, item);

            // Assigned before UpdateCheckmark, because setting the checkbox can fire the view's
            // listener, which writes into this Cell. Otherwise a recycled view would update the
            // row it showed before.
            _view.Cell = cellView;
            UpdateText();
            UpdateCheckmark();
            UpdateHeight();
            UpdateIsEnabled(_view, cellView);
            return _view;
        }


        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == Xamarin.Forms.TextCell.TextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (args.PropertyName == CheckmarkCellView.IsCheckedProperty.PropertyName)
            {
                UpdateCheckmark();
            }
            else if (args.PropertyName == "RenderHeight")
            {
                UpdateHeight();
            }
            else if (args.PropertyName == Xamarin.Forms.Cell.IsEnabledProperty.PropertyName)
            {
                // The enabled state is read from the sender, the cell whose property changed.
                UpdateIsEnabled(_view, (CheckmarkCellView)sender);
            }
        }

        private void UpdateIsEnabled(CheckmarkCell cell, CheckmarkCellView cellView)
        {
            cell.Enabled = cellView.IsEnabled;
            // CheckmarkCell's constructor sets the accessory to a CheckBox; the null check only
            // matters if some other accessory is present.
            var checkBox = cell.AccessoryView as CheckBox;
            if (checkBox != null)
                checkBox.Enabled = cellView.IsEnabled;
        }

        private void UpdateHeight()
        {
            _view.SetRenderHeight(Cell.RenderHeight);
        }

        private void UpdateText()
        {
            _view.MainText = ((CheckmarkCellView)Cell).Text;
        }

        /// <summary>
        /// The cast relies on the accessory being the CheckBox made by CheckmarkCell. When the
        /// state actually changes, Android calls the view's listener, which writes the same value
        /// back to IsChecked.
        /// </summary>
        private void UpdateCheckmark()
        {
            ((CheckBox)(_view.AccessoryView)).Checked = ((CheckmarkCellView)Cell).IsChecked;
        }
    }
}
