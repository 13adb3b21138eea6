/*
 * Stand-in for Xamarin.Forms' Android activity and renderers: see Forms.cs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color color) =>
			new global::Android.Graphics.Color(((int)(color.A * 255) << 24) | ((int)(color.R * 255) << 16) | ((int)(color.G * 255) << 8) | (int)(color.B * 255));
	}

	/// <summary>
	/// What the platform calls on a view renderer.
	/// </summary>
	public interface IVisualElementRenderer
	{
		void SetElement(VisualElement element);
	}

	/// <summary>
	/// This class derives straight from ViewGroup, without the Xamarin.Forms renderer's layout,
	/// tracking or disposal. SetElement only swaps the property-change handler and calls
	/// OnElementChanged.
	/// </summary>
	public class ViewRenderer<TView, TNativeView> : ViewGroup, IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		public ViewRenderer(Context context) : base(context)
		{
		}

		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		public void SetElement(VisualElement element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = (TView)element;
			Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			Children.Clear();
			Children.Add(control);
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, EditText>
	{
		public EntryRenderer(Context context) : base(context)
		{
		}

		/// <summary>
		/// Only the text is copied to the EditText. The Xamarin.Forms renderer also applies the
		/// placeholder, colors, font and keyboard, and it follows later changes to the entry, which
		/// this stub does not.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			if (Control == null)
				SetNativeControl(new EditText(Context) { Background = new global::Android.Graphics.Drawables.Drawable() });
			Control.Text = e.NewElement.Text;
		}
	}

	public class PickerRenderer : ViewRenderer<Picker, EditText>
	{
		public PickerRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
		{
			if (Control == null)
				SetNativeControl(new EditText(Context) { Background = new global::Android.Graphics.Drawables.Drawable() });
			Control.Text = e.NewElement.SelectedItem?.ToString();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.ItemsSourceProperty.PropertyName)
				Control.Text = Element.SelectedItem?.ToString();
		}
	}

	public class BaseCellView : LinearLayout
	{
		/// <summary>
		/// The cell is ignored and no child views are made, unlike Xamarin.Forms, whose cell view
		/// builds its image and text views from the cell.
		/// </summary>
		public BaseCellView(Context context, Cell cell) : base(context)
		{
		}

		public string MainText { get; set; }
		public global::Android.Views.View AccessoryView { get; private set; }
		public bool ImageVisible { get; private set; } = true;
		public double RenderHeight { get; private set; }

		public void SetAccessoryView(global::Android.Views.View view) => AccessoryView = view;
		public void SetImageVisible(bool visible) => ImageVisible = visible;
		public void SetRenderHeight(double height) => RenderHeight = height;
	}

	public class CellRenderer : IRegisterable
	{
		public Cell Cell { get; private set; }

		/// <summary>
		/// Gets the cell's view, as a table or list does when the cell is shown.
		/// </summary>
		public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
		{
			if (Cell != item)
			{
				if (Cell != null)
					Cell.PropertyChanged -= OnCellPropertyChanged;
				Cell = item;
				Cell.PropertyChanged += OnCellPropertyChanged;
			}
			return GetCellCore(item, convertView, parent, context);
		}

		protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
		{
			return new BaseCellView(context, item);
		}

		protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
		}
	}

	public class TextCellRenderer : CellRenderer
	{
	}

	/// <summary>
	/// A dialog the app has open: it stays until it is answered.
	/// </summary>
	public class Dialog
	{
		public string Title { get; internal set; }
		public string Message { get; internal set; }
		public string[] Buttons { get; internal set; }
		internal Action<string> Answer;
	}

	public class FormsAppCompatActivity : Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		Xamarin.Forms.Application application;
		bool started, paused;
		readonly List<Page> shown = new List<Page>();
		readonly Dictionary<object, object> renderers = new Dictionary<object, object>();
		readonly HashSet<object> hooked = new HashSet<object>();

		/// <summary>
		/// The dialogs open now, the newest last.
		/// </summary>
		public List<Dialog> Dialogs { get; } = new List<Dialog>();

		readonly Dictionary<Cell, global::Android.Views.View> cellViews = new Dictionary<Cell, global::Android.Views.View>();

		/// <summary>
		/// The Android view that a cell's renderer made for it, or null.
		/// </summary>
		public global::Android.Views.View CellViewOf(Cell cell) => cellViews.TryGetValue(cell, out var view) ? view : null;

		/// <summary>
		/// The renderer made for an element, or null.
		/// </summary>
		public object RendererOf(object element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

		/// <summary>
		/// Answers the newest open dialog with one of its buttons, as the user's tap does.
		/// </summary>
		public void AnswerDialog(string button)
		{
			var dialog = Dialogs.Last();
			Dialogs.Remove(dialog);
			Screen.Print($"[tap] {button}");
			dialog.Answer(button);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The bars of a navigation page are inflated from the app's layouts.
			LayoutInflater.Inflate(this, ToolbarResource);
			LayoutInflater.Inflate(this, TabLayoutResource);
		}

		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			this.application = application;
			Xamarin.Forms.Application.SetCurrentApplication(application);
			// Alerts and action sheets open no Android dialog here. Each one becomes an entry in
			// Dialogs that waits for AnswerDialog, and an alert with no accept button offers only
			// the cancel one.
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Open(args.Title, args.Message,
				args.Accept == null ? new[] { args.Cancel } : new[] { args.Accept, args.Cancel }, b => args.SetResult(b == args.Accept)));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Open(args.Title, null,
				args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray(), b => args.SetResult(b)));
			application.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
					ShowRoot();
			};
			ShowRoot();
		}

		void Open(string title, string message, string[] buttons, Action<string> answer)
		{
			Dialogs.Add(new Dialog { Title = title, Message = message, Buttons = buttons, Answer = answer });
			Screen.Print($"[dialog] {title}: {message} [{string.Join("] [", buttons)}]");
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (!started)
				application?.SendStart();
			started = true;
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (paused)
				application?.SendResume();
			paused = false;
		}

		protected override void OnPause()
		{
			base.OnPause();
			paused = true;
			application?.SendSleep();
		}

		void ShowRoot()
		{
			foreach (var page in shown.ToList())
				Hide(page);
			var root = application.MainPage;
			if (root == null)
				return;
			root.NavigationProxy.Inner = new ModalNavigation(this, root);
			Show(root);
		}

		// Forms holds back a page's dialogs until the platform has taken the page on.
		static readonly System.Reflection.PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled",
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

		// The pages shown together with a page: a flyout's menu and detail, a container's current page.
		static IEnumerable<Page> ShownWith(Page page)
		{
			if (page is FlyoutPage flyout)
				return new[] { flyout.Flyout, flyout.Detail };
			if (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page)
				return new[] { container.CurrentPage };
			return Enumerable.Empty<Page>();
		}

		internal void Show(Page page)
		{
			if (!shown.Contains(page))
			{
				shown.Add(page);
				Hook(page);
			}
			IsPlatformEnabled.SetValue(page, true);
			page.SendAppearing();
			Screen.Print($"[screen] {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"")}");
			var inner = ShownWith(page).ToList();
			foreach (var child in inner)
				Show(child);
			if (inner.Count == 0)
				CreateRenderers(page);
		}

		internal void Hide(Page page)
		{
			shown.Remove(page);
			page.SendDisappearing();
			foreach (var child in ShownWith(page))
				Hide(child);
		}

		// Pushes, pops and detail changes show and hide pages as Android's renderers do.
		void Hook(Page page)
		{
			if (!hooked.Add(page))
				return;
			if (page is NavigationPage navigation)
			{
				var controller = (INavigationPageController)navigation;
				// The page under the one pushed or popped; while it is not in the stack, the current one.
				Page Below(Page top)
				{
					var pages = controller.Pages.ToList();
					return pages.Contains(top) ? pages.TakeWhile(p => p != top).LastOrDefault() : navigation.CurrentPage;
				}
				controller.PushRequested += (sender, e) => e.Task = Switch(navigation, Below(e.Page), e.Page);
				controller.PopRequested += (sender, e) => e.Task = Switch(navigation, e.Page, Below(e.Page));
			}
			if (page is FlyoutPage flyout)
			{
				var detail = flyout.Detail;
				flyout.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName != nameof(FlyoutPage.Detail))
						return;
					if (detail != null && shown.Contains(detail))
						Hide(detail);
					detail = flyout.Detail;
					if (shown.Contains(flyout))
						Show(detail);
				};
			}
		}

		// The old page disappears and the new one appears before the navigation's task ends.
		Task<bool> Switch(NavigationPage navigation, Page from, Page to)
		{
			var done = new TaskCompletionSource<bool>();
			Device.BeginInvokeOnMainThread(() =>
			{
				if (from != null && shown.Contains(from))
					Hide(from);
				if (to != null && shown.Contains(navigation))
					Show(to);
				done.SetResult(true);
			});
			return done.Task;
		}

		void CreateRenderers(Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren)
				Render(child);
			if (element is TableView table)
				foreach (var section in table.Root)
					foreach (var cell in section)
						Render(cell);
		}

		void Render(Element element)
		{
			if (hooked.Add(element))
			{
				if (element is VisualElement focusable && !(element is Page))
					focusable.FocusChangeRequested += (sender, e) => Focus(focusable, e);
				if (element is ListView list)
					((System.Collections.Specialized.INotifyCollectionChanged)((ITemplatedItemsView<Cell>)list).TemplatedItems).CollectionChanged +=
						(sender, e) => Device.BeginInvokeOnMainThread(() => ShowRows(list, e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add));
				// Only handlers registered outside this assembly get a renderer, and an element
				// without one gets no native view. Xamarin.Forms instead falls back to a default
				// renderer.
				var type = Registrar.Registered.GetHandlerType(element.GetType());
				if (type != null && type.Assembly != typeof(FormsAppCompatActivity).Assembly)
				{
					if (element is Cell cell)
					{
						var renderer = (CellRenderer)Activator.CreateInstance(type);
						renderers[element] = renderer;
						cellViews[cell] = renderer.GetCell(cell, null, null, this);
					}
					else if (element is VisualElement visual)
					{
						var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, (Context)this);
						renderers[element] = renderer;
						Screen.Print($"[render] {element.GetType().Name} with {type.Name}");
						renderer.SetElement(visual);
					}
				}
			}
			if (!(element is Page))
				CreateRenderers(element);
			if (element is ViewCell viewCell && viewCell.View != null)
				Render(viewCell.View);
		}

		/// <summary>
		/// How many rows a list shows on the screen at once.
		/// </summary>
		public const int VisibleRows = 8;

		readonly Dictionary<ListView, int> rowsShown = new Dictionary<ListView, int>();

		// A list shows the rows that fit on the screen; when its items are replaced, it shows them
		// from the top again.
		void ShowRows(ListView list, bool fromTop)
		{
			if (fromTop || !rowsShown.ContainsKey(list))
				rowsShown[list] = 0;
			var count = ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count;
			ScrollTo(list, Math.Min(count, Math.Max(rowsShown[list], VisibleRows)) - 1);
			Screen.Print($"[list] {list.GetType().Name}: {count} rows");
		}

		/// <summary>
		/// Scrolls a list until the row at this index is on the screen, as the user's swipe does;
		/// each row that comes into view appears. Gives the row's cell.
		/// </summary>
		public Cell ScrollTo(ListView list, int index)
		{
			var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			rowsShown.TryGetValue(list, out var shownRows);
			for (var i = shownRows; i <= index && i < rows.Count; i++)
			{
				var cell = rows[i];
				Render(cell);
				list.SendCellAppearing(cell);
				rowsShown[list] = i + 1;
			}
			return index >= 0 && index < rows.Count ? rows[index] : null;
		}

		VisualElement focused;

		// One view has the focus at a time, as the user's tap or the app's Focus() gives it.
		void Focus(VisualElement element, VisualElement.FocusRequestArgs e)
		{
			if (e.Focus)
			{
				if (focused != null && focused != element)
					focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
				focused = element;
			}
			else if (focused == element)
			{
				focused = null;
			}
			element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
			e.Result = true;
		}

		/// <summary>
		/// The modal stack of the app's root page, as the Android platform keeps it.
		/// </summary>
		class ModalNavigation : INavigation
		{
			readonly FormsAppCompatActivity activity;
			readonly Page root;
			readonly List<Page> modals = new List<Page>();

			public ModalNavigation(FormsAppCompatActivity activity, Page root)
			{
				this.activity = activity;
				this.root = root;
			}

			Page Top => modals.Count > 0 ? modals.Last() : root;

			public IReadOnlyList<Page> ModalStack => modals;
			public IReadOnlyList<Page> NavigationStack => new List<Page>();

			public Task PushModalAsync(Page page) => PushModalAsync(page, true);

			/// <summary>
			/// The animated flag is ignored, and the returned task is already complete once the new
			/// page has been shown.
			/// </summary>
			public Task PushModalAsync(Page page, bool animated)
			{
				var application = Xamarin.Forms.Application.Current;
				activity.Hide(Top);
				modals.Add(page);
				page.Parent = application;
				page.NavigationProxy.Inner = this;
				activity.Show(page);
				return Task.CompletedTask;
			}

			public Task<Page> PopModalAsync() => PopModalAsync(true);

			public Task<Page> PopModalAsync(bool animated)
			{
				var page = modals.Last();
				modals.Remove(page);
				activity.Hide(page);
				activity.Show(Top);
				return Task.FromResult(page);
			}

			/// <summary>
			/// Non-modal navigation throws NotSupportedException here, where the Xamarin.Forms
			/// Android platform throws InvalidOperationException and asks for a NavigationPage.
			/// </summary>
			public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
			public Task<Page> PopAsync() => throw new NotSupportedException();
			public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
			public Task PopToRootAsync() => throw new NotSupportedException();
			public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
			public Task PushAsync(Page page) => throw new NotSupportedException();
			public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
			public void RemovePage(Page page) => throw new NotSupportedException();
		}
	}
}
