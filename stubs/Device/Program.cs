/*
 * The start: runs the app on the phone stand-in until it is stopped or its standard input closes.
 */
using System;

namespace PellaRel.Device
{
	static class Program
	{
		static void Main()
		{
			var phone = Phone.Start();
			while (Console.In.ReadLine() != null)
			{
			}
			phone.Stop();
		}
	}
}
