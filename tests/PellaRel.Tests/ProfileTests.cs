/*
 * Covers the profile pages on the shared phone: creating a profile after the first sign-in,
 * loading and saving the update page through the server, failed saves and failed photo changes,
 * and uploading and removing the photo. Tests type and tap on the pages, then read the server's
 * /users data to see what was saved. Dates are typed in the short date format of the current
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class ProfileTests
	{
		readonly PhoneFixture phone;

		public ProfileTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		/// <summary>
		/// Formatted on the main thread with the current culture, so the typed date has the format
		/// the page parses.
		/// </summary>
		string ShortDate(DateTime date) => phone.OnMain(() => date.ToString("d", CultureInfo.CurrentCulture));

		[Fact]
		public void TheFirstSignInOpensProfileCreationOnceAndSavesWhatWasTyped()
		{
			phone.OnMain(() => MySettings.LastSeenProfile = 0);
			phone.SignIn();
			var page = phone.WaitForPage<ProfileCreatePage>();
			Assert.Equal(1, MySettings.LastSeenProfile);

			phone.Type(page.FindByName<Entry>("EntryRealname"), "Erika Mustermann");
			// Picker index 1 is expected to be saved as gender "f".
			phone.OnMain(() => page.FindByName<Picker>("PickerGender").SelectedIndex = 1);
			// The short date typed here is expected on the server as "1990-02-01".
			phone.Type(page.FindByName<Entry>("EntryBirthday"), ShortDate(new DateTime(1990, 2, 1)));

			// A bracket is looked for as typed.
			phone.Type(page.FindByName<Entry>("EntryCar"), "golf (");
			// Two typed characters suggest at most five cars, the matched word in bold.
			phone.Type(page.FindByName<Entry>("EntryCar"), "vw");
			var suggestions = phone.OnMain(() => page.FindByName<StackLayout>("StackLayoutSuggestions").Children.Cast<Label>().ToList());
			Assert.Equal(5, suggestions.Count);
			Assert.Equal("VW Golf", suggestions[0].FormattedText.ToString());
			// The span matching the typed "VW" is bold.
			Assert.Equal(FontAttributes.Bold, suggestions[0].FormattedText.Spans.Single(s => s.Text == "VW").FontAttributes);
			phone.Tap(suggestions[0]);
			Assert.Equal("VW Golf", page.FindByName<Entry>("EntryCar").Text);

			// Saving only starts once the page has finished loading the profile.
			phone.WaitFor(() => !((ProfileViewModel)page.BindingContext).IsBusy, "the loaded profile");
			phone.Tap("Save");
			phone.WaitFor(() => !(phone.Top() is ProfileCreatePage), "the saved profile");
			var user = phone.Server("GET", "/users")["data"];
			Assert.Equal("Erika Mustermann", user["realname"].ToString());
			Assert.Equal("f", user["gender"].ToString());
			Assert.Equal("1990-02-01", user["birthday"].ToString());
			Assert.Equal("VW Golf", user["car"].ToString());

			// Once seen, it does not open again.
			phone.Reset();
			// With LastSeenProfile already 1, the sign-in must not open profile creation.
			phone.OnMain(() => MySettings.LastSeenProfile = 1);
			phone.SignIn();
			// The 1.5-second wait gives a creation page time to appear if it were going to.
			Thread.Sleep(1500);
			Assert.IsNotType<ProfileCreatePage>(phone.OnMain(phone.Top));
		}

		[Fact]
		public void TheProfileUpdateLoadsFromTheServerAndSavesTheChanges()
		{
			phone.SignIn();
			phone.ServerJson("/users", "{\"realname\":\"Max\",\"gender\":\"m\",\"birthday\":\"1985-12-24\",\"car\":\"Opel Corsa\"}");

			// The profile is stored before the page opens, so the picker shows it at once.
			phone.OnMain(() => DependencyService.Get<IUserManager>().SyncAsync());
			phone.WaitFor(() => MySettings.Current.UserProfile.Realname == "Max", "the stored profile");

			// The page syncs the profile again as it opens; the user types once that has landed.
			var synced = false;
			System.ComponentModel.PropertyChangedEventHandler profileSynced = (sender, e) => synced |= e.PropertyName == "UserProfile";
			phone.OnMain(() => MySettings.Current.PropertyChanged += profileSynced);
			var page = phone.OpenProfileUpdate();
			var gender = (Droid.NoBorderPickerRenderer)phone.OnMain(() => phone.Phone.Activity.RendererOf(page.FindByName<Picker>("PickerGender")));
			// The renderer's native control shows "Male" for the server's "m".
			Assert.Equal("Male", gender.Control.Text);
			phone.WaitFor(() => page.FindByName<Entry>("EntryRealname").Text == "Max", "the loaded profile");
			Assert.Equal(ShortDate(new DateTime(1985, 12, 24)), page.FindByName<Entry>("EntryBirthday").Text);
			phone.WaitFor(() => synced && !((ProfileViewModel)page.BindingContext).IsBusy, "the page's profile sync");
			phone.OnMain(() => MySettings.Current.PropertyChanged -= profileSynced);

			phone.Type(page.FindByName<Entry>("EntryCar"), "Škoda Octavia");
			// The first toolbar item saves the profile.
			phone.Tap(phone.OnMain(() => page.ToolbarItems.First()));
			phone.WaitFor(() => !(phone.Top() is ProfileUpdatePage), "the saved profile");
			Assert.Equal("Škoda Octavia", phone.Server("GET", "/users")["data"]["car"].ToString());
		}

		[Fact]
		public void AFailedProfileSaveKeepsThePageOpen()
		{
			phone.SignIn();
			var page = phone.OpenProfileUpdate();
			phone.WaitFor(() => !((ProfileViewModel)page.BindingContext).IsBusy, "the loaded profile");
			// Replaces the token with one the server refuses, so the save fails.
			phone.OnMain(() => MySettings.Current.AuthenticationToken = "not.issued.here");

			phone.Tap(phone.OnMain(() => page.ToolbarItems.First()));
			phone.Answer("Sign-in required", "Later");
			phone.WaitFor(() => !((ProfileViewModel)page.BindingContext).IsBusy, "the failed save");
			Thread.Sleep(500);
			// After the failure and the "Later" answer, the same page is still on top.
			Assert.Same(page, phone.OnMain(phone.Top));
		}

		[Fact]
		public void APhotoChangeThatFailsIsOnlyLogged()
		{
			phone.SignIn();
			phone.OpenProfileUpdate();
			var errors = phone.OnMain(() => phone.Phone.Loop.Errors.Count);
			phone.OnMain(() => MySettings.Current.AuthenticationToken = "not.issued.here");

			// Each photo change asks for a sign-in again, which is answered with "Later".
			foreach (var choice in new[] { "Take photo", "Remove" })
			{
				phone.Tap("Change photo");
				phone.Answer("Profile photo", choice);
				phone.Answer("Sign-in required", "Later");
			}
			Thread.Sleep(500);
			// The failed changes must not add entries to Loop.Errors.
			Assert.Equal(errors, phone.OnMain(() => phone.Phone.Loop.Errors.Count));
		}

		[Fact]
		public void ThePhotoIsTakenPickedAndRemovedOnTheServer()
		{
			phone.SignIn();
			phone.OpenProfileUpdate();
			string Avatar() => phone.Server("GET", "/users")["data"]["avatars"]["small"].ToString();

			// Each upload is expected to change the avatar path, first to "/1/" and then to "/2/".
			foreach (var (choice, version) in new[] { ("Take photo", "/1/"), ("Choose from library", "/2/") })
			{
				phone.Tap("Change photo");
				phone.Answer("Profile photo", choice);
				phone.WaitFor(() => Avatar().Contains(version), "the uploaded photo");
			}

			phone.Tap("Change photo");
			phone.Answer("Profile photo", "Remove");
			// Removing the photo points the avatar back to the default path.
			phone.WaitFor(() => Avatar().Contains("/avatars/default/"), "the removed photo");
		}
	}
}
