using System.Windows.Forms;
using GTA;

namespace Traps.Source
{
	public static class GParams
	{
		// Entity limit for the traps
		public static int MaxTraps = 16;
		// Key for placing traps
		public static Keys TrapPlaceKey = Keys.F6;
		// Max distance between the trap and a ped for the trap to trigger
		public static float ProximityMaxDistance = 1.2f;
	}
}
