// Stand-in of the game's scripting API (ScriptHookDotNet): the game would run the native functions;
// the stand-in writes each call with its arguments as one line on standard output. See README.
using System;
using System.Globalization;

namespace GTA.Native
{
	public class Parameter
	{
		object value;
		Parameter(object value)
		{
			this.value = value;
		}
		public static implicit operator Parameter(int value)
		{
			return new Parameter(value);
		}
		public static implicit operator Parameter(float value)
		{
			return new Parameter(value);
		}
		public static implicit operator Parameter(double value)
		{
			return new Parameter(value);
		}
		public static implicit operator Parameter(string value)
		{
			return new Parameter(value);
		}
		public static implicit operator Parameter(Ped value)
		{
			return new Parameter(value);
		}
		public static implicit operator Parameter(GTA.Object value)
		{
			return new Parameter(value);
		}
		public override string ToString()
		{
			return Convert.ToString(this.value, CultureInfo.InvariantCulture);
		}
	}
	public static class Function
	{
		public static void Call(string name, params Parameter[] arguments)
		{
			Console.WriteLine(name + " " + string.Join(" ", (object[])arguments));
		}
	}
}
