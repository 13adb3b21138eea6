/*
 * Drives a modal profile-setup page whose view model is created in the constructor and loaded each
 * time the page appears. Skip and save close the modal, save only on reported success, and both do
 * nothing while the view model is busy. Typing in the car entry filters a car list through the
 * view model and shows up to five tappable suggestions with matched words in bold. Focusing any of
 * the three entries fades the avatar and info block out after a short delay, and unfocusing fades
 * them back; two token sources let each transition cancel the other's pending delay.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FormsToolkit;
using PellaRel.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
    public partial class ProfileCreatePage : ContentPage
    {
        ProfileViewModel vm;
        /// <summary>
        /// Falls back to casting BindingContext when vm is null; the constructor already sets both,
        /// so this normally returns that same instance.
        /// </summary>
        ProfileViewModel ViewModel => (vm ?? (vm = this.BindingContext as ProfileViewModel));
        /// <summary>
        /// _ucts and _fcts hold the token source of the latest unfocus and focus animation; each
        /// new animation replaces its field, so a cancel reaches only the most recent pending
        /// delay.
        /// </summary>
        CancellationTokenSource _ucts;
        CancellationTokenSource _fcts;

        public ProfileCreatePage()
        {
            InitializeComponent();

            // Records the current profile version as the last one seen as soon as the page is
            // built.
            MySettings.LastSeenProfile = Constants.ProfileVersion;

            NavigationPage.SetHasNavigationBar(this, false);

            this.BindingContext = vm = new ProfileViewModel();

            // All three entries share the fade handlers; the car entry also gets handlers that
            // attach its search only while it has focus.
            this.EntryRealname.Focused += Entry_Focused;
            this.EntryBirthday.Focused += Entry_Focused;
            this.EntryCar.Focused += Entry_Focused;

            this.EntryCar.Focused += EntryCar_Focused;

            this.EntryRealname.Unfocused += Entry_Unfocused;
            this.EntryBirthday.Unfocused += Entry_Unfocused;
            this.EntryCar.Unfocused += Entry_Unfocused;

            this.EntryCar.Unfocused += EntryCar_Unfocused;

            // A keyboard with none of the capitalization, spell-check or suggestion flags set.
            this.EntryCar.Keyboard = Keyboard.Create(KeyboardFlags.None);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdatePage();
        }

        void UpdatePage()
        {
            // Runs on every appearance; LoadUserAsync returns at once if the view model is already
            // busy.
            ViewModel.LoadCommand.Execute (null);
        }

        async void ButtonSkip_Clicked(object sender, EventArgs e)
        {
            // Ignored while busy so the modal is not closed in the middle of a load or save.
            if (vm.IsBusy)
                return;
                
            await this.Navigation.PopModalAsync();
        }

        async void ButtonUpdateProfile_Clicked(object sender, EventArgs e)
        {
            if (vm.IsBusy)
                return;

            // A failed save leaves the page open; SaveAsync also returns false straight away when
            // already busy.
            if (await vm.SaveAsync())
                await this.Navigation.PopModalAsync();
        }

        void EntryBirthday_Focused(object sender, FocusEventArgs e)
        {
            // Shows today's date in the short culture format as a hint while focused; the label
            // placeholder returns on unfocus only if nothing was typed.
            this.EntryBirthday.Placeholder = DateTime.Today.ToCultureShortDate();
        }

        void EntryBirthday_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(this.EntryBirthday.Text))
            {
                this.EntryBirthday.Placeholder = Resx.Resources.ProfileBirthdayPlaceholderLabel;
            }
        }

        void EntryCar_Focused(object sender, FocusEventArgs e)
        {
            // Search runs only while the car entry has focus; the unfocus handler removes it
            // again.
            EntryCar.TextChanged += EntryCar_TextChanged;
        }
        void EntryCar_Unfocused(object sender, FocusEventArgs e)
        {
            EntryCar.TextChanged -= EntryCar_TextChanged;
        }

        /// <summary>
        /// Rebuilds the suggestion list from the searchable form of the text. Null text returns
        /// without touching visibility; text of one character or less, or no matches, hides the
        /// list.
        /// </summary>
        void EntryCar_TextChanged (object sender, TextChangedEventArgs e)
        {

            if (e.NewTextValue == null)
                return;
            var newText = e.NewTextValue.Searchable();

            if (newText.Length > 1)
            {
                this.StackLayoutSuggestions.Children.Clear ();
                var cars = vm.FindCars (newText);

                if (cars.Count() > 0)
                {
                    this.ToggleSuggestions (true);
                    // At most five of the sorted matches are shown.
                    for (var i = 0; i < Math.Min (cars.Count(), 5); i++)
                    {
                        var label = new Label ();
                        var car = cars [i];

                        var words = newText.Split (' ');
                        var carSearchable = car.Searchable();
                        var start = 0;
                        var formattedtext = new FormattedString();

                        // Bolds each query word in order: each word is sought only in the part of
                        // the name after the previous match, words not found add no span, and
                        // empty words from repeated spaces are skipped. If the searchable form
                        // lines up character for character with the name, "Ford Fiesta" and "ford
                        // fi" give spans "", "Ford", " ", "Fi" and, after the loop, "esta".
                        for (int wordIndex = 0; wordIndex < words.Count(); wordIndex++)
                        {
                            var word = words [wordIndex];

                            if (word == "")
                                continue;
                            var index = carSearchable.IndexOf(word, StringComparison.CurrentCulture);

                            if (index > -1)
                            {
                                var length = word.Length;

                                // index counts from the remaining searchable text, so it is the
                                // length of the unbolded gap, and start plus index is where the
                                // match sits in the full name.
                                formattedtext.Spans.Add (new Span () { Text = car.Substring(start, index) });
                                formattedtext.Spans.Add (new Span () { Text = car.Substring(start + index, length), FontAttributes = FontAttributes.Bold});
                                start = start + index + length;
                                carSearchable = carSearchable.Substring (index + length);
                            }
                        }
                        formattedtext.Spans.Add (new Span () { Text = car.Substring(start) });

                        label.Text = car;
                        label.FormattedText = formattedtext;
                        label.TextColor = Color.White;
                        var tap = new TapGestureRecognizer ();
                        // Each suggestion label gets its own tap recognizer.
                        tap.Tapped += Suggestion_Tapped;

                        label.GestureRecognizers.Add (tap);
                        this.StackLayoutSuggestions.Children.Add (label);
                    }
                    return;
                }
            }

            this.ToggleSuggestions (false);
        }

        void ToggleSuggestions(Boolean visibility = false)
        {
            this.StackLayoutSuggestions.IsVisible = visibility;
        }

        void Suggestion_Tapped (object sender, EventArgs e)
        {
            // The tapped label's formatted text becomes the chosen car name.
            var carText = (sender as Label).FormattedText.ToString();

            if (carText == null)
                return;
            
            // Detached while Text is set so the assignment does not rerun the search and reopen
            // the list, then attached again.
            EntryCar.TextChanged -= EntryCar_TextChanged;
            ToggleSuggestions (false);

            EntryCar.Text = carText;
            EntryCar.Unfocus ();

            EntryCar.TextChanged += EntryCar_TextChanged;
        }

        void ButtonUpdatePicture_Clicked(object sender, EventArgs e)
        {
            // Asks through the messaging service for take, library or remove; OnCompleted compares
            // the reply with the same resource strings, so any other reply, such as cancel, does
            // nothing.
            MessagingService.Current.SendMessage<MessagingServiceChoice> ("choice", new MessagingServiceChoice ()
                {
                    Title = Resx.Resources.AlertPhotoEditTitle,
                    Cancel = Resx.Resources.CancelLabel,
                    Destruction = Resx.Resources.RemoveLabel,
                    Items = new string[] {
                        Resx.Resources.PhotoTakeNewLabel,
                        Resx.Resources.PhotoUseLibraryLabel
                    },
                    OnCompleted = (choice) => {
                        if (choice == Resx.Resources.PhotoTakeNewLabel)
                        {
                            // Each continuation runs only when the view-model task completed
                            // without fault or cancellation, and sets the avatar on the main
                            // thread; a null result from take or pick clears the image.
                            vm.TakePhotoAsync().ContinueWith(arg =>
                                Device.BeginInvokeOnMainThread(() => 
                                    CircleImageAvatar.Source = arg.Result
                                )
                            , TaskContinuationOptions.OnlyOnRanToCompletion);
                        }
                        else if (choice == Resx.Resources.PhotoUseLibraryLabel)
                        {
                            vm.PickPhotoAsync().ContinueWith(arg => 
                                Device.BeginInvokeOnMainThread(() => 
                                    CircleImageAvatar.Source = arg.Result
                                )
                            , TaskContinuationOptions.OnlyOnRanToCompletion);
                        }
                        else if (choice == Resx.Resources.RemoveLabel)
                        {
                            vm.RemovePhotoAsync().ContinueWith(arg =>
                                Device.BeginInvokeOnMainThread(() =>
                                    CircleImageAvatar.Source = arg.Result
                                )
                            , TaskContinuationOptions.OnlyOnRanToCompletion);
                        }
                    }
                }
            );
                
        }

        /// <summary>
        /// Waits 200 ms before fading; if Entry_Unfocused cancels the token in that window the fade
        /// is skipped. Cancellation after the delay does not stop the fade.
        /// </summary>
        async Task FocusAnimation ()
        {
            _fcts = new CancellationTokenSource ();

            try
            {
                await Task.Delay (200, _fcts.Token); //delay
            }

            catch (OperationCanceledException)
            {

            }

            finally
            {
                // The finally block runs after both a finished and a cancelled delay; the token
                // state decides whether to fade.
                if (!_fcts.IsCancellationRequested)
                {
                    await Task.WhenAll(
                        this.CircleImageAvatar.FadeTo(0, 100), 
                        this.StackLayoutInfo.FadeTo(0, 100)
                    );

                    this.BatchBegin();
                    // Hidden after the fade so the avatar and info no longer take layout space;
                    // batching applies both changes together.
                    this.CircleImageAvatar.IsVisible = false;
                    this.StackLayoutInfo.IsVisible = false;

                    this.BatchCommit();
                }
            }
        }

        /// <summary>
        /// Mirror of FocusAnimation: after 200 ms both parts are shown and faded in one after the
        /// other. When focus moves straight to another entry, that entry's Focused handler cancels
        /// this delay, so the avatar and info stay hidden.
        /// </summary>
        async Task UnfocusAnimation ()
        {
            _ucts = new CancellationTokenSource ();

            try
            {
                await Task.Delay (200, _ucts.Token); //delay
            }

            catch (OperationCanceledException)
            {

            }

            finally
            {
                if (!_ucts.IsCancellationRequested)
                {
                    this.BatchBegin();
                    this.StackLayoutInfo.IsVisible = true;
                    this.CircleImageAvatar.IsVisible = true;
                    this.BatchCommit();

                    await this.StackLayoutInfo.FadeTo (1, 100);
                    await this.CircleImageAvatar.FadeTo (1, 100);
                }
            }
        }

        async void Entry_Focused (object sender, FocusEventArgs e)
        {
            // _ucts is null until the first unfocus.
            if (_ucts != null)
            {
                if (_ucts.Token.CanBeCanceled)
                {
                    //Cancel the Task
                    _ucts.Cancel();
                }
            }
                
            await FocusAnimation ();
        }

        async void Entry_Unfocused (object sender, FocusEventArgs e)
        {
            // An entry that loses focus within 200 ms of gaining it cancels the pending fade-out
            // here, so the avatar never disappears.
            if (_fcts != null)
            {
                if (_fcts.Token.CanBeCanceled)
                {
                    //Cancel the Task
                    _fcts.Cancel();
                }
            }
       
            await UnfocusAnimation ();
        }
    }
}
