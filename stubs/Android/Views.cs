/*
 * Stand-in for Android's views and widgets that the head uses, and a layout inflater that reads
 * the project's own layout and menu files (PellaRel.Droid/Resources) with the ids of its
 * Resource class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public Android.Content.Res.Resources Resources => Context.Resources;
		public int Id { get; set; }
		public bool Enabled { get; set; } = true;
		public Android.Graphics.Drawables.Drawable Background { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public List<View> Children { get; } = new List<View>();

		public event EventHandler Click;

		/// <summary>
		/// Raises Click, as a tap on the view does.
		/// </summary>
		public bool PerformClick()
		{
			// This returns true even when no Click handler is attached, where Android returns
			// false in that case.
			Click?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public T FindViewById<T>(int id) where T : View
		{
			if (Id == id)
				return this as T;
			return Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
		}

		public static View Inflate(Context context, int resource, ViewGroup root)
		{
			// The root is ignored, so the inflated view is not attached to it, as Android does
			// when a root is given.
			return LayoutInflater.Inflate(context, resource);
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context)
		{
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; }
			public int Height { get; }
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string TitleFormatted { get; }
	}

	public class MenuItem : IMenuItem
	{
		public int ItemId { get; set; }
		public string TitleFormatted { get; set; }
		public bool Checked { get; set; }
	}

	/// <summary>
	/// Inflates layouts from the files in the app's Resources folder.
	/// </summary>
	public static class LayoutInflater
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

		/// <summary>
		/// The app's generated Resource class.
		/// </summary>
		public static Type ResourceClass { get; set; }

		public static string ResourceFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string NameOf(string kind, int id)
		{
			var field = ResourceClass.GetNestedType(kind).GetFields(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
			if (field == null)
				throw new InvalidOperationException($"Resource {kind} 0x{id:x8} not found");
			return field.Name;
		}

		public static int IdOf(string kind, string name)
		{
			var field = ResourceClass.GetNestedType(kind).GetField(name);
			if (field == null)
				throw new InvalidOperationException($"Resource {kind}.{name} not found");
			return (int)field.GetValue(null);
		}

		static XElement Load(string folder, string name)
		{
			var file = Directory.GetFiles(Path.Combine(ResourceFolder, folder))
				.First(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
			return XDocument.Load(file).Root;
		}

		public static View Inflate(Context context, int layout)
		{
			return Create(context, Load("layout", NameOf("Layout", layout)));
		}

		static View Create(Context context, XElement element)
		{
			View view;
			switch (element.Name.LocalName)
			{
				case "TextView":
					view = new Android.Widget.TextView(context) { Text = element.Attribute(AndroidNs + "text")?.Value };
					break;
				case "android.support.design.widget.NavigationView":
					var navigation = new Android.Support.Design.Widget.NavigationView(context);
					var header = element.Attribute(AppNs + "headerLayout")?.Value;
					if (header != null)
						navigation.AddHeaderView(Create(context, Load("layout", header.Substring("@layout/".Length))));
					var menu = element.Attribute(AppNs + "menu")?.Value;
					if (menu != null)
						foreach (var item in Load("menu", menu.Substring("@menu/".Length)).Descendants("item"))
							navigation.Menu.Add(new MenuItem { ItemId = IdOf("Id", IdName(item)), TitleFormatted = item.Attribute(AndroidNs + "title")?.Value });
					view = navigation;
					break;
				// Any other tag becomes a plain ViewGroup, so widget-specific attributes are
				// dropped, whereas Android creates the class the tag names.
				default:
					view = new ViewGroup(context);
					break;
			}
			if (element.Attribute(AndroidNs + "id") != null)
				view.Id = IdOf("Id", IdName(element));
			foreach (var child in element.Elements())
				view.Children.Add(Create(context, child));
			return view;
		}

		static string IdName(XElement element) => element.Attribute(AndroidNs + "id").Value.Split('/')[1];
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class TextView : View
	{
		public TextView(Context context) : base(context)
		{
		}

		string text;

		/// <summary>
		/// The text shown; a view from a layout shows it on the screen.
		/// </summary>
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				if (Id != 0)
					Xamarin.Forms.Platform.Android.Screen.Print($"[text] {LayoutInflater.NameOf("Id", Id)}: {value}");
			}
		}

		/// <summary>
		/// The text shown while there is none.
		/// </summary>
		public string Hint { get; set; }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		public Android.Graphics.Color HintTextColor { get; private set; }

		public void SetHintTextColor(Android.Graphics.Color color)
		{
			HintTextColor = color;
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class CompoundButton : TextView
	{
		IOnCheckedChangeListener listener;
		bool isChecked;

		public CompoundButton(Context context) : base(context)
		{
		}

		/// <summary>
		/// Setting a new state, in code or by a tap, tells the listener.
		/// </summary>
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				listener?.OnCheckedChanged(this, value);
			}
		}

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener)
		{
			this.listener = listener;
		}

		public interface IOnCheckedChangeListener
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context)
		{
		}
	}

	public enum ToastLength
	{
		Short,
		Long
	}

	public class Toast
	{
		string text;

		/// <summary>
		/// The context and duration are ignored, and Show only prints the text.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

		public void Show()
		{
			Xamarin.Forms.Platform.Android.Screen.Print($"[toast] {text}");
		}
	}
}

namespace Android.Support.Design.Widget
{
	using Android.Views;

	public class NavigationView : ViewGroup
	{
		readonly List<View> headers = new List<View>();

		public NavigationView(Context context) : base(context)
		{
		}

		public List<MenuItem> Menu { get; } = new List<MenuItem>();

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		public void AddHeaderView(View view) => headers.Add(view);

		public View GetHeaderView(int index) => headers[index];

		public void SetCheckedItem(int id)
		{
			foreach (var item in Menu)
				item.Checked = item.ItemId == id;
		}

		/// <summary>
		/// Taps the menu item with this id, as the user does.
		/// </summary>
		public void SelectItem(int id)
		{
			NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(Menu.First(i => i.ItemId == id)));
		}

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(IMenuItem menuItem)
			{
				MenuItem = menuItem;
			}

			public IMenuItem MenuItem { get; }
		}
	}
}

namespace Android.Support.V4.App
{
	using Android.App;

	public class NotificationCompat
	{
		public class Builder
		{
			readonly Notification notification = new Notification();

			public Builder(Context context)
			{
			}

			public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
			public Builder SetContentTitle(string title) { notification.Title = title; return this; }
			public Builder SetContentText(string text) { notification.Text = text; return this; }
			public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
			public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }

			public Notification Build() => notification;
		}
	}
}
