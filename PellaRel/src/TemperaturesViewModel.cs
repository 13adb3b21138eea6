/*
 * View-model holding a bindable AskForMigrate flag that starts true.
 */
using Xamarin.Forms;

namespace PellaRel
{
    public class TemperaturesViewModel : MyViewModel
    {
		private bool askForMigrate = true;
		public bool AskForMigrate
		{
			get { return askForMigrate; }
			set { SetProperty(ref askForMigrate, value); }
		}
    }
}
