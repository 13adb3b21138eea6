/*
 * Drives the sign-in, sign-up, Facebook, password-reset and sign-out flows through the shared
 * PhoneFixture. The tests type into the real pages' entries and tap their buttons, then check
 * MySettings.Current, the navigation stack and what the server returns for the user. The
 * constructor calls Reset before each test.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// Tests in the "Phone" collection share one PhoneFixture, and xUnit runs tests of one
	/// collection one after another, so they never drive the app at the same time.
	/// </summary>
	[Collection("Phone")]
	public class AccountTests
	{
		readonly PhoneFixture phone;

		public AccountTests(PhoneFixture fixture)
		{
			phone = fixture;
			// xUnit creates a new instance for every test, so Reset runs once before each test
			// against the shared fixture.
			phone.Reset();
		}

		[Fact]
		public void SignInStoresTheTokenSyncsAndClosesTheLogin()
		{
			// This is taken before signing in, so a LastSync at or after it can only come from the
			// sync that follows this sign-in.
			var before = DateTime.UtcNow;
			var email = phone.SignIn();

			Assert.NotNull(MySettings.Current.AuthenticationToken);
			// The login sits on the modal stack as the root of a NavigationPage, and the stack is
			// copied on the main thread, where navigation state lives.
			Assert.DoesNotContain(phone.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList()),
				p => p is NavigationPage n && n.RootPage is LoginPage);
			// The sync and the profile load finish later, so they are waited for rather than
			// asserted at once; the text names what was awaited.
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
			// A null e-mail is replaced by a newly created account's address, so that row reaches
			// the server with a real address and a wrong password.
			phone.Type(phone.Find<Entry>(login, e => !e.IsPassword), email ?? phone.NewAccount());
			phone.Type(phone.Find<Entry>(login, e => e.IsPassword), password);
			phone.Tap(phone.Find<Button>(login, b => b.Text == "Sign in"));

			// The missing-field rows expect the title "Sign in", while the wrong-password row
			// expects "Unable to sign in".
			var alert = phone.Answer(email == null ? "Unable to sign in" : "Sign in", "OK");
			Assert.Equal(message, alert.Message);
			Assert.False(MySettings.Current.IsLoggedIn);
			// Top is read on the main thread; the login staying on top shows that the failed
			// attempt did not close it.
			Assert.IsType<LoginPage>(phone.OnMain(phone.Top));
		}
	

		/// <summary>
		/// Reaches the e-mail form through login, then the register page, waiting for each page
		/// before tapping on it.
		/// </summary>
		SignupPage OpenSignup()
		{
			phone.OpenLogin();
			phone.Tap("Sign up");
			phone.WaitForPage<RegisterPage>();
			phone.Tap("Sign up with e-mail");
			return phone.WaitForPage<SignupPage>();
		}

		void FillSignup(SignupPage page, string email, string password, string confirmation)
		{
			// The entries are taken in tree order: e-mail, password, confirmation. Reordering the
			// page's fields would mix up these indexes.
			var entries = phone.OnMain(() => PhoneFixture.Descendants(page).OfType<Entry>().ToList());
			phone.Type(entries[0], email);
			phone.Type(entries[1], password);
			phone.Type(entries[2], confirmation);
			phone.Tap(phone.Find<Button>(page, b => b.Text == "Sign up"));
		}

		[Theory]
		[InlineData("", "secret1", "secret1", "Please enter your e-mail address.")]
		[InlineData("new@pellarel.example", "", "", "Please enter your password.")]
		[InlineData("new@pellarel.example", "secret1", "", "Please confirm your password.")]
		[InlineData("new@pellarel.example", "secret1", "secret2", "The passwords do not match.")]
		public void SignUpWithMissingOrDifferingInputAlerts(string email, string password, string confirmation, string message)
		{
			FillSignup(OpenSignup(), email, password, confirmation);

			Assert.Equal(message, phone.Answer("Sign up", "OK").Message);
			Assert.False(MySettings.Current.IsLoggedIn);
		}

		[Fact]
		public void SignUpRegistersSignsInAndTellsOfTheConfirmationMail()
		{
			// The GUID makes the address new on every run, because a taken address makes sign-up
			// fail, as SignUpWithATakenAddressAlerts shows.
			var email = $"new-{Guid.NewGuid():N}@pellarel.example";
			FillSignup(OpenSignup(), email, "secret1", "secret1");

			var alert = phone.Answer("Confirm your e-mail address", "OK");
			Assert.Contains(email, alert.Message);
			Assert.True(MySettings.Current.IsLoggedIn);
			// The server's /users answer confirms that the account exists under that address.
			Assert.Equal(email, phone.Server("GET", "/users")["data"]["email"].ToString());
		}

		[Fact]
		public void SignUpWithATakenAddressAlerts()
		{
			// NewAccount's address is already registered, so signing up with it again must be
			// refused.
			FillSignup(OpenSignup(), phone.NewAccount(), "secret1", "secret1");

			phone.Answer("Unable to sign up", "OK");
			Assert.False(MySettings.Current.IsLoggedIn);
		}

		[Fact]
		public void FacebookSignsInFromTheLoginAndTheRegisterPage()
		{
			phone.Tap(phone.Find<Button>(phone.OpenLogin(), b => b.Text == "Continue with Facebook"));
			// The sign-in has finished once the user is logged in and the login page is no longer
			// on top.
			phone.WaitFor(() => MySettings.Current.IsLoggedIn && !(phone.Top() is LoginPage), "the Facebook sign-in");
			var first = phone.Server("GET", "/users")["data"]["email"].ToString();
			Assert.Contains("facebook", first);

			phone.Reset();
			phone.OpenLogin();
			phone.Tap("Sign up");
			phone.Tap(phone.Find<Button>(phone.WaitForPage<RegisterPage>(), b => b.Text == "Continue with Facebook"));
			phone.WaitFor(() => MySettings.Current.IsLoggedIn && !(phone.Top() is RegisterPage), "the Facebook sign-up");
			// Both entry points must lead to the same server-side user as the first sign-in.
			Assert.Equal(first, phone.Server("GET", "/users")["data"]["email"].ToString());
		}

		[Fact]
		public void ResetPasswordSendsTheMailForAKnownAddressOnly()
		{
			var email = phone.NewAccount();
			var login = phone.OpenLogin();
			phone.Type(phone.Find<Entry>(login, e => !e.IsPassword), email);
			phone.Tap("Forgot password?");
			Assert.Contains(email, phone.Answer("Reset password", "OK").Message);

			// The same login page is reused; the different alert title for an unknown address
			// shows the request was refused.
			phone.Type(phone.Find<Entry>(login, e => !e.IsPassword), "nobody@pellarel.example");
			phone.Tap("Forgot password?");
			phone.Answer("Unable to reset password", "OK");
		}

		[Fact]
		public void SignOutDropsThePushInstallationAndTheToken()
		{
			phone.SignIn();
			// The token is kept because the sign-out clears it, yet it is still needed to query
			// the installation afterwards.
			var token = MySettings.Current.AuthenticationToken;
			phone.WaitFor(() => phone.Server("GET", "/push/installation", token)["data"].Any(), "the push installation");
			// ServeAds is set to false first, so finding it true afterwards shows that the
			// sign-out turned it back on.
			phone.OnMain(() => MySettings.Current.ServeAds = false);

			var settings = phone.OpenDetail<SettingsPage>(4);
			// The first toolbar item of the settings page starts the sign-out.
			phone.Tap(phone.OnMain(() => settings.ToolbarItems.First()));

			phone.WaitFor(() => !MySettings.Current.IsLoggedIn, "the sign-out");
			Assert.Null(MySettings.Current.AuthenticationToken);
			Assert.True(MySettings.Current.ServeAds);
			phone.WaitFor(() => !phone.Server("GET", "/push/installation", token)["data"].Any(), "the dropped installation");
		}
	}
}
