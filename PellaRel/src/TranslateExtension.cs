/*
 * Looks up Text as a key in the embedded resources and falls back to the key itself when none is
 * found. A result starting with "##" becomes a FormattedString with one span per '|' segment,
 * styled by simple bracket tags; any other result is returned as a plain string.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{ 
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{
        /// <summary>
        /// Set from ILocalize only on iOS and Android; elsewhere it stays null and ResourceManager
        /// uses the current UI culture.
        /// </summary>
        readonly CultureInfo ci;
		const string ResourceId = "PellaRel.Resx.Resources";

        public TranslateExtension()
		{
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            { 
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
		}

		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
				return "";

            string translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);
			if (translation == null)
			{ 
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
			}

            if (translation.StartsWith("##"))
            {
                FormattedString formattedString = new FormattedString();

                foreach (string source in translation.Substring(2).Split('|'))
                {
                    string s = source;
                    NamedSize size = NamedSize.Medium;
                    FontAttributes fontAttributes = FontAttributes.None;
                    // Each segment starts with medium size, no font attributes and this default
                    // colour.
                    Color color = Color.FromHex("515A5F");

                    // Tags are tried in the order micro, small, bold, color, and each match cuts s
                    // down to the tag's inner text. So "[small][bold]Hi[/bold][/small]" keeps both
                    // styles, while "[bold][small]Hi[/small][/bold]" loses bold, and text outside
                    // a tag is dropped.
                    Match m = Regex.Match(s, @"\[micro\](.+?)\[\/micro\]");
                    if (m.Success)
                    {
                        size = NamedSize.Micro;
                        s = m.Groups[1].Value;
                    }

                    m = Regex.Match(s, @"\[small\](.+?)\[\/small\]");
                    if (m.Success)
                    {
                        size = NamedSize.Small;
                        s = m.Groups[1].Value;
                    }

                    m = Regex.Match(s, @"\[bold\](.+?)\[\/bold\]");
                    if (m.Success)
                    {
                        s = m.Groups[1].Value;
                        fontAttributes = FontAttributes.Bold;
                    }

                    // The first group is whatever sits between "color" and "]", so
                    // "[color#FF0000]red[/color]" passes "#FF0000" to FromHex.
                    m = Regex.Match(s, @"\[color(.+?)\](.+?)\[\/color\]");
                    if (m.Success)
                    {
                        color = Color.FromHex(m.Groups[1].Value);
                        s = m.Groups[2].Value;
                    }

                    // A segment containing this tag is replaced whole by a newline.
                    m = Regex.Match(s, @"\[linebreak\]");
                    if (m.Success)
                    { 
                        s = Environment.NewLine;
                    }

                    formattedString.Spans.Add(new Span
                        {
                            Text = s,
                            FontSize = Device.GetNamedSize(size, typeof(Label)),
                            ForegroundColor = color,
                            FontAttributes = fontAttributes
                        });
                }
 
                return formattedString;
            }

            return translation;
		}
	}
}
