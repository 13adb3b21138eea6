/*
 * Loads the XAML-compiled layout that UserCell uses as its view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UserCellView : ContentView
  {
    public UserCellView ()
    {
      InitializeComponent ();
    }
  }
}
