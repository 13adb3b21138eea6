/*
 * List cell whose whole view is a UserCellView.
 */
using Xamarin.Forms;

namespace PellaRel
{
  public class UserCell : ViewCell
  {
    public UserCell ()
    {
      View = new UserCellView ();
    }
  }
}
