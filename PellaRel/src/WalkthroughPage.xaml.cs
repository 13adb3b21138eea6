/*
 * Runs the first-run tour as a five-slide carousel: details, filters, push, location, account. The
 * Next button moves through the slides. On slides 2 and 3 it first tries to obtain push or
 * location permission, and it moves on either right away or later, when a "permission_push" or
 * "permission_location" message arrives after the user returns from system settings.
 * PositionSelected changes the button text and the skippable state for each slide. The last slide
 * closes the tour, or opens login for a user who is not logged in. MyPurchaseValidator sends store
 * purchase data to the server for checking.
 */
using System;
using CarouselView.FormsPlugin.Abstractions;
using FormsToolkit;
using Plugin.Permissions;
using PellaRel.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
    public partial class WalkthroughPage : ContentPage
    {
        WalkthroughViewModel vm;
        WalkthroughViewModel ViewModel => vm ?? (vm = BindingContext as WalkthroughViewModel);

        public WalkthroughPage()
        {
            InitializeComponent();

            // Records that the tour has been shown as soon as the page is built, even if it is
            // never finished.
            MySettings.LastSeenWalkthrough = Constants.WalkthroughVersion;

            NavigationPage.SetHasNavigationBar(this, false);

            // Stores the view model in vm directly, so handlers use it without the BindingContext
            // cast.
            BindingContext = vm = new WalkthroughViewModel();

            CarouselViewWalkthrough.PositionSelected += CarouselViewWalkthrough_PositionSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.Logger.TrackEvent("tutorial_begin");
        }

        /// <summary>
        /// Each slide number matches the index of a template in WalkthroughViewModel.Pages, so
        /// reordering that list changes which step runs here.
        /// </summary>
        async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            switch (CarouselViewWalkthrough.Position) {
                case 0: // switch to next detail
                    CarouselViewWalkthrough.Position++;
                    break;
                case 1: // switch to next filter
                    CarouselViewWalkthrough.Position++;
                    break;
                case 2:
                    // switch to next item if notification permission granted
                    try {
                        if (vm.PermissionPushGranted) {
                            CarouselViewWalkthrough.Position++;
                            break;
                        }

                        // On the first attempt, registering starts the system push prompt. The
                        // slide moves on only when a "permission_push" message arrives, and the
                        // handler unsubscribes so it fires once.
                        if (!MySettings.Current.PushAttempted) {
                            App.Logger.TrackEvent("permission_request", "push");
                            DependencyService.Get<IPushNotifications>().Register();
                            MessagingService.Current.Subscribe("permission_push", (IMessagingService service, bool granted) => {
                                App.Logger.TrackEvent("permission_granted", "push");
                                CarouselViewWalkthrough.Position++;
                                MessagingService.Current.Unsubscribe<bool>("permission_push");
                            });
                        }
                        else {
                            // On later attempts the user is asked instead. "Settings" waits for
                            // the push message after opening app settings, and "Maybe later" moves
                            // on at once.
                            MessagingService.Current.SendMessage(
                                "question",
                                new MessagingServiceQuestion {
                                    Title = Resx.Resources.PushPermissionAlertTitle,
                                    Question = Resx.Resources.PushPermissionAlertDescription,
                                    Positive = Resx.Resources.PermissionSettingsLabel,
                                    Negative = Resx.Resources.PermissionMaybeLaterLabel,
                                    OnCompleted = (result) => {
                                        if (result) {
                                            MessagingService.Current.Subscribe("permission_push", (IMessagingService service, bool granted) => {
                                                App.Logger.TrackEvent("permission_granted", "push");
                                                CarouselViewWalkthrough.Position++;
                                                MessagingService.Current.Unsubscribe<bool>("permission_push");
                                            });
                                            CrossPermissions.Current.OpenAppSettings();
                                        }
                                        else {
                                            CarouselViewWalkthrough.Position++;
                                        }
                                    }
                                }
                            );
                        }
                    } catch (Exception ex) {
                        App.Logger.TrackException(ex);
                    }

                    break;
                case 3:
                    // switch to next item if location permission granted
                    try {
                        if (vm.PermissionLocationGranted) {
                            CarouselViewWalkthrough.Position++;
                            break;
                        }

                        if (!MySettings.Current.LocationAttempted) {
                            App.Logger.TrackEvent("permission_request", "location");
                            // Marked before the request so that a later visit to this slide shows
                            // the settings question instead of asking again.
                            MySettings.Current.LocationAttempted = true;
                            var result = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                            if (result.TryGetValue(Plugin.Permissions.Abstractions.Permission.Location, out var status) && status == Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
                                App.Logger.TrackEvent("permission_granted", "location");
                            }
                            // Moves on whatever the user answered.
                            CarouselViewWalkthrough.Position++;
                        }
                        else if((await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location)) != Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
                            MessagingService.Current.SendMessage(
                                "question",
                                new MessagingServiceQuestion {
                                    Title = Resx.Resources.LocationPermissionAlertTitle,
                                    Question = Resx.Resources.LocationPermissionAlertDescription,
                                    Positive = Resx.Resources.PermissionSettingsLabel,
                                    Negative = Resx.Resources.PermissionMaybeLaterLabel,
                                    OnCompleted = (result) => {
                                        if (result) {
                                            // Moves on only after the "permission_location"
                                            // message arrives, and unsubscribes so it fires once.
                                            MessagingService.Current.Subscribe("permission_location", (IMessagingService service, bool granted) => {
                                                App.Logger.TrackEvent("permission_granted", "location");
                                                CarouselViewWalkthrough.Position++;
                                                MessagingService.Current.Unsubscribe<bool>("permission_location");
                                            });
                                            CrossPermissions.Current.OpenAppSettings();
                                        }
                                        else {
                                            CarouselViewWalkthrough.Position++;
                                        }
                                    }
                                }
                            );
                        }
                    } catch (Exception ex) {
                        App.Logger.TrackException(ex);
                    }

                    break;
                case 4: // complete tutorial
                    App.Logger.TrackEvent("tutorial_complete");
                    // A logged-in user leaves the modal tour. Anyone else continues to login.
                    if (MySettings.Current.IsLoggedIn)
                        await Navigation.PopModalAsync();
                    else
                        await MyNavigation.PushAsync(Navigation, new LoginPage());
                    break;
            }   
        }

        /// <summary>
        /// Skipping moves one slide forward without any permission step and logs the slide index
        /// that was skipped.
        /// </summary>
        void LabelSkip_Tapped(object sender, EventArgs e)
        {
            App.Logger.TrackEvent("tutorial_skip", "slide", string.Format("{0}", CarouselViewWalkthrough.Position));
            CarouselViewWalkthrough.Position++;
        }

        /// <summary>
        /// Resets the default state first, so the skip flag and label never carry over from the
        /// previous slide.
        /// </summary>
        void CarouselViewWalkthrough_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            vm.IsSkippable = false;
            ButtonNext.Text = Resx.Resources.NextLabel;

            switch (e.NewValue) {
                case 2:
                    // On Android, push registration starts as soon as the push slide appears, not
                    // only when Next is pressed.
                    if (Device.RuntimePlatform == Device.Android)
                        DependencyService.Get<IPushNotifications>().Register();
                    // Without permission, the slide can be skipped and Next asks for permission.
                    if (!vm.PermissionPushGranted) {
                        vm.IsSkippable = true;
                        ButtonNext.Text = Resx.Resources.GrantPermissionLabel;
                    }
                    break;
                case 3:
                    if (!vm.PermissionLocationGranted) {
                        vm.IsSkippable = true;
                        ButtonNext.Text = Resx.Resources.GrantPermissionLabel;
                    }
                    break;
                case 4:
                    ButtonNext.Text = Resx.Resources.LetsGoLabel;
                    break;
            }
        }
    }

    public class MyPurchaseValidator : Plugin.InAppBilling.Abstractions.IInAppBillingVerifyPurchase
    {
        /// <summary>
        /// Posts the platform, the signed data and the signature as form fields to
        /// "/purchases/verify". It returns true only on a success status, and any exception from
        /// the client reaches the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            var parameters = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("platform", MyHelper.CurrentPlatform),
                new System.Collections.Generic.KeyValuePair<string, string>("data", signedData),
                new System.Collections.Generic.KeyValuePair<string, string>("signature", signature),
            });

            var result = await Api.Client.PostAuthorizedAsync("/purchases/verify", parameters);

            if (result.IsSuccessStatusCode)
                return true;

            return false;
        }
    }
}
