// The start: plays the part of the game and its script hook through the stand-in's host side. It
// creates TrapScript as the hook would, then reads the player's and the world's doings from
// standard input, one command a line; what the trap does shows as the stand-in's lines.
using System;
using System.Globalization;
using System.Windows.Forms;
using GTA;
using Traps.Source;

namespace Traps.Example
{
	static class Program
	{
		const string Commands = @"key F6          the player presses a key (any System.Windows.Forms.Keys name)
ped X Y Z       a ped appears at X Y Z; its number is printed
player X Y Z    the player walks to X Y Z
move N X Y Z    ped N walks to X Y Z
kill N          ped N dies (0 is the player)
wait MS         MS milliseconds pass";

		static void Main()
		{
			new TrapScript();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					Run(words);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
				{
					Console.WriteLine(Commands);
				}
			}
		}

		static void Run(string[] words)
		{
			switch (words[0])
			{
				case "key":
					Host.PressKey((Keys)Enum.Parse(typeof(Keys), words[1], true));
					break;
				case "ped":
					Console.WriteLine(Host.AddPed(Position(words, 1)));
					break;
				case "player":
					Host.Player.Character.Position = Position(words, 1);
					break;
				case "move":
					Host.Peds[int.Parse(words[1])].Position = Position(words, 2);
					break;
				case "kill":
					Host.Kill(Host.Peds[int.Parse(words[1])]);
					break;
				case "wait":
					Host.Pass(int.Parse(words[1]));
					break;
				default:
					throw new FormatException();
			}
		}

		static Vector3 Position(string[] words, int first)
		{
			return new Vector3(float.Parse(words[first], CultureInfo.InvariantCulture), float.Parse(words[first + 1], CultureInfo.InvariantCulture), float.Parse(words[first + 2], CultureInfo.InvariantCulture));
		}
	}
}
