using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class AccountTests
	{
		readonly PhoneFixture phone;

		public AccountTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		[Fact]
		public void SignInStoresTheTokenSyncsAndClosesTheLogin()
		{
			var before = DateTime.UtcNow;
			var email = phone.SignIn();

			Assert.NotNull(MySettings.Current.AuthenticationToken);
			Assert.DoesNotContain(phone.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList()),
				p => p is NavigationPage n && n.RootPage is LoginPage);
			phone.WaitFor(() => MySettings.Current.LastSync >= before, "the initial sync");
			phone.WaitFor(() => MySettings.Current.UserProfile.Email == email, "the profile");
		}

		[Theory]
		[InlineData("", "secret1", "Please enter your e-mail address.")]
		[InlineData("someone@pellarel.example", "", "Please enter your password.")]
		[InlineData(null, "wrong-password", "Please check your e-mail address and password.")]
		public void SignInWithMissingOrWrongInputAlertsAndStaysSignedOut(string email, string password, string message)
		{
			var login = phone.OpenLogin();
			phone.Type(phone.Find<Entry>(login, e => !e.IsPassword), email ?? phone.NewAccount());
			phone.Type(phone.Find<Entry>(login, e => e.IsPassword), password);
			phone.Tap(phone.Find<Button>(login, b => b.Text == "Sign in"));

			var alert = phone.Answer(email == null ? "Unable to sign in" : "Sign in", "OK");
			Assert.Equal(message, alert.Message);
			Assert.False(MySettings.Current.IsLoggedIn);
			Assert.IsType<LoginPage>(phone.OnMain(phone.Top));
		}
	}
}
