/*
 * The content of an incident cell: street sign, direction, locations, age, delay and extent.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public partial class IncidentCellView : ContentView
	{
		public IncidentCellView()
		{
			InitializeComponent();
		}
	}
}
