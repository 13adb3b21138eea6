[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyHockeyAppMetrics))]
namespace PellaRel.Droid
{
    /// <summary>
    /// The analytics opt-out switches HockeyApp's metrics off, as MainActivity does at start.
    /// </summary>
    public class MyHockeyAppMetrics : IHockeyAppMetrics
    {
        public void OptOut(bool optout = true)
        {
            HockeyApp.MetricsManager.Disabled = optout;
        }
    }
}
