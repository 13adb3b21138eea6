/*
 * Lets the user edit profile fields and the avatar photo, with a ProfileViewModel created in the
 * constructor as the binding context. Loading runs through the view model's LoadCommand each time
 * the page appears. The changedAvatar flag skips that reload exactly once after a photo choice.
 * The Done toolbar item saves and pops the page once the save succeeded. The tap handlers on the
 * rows move focus to their editors, so the whole row is tappable.
 */
using System;
using System.Threading.Tasks;
using Lang = PellaRel.Resx.Resources;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProfileUpdatePage : ContentPage
  {
    ProfileViewModel vm;
    /// <summary>
    /// Set by any completed photo choice and cleared again in OnAppearing, so it suppresses only
    /// the next reload.
    /// </summary>
    bool            changedAvatar;

    /// <summary>
    /// Falls back to the binding context when vm is unset; the constructor sets both.
    /// </summary>
    ProfileViewModel ViewModel => vm ?? (vm = BindingContext as ProfileViewModel);


    public ProfileUpdatePage()
    {
      InitializeComponent();

      BindingContext = vm = new ProfileViewModel();

      // remove the back button
      NavigationPage.SetHasBackButton(this, false);

      ToolbarItemDone.Command = new Command( async () => {
          // Ignores repeated taps while the view model reports it is busy, so a save is not
          // started twice.
          if (vm.IsBusy) return;

          // The page is left only after the save has succeeded.
          if (await vm.SaveAsync())
            await Navigation.PopAsync();
        });

      // A keyboard created with no flags has no auto-capitalization, spellcheck or suggestions.
      EntryCar.Keyboard = Keyboard.Create(KeyboardFlags.None);
    }


    protected override void OnAppearing ()
    {
      base.OnAppearing ();

      // The photo picker returns to this page, which raises OnAppearing; skipping LoadCommand here
      // keeps the image just set from being reloaded over.
      if (!changedAvatar) {
        UpdatePage ();
      }

      changedAvatar = false;
    }


    void UpdatePage ()
    {
      ViewModel.LoadCommand.Execute (null);
    }


    async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
    {
      // After the 400 ms fade the grid is also hidden, so it leaves the layout instead of lying
      // there transparent.
      await GridNoInternetConnection.FadeTo (0.0, 400)
                                    .ContinueWith (arg => Device.BeginInvokeOnMainThread (() => GridNoInternetConnection.IsVisible = false));
    }


    void RealnameViewCell_Tapped(object sender, EventArgs e)
    {
      EntryRealname.Focus ();
    }


    void GenderViewCell_Tapped(object sender, EventArgs e)
    {
      PickerGender.Focus ();
    }


    void BirthdayViewCell_Tapped(object sender, EventArgs e)
    {
      EntryBirthday.Focus ();
    }


    void CarViewCell_Tapped(object sender, EventArgs e)
    {
      EntryCar.Focus ();
    }


    void EntryBirthday_Focused(object sender, FocusEventArgs e)
    {
      // While editing, the placeholder shows today's date in the culture's short format as an
      // example of the expected input.
      EntryBirthday.Placeholder = DateTime.Today.ToCultureShortDate ();
    }


    void EntryBirthday_Unfocused(object sender, FocusEventArgs e)
    {
      // The label placeholder comes back only when nothing was typed.
      if (String.IsNullOrEmpty (EntryBirthday.Text)) {
        EntryBirthday.Placeholder = Lang.ProfileBirthdayPlaceholderLabel;
      }
    }


    void ButtonUpdatePicture_Clicked(object sender, EventArgs e)
    {
      // The chosen label text is passed to OnCompleted and matched against the same localized
      // strings.
      MessagingService.Current.SendMessage ("choice", new MessagingServiceChoice () {
        Title       = Lang.AlertPhotoEditTitle,
        Cancel      = Lang.CancelLabel,
        Destruction = Lang.RemoveLabel,
        Items       = new string[] {
          Lang.PhotoTakeNewLabel,
          Lang.PhotoUseLibraryLabel
        },
        OnCompleted = (choice) => {
          changedAvatar = true;
          if (choice == Lang.PhotoTakeNewLabel) {
            // The photo task can finish off the UI thread, so its image source is applied on the
            // main thread.
            vm.TakePhotoAsync ().ContinueWith (arg => {
              Device.BeginInvokeOnMainThread (() => {
                CircleImageAvatar.Source = arg.Result;
              });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
          }
          else if (choice == Lang.PhotoUseLibraryLabel) {
            vm.PickPhotoAsync ().ContinueWith (arg => {
              Device.BeginInvokeOnMainThread (() => {
                CircleImageAvatar.Source = arg.Result;
              });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
          }
          else if (choice == Lang.RemoveLabel) {
            vm.RemovePhotoAsync ().ContinueWith (arg => {
              Device.BeginInvokeOnMainThread (() => {
                CircleImageAvatar.Source = arg.Result;
              });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
          }
        }
      });
    }


    async void ButtonTermsPrivacy_Clicked(object sender, EventArgs e)
    {
      await MyHelper.OpenBrowserAsync (MyHelper.BuildWebUrl ("privacy"));
    }
  }
}
