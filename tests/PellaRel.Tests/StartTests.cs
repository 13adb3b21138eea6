using PellaRel.Droid;
using Android.Widget;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class StartTests
	{
		readonly PhoneFixture fixture;

		public StartTests(PhoneFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void TheAppStartsOnTheIncidentsWithTheMenuAndOpensTheWalkthroughOnce()
		{
			fixture.WaitForLine("[screen] WalkthroughPage");

			Assert.True(fixture.HasLine("[screen] RootPageAndroid"));
			Assert.True(fixture.HasLine("[screen] IncidentsPage"));
			Assert.True(fixture.HasLine("[text] userName: Sign in"));
			var root = Assert.IsType<RootPageAndroid>(Application.Current.MainPage);
			var menu = (MenuRenderer)fixture.Phone.Activity.RendererOf(((MenuPage)root.Master).Content);
			Assert.NotNull(menu.Control.GetHeaderView(0).FindViewById<TextView>(Resource.Id.userName));
			Assert.Equal(1, MySettings.LastSeenWalkthrough);
			Assert.Empty(fixture.Phone.Loop.Errors);
		}
	}
}
