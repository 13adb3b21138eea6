/*
 * Stand-in for CarouselView.FormsPlugin: a plain Forms view that holds its pages and the selected
 * position, and raises PositionSelected when the position changes.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
	public class PositionSelectedEventArgs : EventArgs
	{
		public int NewValue { get; set; }
	}

	public class CarouselViewControl : View
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl));

		public static readonly BindableProperty PositionProperty =
			BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
					var carousel = (CarouselViewControl)bindable;
					carousel.PositionSelected?.Invoke(carousel, new PositionSelectedEventArgs { NewValue = (int)newValue });
				});

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public int Position
		{
			get { return (int)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		public event EventHandler<PositionSelectedEventArgs> PositionSelected;
	}
}
