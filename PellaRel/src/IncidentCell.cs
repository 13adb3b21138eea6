/*
 * A list cell whose content is a new IncidentCellView for each cell instance.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class IncidentCell : ViewCell
	{
		public IncidentCell()
		{
			View = new IncidentCellView();
		}
	}
}
