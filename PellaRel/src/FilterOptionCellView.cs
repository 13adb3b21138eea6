/*
 * A TextCell subclass that adds nothing, so it behaves as a plain TextCell.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class FilterOptionCellView : TextCell
	{
		public FilterOptionCellView()
		{
		}
	}
}
