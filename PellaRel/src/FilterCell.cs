/*
 * Wraps a new FilterCellView in a list cell.
 */
using Xamarin.Forms;

namespace PellaRel
{
    public class FilterCell : ViewCell
    {
        public FilterCell()
        {
            View = new FilterCellView();
        }
    }
}
