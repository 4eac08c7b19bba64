/*
 * Shared state for TrapScript and traps: all peds, player, caught peds, live traps.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;

namespace Traps.Source
{
	public static class GVars
	{
		public static Ped[] AllPeds;
		public static Ped PlayerPed;
		public static List<GTA.Ped> TrappedPeds = new List<GTA.Ped>();
		public static List<Trap> traps;
	}
}
