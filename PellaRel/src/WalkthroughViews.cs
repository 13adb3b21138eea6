/*
 * The five slides of the walkthrough, in the order of WalkthroughViewModel.Pages: each one shows
 * its text.
 */
using Xamarin.Forms;

namespace PellaRel
{
	/// <summary>
	/// Base for every slide: its content is a single label with the given text, centred
	/// horizontally and placed in the vertical middle.
	/// </summary>
	public class WalkthroughSlideView : ContentView
	{
		public WalkthroughSlideView(string text)
		{
			// Replaces the view's content outright, so subclasses only choose the text.
			Content = new Label
			{
				Text = text,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
		}
	}

	/// <summary>
	/// The five subclasses differ only in the resource string they pass to the base constructor,
	/// and each one reads that string from Resx.Resources at the moment the slide is constructed.
	/// </summary>
	public class WalkthroughDetailsView : WalkthroughSlideView
	{
		public WalkthroughDetailsView() : base(Resx.Resources.WalkthroughDetailsLabel) { }
	}

	public class WalkthroughFilterView : WalkthroughSlideView
	{
		public WalkthroughFilterView() : base(Resx.Resources.WalkthroughFilterLabel) { }
	}

	public class WalkthroughUpdatesView : WalkthroughSlideView
	{
		public WalkthroughUpdatesView() : base(Resx.Resources.WalkthroughUpdatesLabel) { }
	}

	public class WalkthroughLocationView : WalkthroughSlideView
	{
		public WalkthroughLocationView() : base(Resx.Resources.WalkthroughLocationLabel) { }
	}

	public class WalkthroughAccountView : WalkthroughSlideView
	{
		public WalkthroughAccountView() : base(Resx.Resources.WalkthroughAccountLabel) { }
	}
}
