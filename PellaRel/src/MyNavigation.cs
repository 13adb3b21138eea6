/*
 * Guards page pushes against repeats: while one push is still being awaited, any further push or
 * modal push returns at once without navigating, because both methods share one static flag.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PellaRel
{
	public static class MyNavigation
	{
		static bool navigating;

		public async static Task PushAsync(INavigation navigation, Page page, bool animate = true)
		{
			if (navigating) return;
			navigating = true;
			try
			{
				await navigation.PushAsync(page, animate);
			}
			finally
			{
				navigating = false;
			}
		}

		public async static Task PushModalAsync(INavigation navigation, Page page, bool animate = true)
		{
			if (navigating) return;
			navigating = true;
			try
			{
				await navigation.PushModalAsync(page, animate);
			}
			finally
			{
				navigating = false;
			}
		}
	}
}
