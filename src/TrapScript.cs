/*
 * Hosts the traps: every 500 ms it refreshes GVars.AllPeds, drops dead peds from TrappedPeds and
 * deletes abandoned traps. Pressing the place key spawns a tethered trap one unit ahead of the
 * player while fewer than MaxTraps exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;

namespace Traps.Source
{
	public class TrapScript : Script
	{
		List<GTA.Ped> DeletePeds = new List<GTA.Ped>();
		public TrapScript()
		{
			GVars.PlayerPed = Player.Character;
			GVars.traps = new List<Trap>();
			this.KeyDown += new GTA.KeyEventHandler(this.TrapScript_KeyDown);
			this.Tick += new EventHandler(this.TrapController_Tick);
			base.Interval = 500;
		}
		void TrapController_Tick(object sender, EventArgs e)
		{
			GVars.AllPeds = World.GetAllPeds();
			foreach (GTA.Ped ped in GVars.TrappedPeds)
			{
				if (Exists(ped))
				{
					if (!ped.isAlive)
					{
						this.DeletePeds.Add(ped);
					}
				}
			}
			// Removal happens in a second loop because TrappedPeds cannot change during its own
			// foreach.
			foreach (GTA.Ped ped in this.DeletePeds)
			{
				if (!(ped == null) && GVars.TrappedPeds.Contains(ped))
				GVars.TrappedPeds.Remove(ped);
			}
			this.DeletePeds.Clear();
			lock (GVars.traps)
			{
				for (int i = 0; i < GVars.traps.Count; i++)
				{
					if (GVars.traps[i] != null)
					{
						if (GVars.traps[i].State == ETrapState.Abandon)
						{
							GVars.traps[i].Delete();
							base.Wait(1);
							// The i-- makes the loop revisit the slot that the next trap shifted
							// into.
							GVars.traps.RemoveAt(i--);
						}
					}
				}
			}
		}
		void TrapScript_KeyDown(object sender, GTA.KeyEventArgs e)
		{
			if (e.Key == GParams.TrapPlaceKey)
			{
				this.PlaceTrap();
			}
		}
		void PlaceTrap()
		{
			lock (GVars.traps)
			{
				if (GVars.traps.Count < GParams.MaxTraps)
				{
					// The spawn point is dropped to the ground; the trap ticks every 5 and takes
					// the player's current room.
					GVars.traps.Add(new Trap(base.Player.Character.GetOffsetPosition(new GTA.Vector3(0, 1, 0)).ToGround(), ETrapStyle.Tethered, 5, base.Player.Character.CurrentRoom));
				}
			}
		}
	}
}
