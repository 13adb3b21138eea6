/*
 * Shows one consent document in a web view; Agree closes the modal page and then records consent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ConsentPage : ContentPage
  {
    ConsentViewModel vm;

    ConsentViewModel ViewModel => vm ?? (vm = BindingContext as ConsentViewModel);


    public ConsentPage (string document)
    {
      InitializeComponent();

      BindingContext = vm = new ConsentViewModel (document);

      // The URL comes from the part of the document name before the first underscore.
      if (vm.DocumentUrl != null) {
        WebViewConsent.Source = vm.DocumentUrl;
      }
    }

    async void ButtonAgree_Clicked(object sender, EventArgs e)
    {
      if (vm.IsBusy) return;

      // The page is closed before the consent request starts. GiveConsentAsync is not awaited, so
      // any further documents arrive through the service's messages.
      await Navigation.PopModalAsync ();

      vm.GiveConsentAsync ();
    }
  }
}
