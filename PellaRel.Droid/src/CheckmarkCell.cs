/*
 * Android cell view whose accessory is a checkbox and which shows no image. Every change of the
 * checkbox is written back to the IsChecked property of the cell object held in Cell.
 */
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using CheckBox = Android.Widget.CheckBox;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class CheckmarkCell : BaseCellView, CompoundButton.IOnCheckedChangeListener
    {
        public CheckmarkCellView Cell { get; set; }

        public CheckmarkCell(Context context, Cell cell) : base(context, cell)
        {
            var checkbox = new CheckBox(context);
            checkbox.SetOnCheckedChangeListener(this);

            SetAccessoryView(checkbox);
            SetImageVisible(false);
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // The renderer assigns Cell on every bind, so this always writes to the item the view
            // currently shows.
            Cell.IsChecked = isChecked;
        }
    }
}
