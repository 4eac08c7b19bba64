// Stand-in of the game and its script hook: the host's side, which the game would play. It holds
// the world's peds and objects, the player (ped 0), sends keys to the running scripts and lets time
// pass in frames of FrameMs, ticking the started timers and the scripts. See README.
using System.Collections.Generic;
using System.Windows.Forms;

namespace GTA
{
	public static class Host
	{
		public const int FrameMs = 10;
		internal static int Time;
		public static List<Ped> Peds;
		public static List<Object> Objects;
		public static Player Player;
		internal static List<Timer> Timers;
		internal static List<Script> Scripts;
		static Host()
		{
			Reset();
		}
		/// <summary>
		/// Starts the world anew: no scripts, timers or objects, and the player alone at the origin.
		/// </summary>
		public static void Reset()
		{
			Time = 0;
			Peds = new List<Ped>();
			Objects = new List<Object>();
			Timers = new List<Timer>();
			Scripts = new List<Script>();
			Player = new Player(AddPed(new Vector3()));
		}
		public static Ped AddPed(Vector3 position)
		{
			Ped ped = new Ped(Peds.Count, position);
			Peds.Add(ped);
			return ped;
		}
		public static void Kill(Ped ped)
		{
			ped.dead = true;
		}
		public static void Remove(Ped ped)
		{
			ped.removed = true;
		}
		public static void PutInVehicle(Ped ped)
		{
			ped.inVehicle = true;
		}
		public static void PressKey(Keys key)
		{
			foreach (Script script in Scripts.ToArray())
			{
				script.OnKeyDown(key);
			}
		}
		public static void Pass(int ms)
		{
			for (int end = Time + ms; Time < end; )
			{
				Time += FrameMs;
				foreach (Timer timer in Timers.ToArray())
				{
					timer.Frame();
				}
			}
		}
	}
}
