/*
 * Stand-in for Java.Lang and Java.Util and the Android.Runtime helpers that the head calls.
 */
using System;
using System.Globalization;

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject
	{
	}

	public class IllegalStateException : System.Exception
	{
		public IllegalStateException(string message) : base(message)
		{
		}
	}
}

namespace Java.Util
{
	public class Locale
	{
		readonly string name;

		public Locale(string name)
		{
			this.name = name;
		}

		static Locale defaultLocale;

		/// <summary>
		/// The device's locale, from the machine's culture unless set; en_US when the machine gives
		/// none, as a device always has a locale.
		/// </summary>
		public static Locale Default
		{
			get { return defaultLocale ?? new Locale(CultureInfo.CurrentCulture.Name == "" ? "en_US" : CultureInfo.CurrentCulture.Name.Replace('-', '_')); }
			set { defaultLocale = value; }
		}

		public override string ToString() => name;
	}
}

namespace Android.Runtime
{
	public interface IJavaObject
	{
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer,
		TransferLocalRef,
		TransferGlobalRef
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute
	{
	}

	public static class Extensions
	{
		public static T JavaCast<T>(this IJavaObject instance) where T : class => (T)instance;
	}
}
