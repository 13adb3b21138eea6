/*
 * Stand-in for ImageCircle's CircleImage: a plain Forms image (Android draws it as a circle).
 */
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
	public class CircleImage : Image
	{
	}
}
