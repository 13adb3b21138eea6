/*
 * Carries the picked menu position, which MenuPage maps to a page.
 */
using System;
using Xamarin.Forms;

namespace PellaRel
{
	public class NavigationItemSelectedEventArgs : EventArgs
	{
		public int Index { get; set; }
	}
}
