/*
 * Offers switches for usage analytics and crash reporting. Each switch records an opt-out in the
 * settings and passes it on to the reporting services.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PellaRel.Resx;

namespace PellaRel
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AnonymousDataPage : ContentPage
  {
    SettingsViewModel vm;

    SettingsViewModel ViewModel => vm ?? (vm = BindingContext as SettingsViewModel);


    public AnonymousDataPage ()
    {
      InitializeComponent();

      BindingContext = vm = new SettingsViewModel();
    }

    void SwitchCellAnalytics_OnChanged(object sender, ToggledEventArgs e)
    {
      // A switch that is on means reporting is enabled; the settings store the inverse as an
      // opt-out.
      var analyticsEnabled = e.Value;

      vm.Settings.OptOutAnalytics = !analyticsEnabled;

      DependencyService.Get <IHockeyAppMetrics> ().OptOut (!analyticsEnabled);
      DependencyService.Get <IFirebaseAnalytics> ().OptOut (!analyticsEnabled);
    }


    void SwitchCellCrashes_OnChanged(object sender, ToggledEventArgs e)
    {
      var crashesEnabled = e.Value;

      // The crash opt-out is stored and passed only to the HockeyApp crash service.
      vm.Settings.OptOutCrashes = !crashesEnabled;

      DependencyService.Get <IHockeyAppCrashes> ().OptOut (!crashesEnabled);
    }
  }
}
