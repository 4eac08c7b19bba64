/*
 * Spawns a three-piece trap on the ground and runs its own timer, which watches nearby peds,
 * clamps the first free one by the left foot, then keeps pinning or dragging it back while it
 * struggles. Each tick reads GVars.AllPeds and GVars.PlayerPed, so TrapScript must fill them
 * before traps tick. GVars.TrappedPeds is shared by all traps, so a ped listed there is skipped by
 * every other trap until Delete or TrapScript removes it. State goes from Armed to Tripped on a
 * catch and to Abandon when objects, victim or player are gone, dead or far away; an abandoned
 * trap is then deleted both by its own tick and by TrapScript.
 */
using System;
using GTA;
using GTA.Native;

namespace Traps.Source
{
	/// <summary>
	/// Armed waits for a ped, Tripped holds one, and Abandon marks the trap for deletion by its own
	/// tick and by TrapScript.
	/// </summary>
	public enum ETrapState
	{
		// 0
		Armed,
		// 1
		Tripped,
		// 2
		Abandon
	}
	/// <summary>
	/// Tethered pins the victim's foot to a world point under a permanent ragdoll; Free only
	/// ragdolls for 3000 ms and drags the victim back when it strays more than 0.9 from origin.
	/// </summary>
	public enum ETrapStyle
	{
		// 0
		Tethered,
		// 1
		Free
	}
	public class Trap
	{
		/// <summary>
		/// Drives timer_Tick at the interval handed to the constructor; TrapScript passes 5.
		/// </summary>
		Timer timer;
		/// <summary>
		/// Anchor for tethering and the reference point for Free-style stray checks; it starts
		/// GDist above the placement point and moves when the victim is re-pinned or dragged.
		/// </summary>
		Vector3 origin = new GTA.Vector3();
		GTA.Object firstJaw;
		GTA.Object secondJaw;
		GTA.Object trapBase;
		ETrapState state;
		ETrapStyle style;
		/// <summary>
		/// Ped currently clamped, null while Armed; Delete removes it from GVars.TrappedPeds.
		/// </summary>
		Ped victim = null;
		Room room;
		long creationTime;
		/// <summary>
		/// Height added to every anchor, so origin sits 0.1 above the ground point it was taken
		/// from.
		/// </summary>
		float GDist;
		/// <summary>
		/// Chooses which sound plays on each catch or struggle.
		/// </summary>
		Random rnd;
		/// <summary>
		/// The objects spawn at position itself while origin is lifted by GDist, e.g. ground Z 20.0
		/// gives origin Z 20.1. The room is set on all three pieces after they exist.
		/// </summary>
		public Trap(Vector3 position, ETrapStyle style, int tickInterval, Room room)
		{
			rnd = new Random();
			GDist = 0.1f;
			this.style = style;
			this.room = room;
			this.origin = Vector3.Add(position, new Vector3(0, 0, this.GDist));
			this.timer = new Timer(tickInterval, true);
			this.timer.Tick += new EventHandler(this.timer_Tick);
			this.creationTime = DateTime.Now.Ticks;
			this.state = ETrapState.Armed;
			// Each spawn waits up to 31 frames (i from 0 to 30) for the object to appear, then
			// creates a new one and tries again; the outer loop has no limit, so the constructor
			// blocks until the model spawns.
			int i;
			do
			{
				i = 0;
				this.firstJaw = World.CreateObject(new Model("EC_TRAP"), position);
				while (!Game.Exists(this.firstJaw) && i <= 30)
				{
					Game.WaitInCurrentScript(0);
					i++;
				}
			}
			while (!Game.Exists(this.firstJaw));
			// Same wait-and-retry loop for the second jaw at the same spot; while Armed it is
			// turned 180 degrees from the first.
			do
			{
				i = 0;
				this.secondJaw = World.CreateObject(new Model("EC_TRAP"), position);
				while (!Game.Exists(this.secondJaw) && i <= 30)
				{
					Game.WaitInCurrentScript(0);
					i++;
				}
			}
			while (!Game.Exists(this.secondJaw));
			// The base uses its own model but the same wait-and-retry loop.
			do
			{
				i = 0;
				this.trapBase = World.CreateObject(new Model("EC_TRAPBASE"), position);
				while (!Game.Exists(this.trapBase) && i <= 30)
				{
					Game.WaitInCurrentScript(0);
					i++;
				}
			}
			while (!Game.Exists(this.trapBase));
			this.firstJaw.CurrentRoom = this.room;
			this.secondJaw.CurrentRoom = this.room;
			this.trapBase.CurrentRoom = this.room;
		}

		/// <summary>
		/// Polled by TrapScript each tick to find traps to delete and remove from its list.
		/// </summary>
		public ETrapState State
		{
			get
			{
				return this.state;
			}
		}
		/// <summary>
		/// Stops the timer before deleting the objects so no later tick touches them, then frees
		/// the victim's slot in TrappedPeds so other traps may catch that ped.
		/// </summary>
		public void Delete()
		{
			this.timer.Stop();
			this.firstJaw.Delete();
			this.secondJaw.Delete();
			this.trapBase.Delete();
			if (GVars.TrappedPeds.Contains(this.victim))
			{
				GVars.TrappedPeds.Remove(this.victim);
			}
		}
		/// <summary>
		/// Per-tick state machine: abandon when the jaw, victim or player is gone or dead or the
		/// player is over 100 away, else scan GVars.AllPeds. At most one ped is handled per tick,
		/// because the scan returns at the first alive, on-foot, non-player ped within
		/// ProximityMaxDistance of the first jaw.
		/// </summary>
		void timer_Tick(object sender, EventArgs e)
		{
			if (this.firstJaw == null || !this.firstJaw.Exists())
			{
				this.state = ETrapState.Abandon;
			}
			else
			{
				// A Tripped trap whose victim vanished is only marked here; the return defers the
				// Delete call to the next tick.
				if (this.state == ETrapState.Tripped)
				{
					if (this.victim == null || !this.victim.Exists())
					{
						this.state = ETrapState.Abandon;
						return;
					}
				}
				if (this.state == ETrapState.Abandon)
				{
					this.Delete();
				}
				else
				{
					// The rest runs under a lock on firstJaw and rechecks state once the lock is
					// held.
					lock (this.firstJaw)
					{
						if (this.state != ETrapState.Abandon)
						{
							if (this.victim != null)
							{
								if (Game.Exists(this.victim))
								{
									// A dead victim is detached from the world anchor and the trap
									// retires.
									if (!this.victim.isAlive)
									{
										Function.Call("DETACH_PED", new Parameter[] { this.victim });
										this.state = ETrapState.Abandon;
									}
								}
							}
							// These exit checks run in every state, so a trap holding a victim
							// also retires when the player dies or walks more than 100 from the
							// first jaw.
							if (!GVars.PlayerPed.isAlive)
							{
								this.state = ETrapState.Abandon;
							}
							if (GVars.PlayerPed.Position.DistanceTo(this.firstJaw.Position) > 100f)
							{
								this.state = ETrapState.Abandon;
							}
							// Keeps the second jaw opposite the first in heading while waiting,
							// e.g. first at Z 30 gives second at 210; once Tripped both follow the
							// foot instead.
							if (this.state == ETrapState.Armed)
							{
								this.secondJaw.Rotation = new Vector3(0, 0, this.firstJaw.Rotation.Z + 180f);
							}
							// The loop condition ends the scan as soon as any check above has set
							// Abandon.
							for (int i = 0; this.state != ETrapState.Abandon && i < GVars.AllPeds.Length; i++)
							{
								if (!(GVars.AllPeds[i] == null) && GVars.AllPeds[i].Exists() && GVars.AllPeds[i].isAlive)
								{
									// Skips the player, peds in vehicles and anyone farther than
									// ProximityMaxDistance, 1.2 by default, from the first jaw.
									if (GVars.AllPeds[i] == GVars.PlayerPed || GVars.AllPeds[i].isInVehicle() || !(this.firstJaw.Position.DistanceTo(GVars.AllPeds[i].Position) <= GParams.ProximityMaxDistance))
									{
										continue;
									}
									// With no victim yet, the nearby ped is caught unless
									// TrappedPeds already holds it, in which case nothing happens
									// and the tick ends. Once a victim exists, any nearby ped
									// leads to the struggle branch for the victim instead.
									if (!Game.Exists(this.victim))
									{
										if (!GVars.TrappedPeds.Contains(GVars.AllPeds[i]))
										{
											this.victim = GVars.AllPeds[i];
											// Listing the ped in TrappedPeds reserves it against
											// every other trap.
											if (!GVars.TrappedPeds.Contains(this.victim))
											{
												GVars.TrappedPeds.Add(this.victim);
											}
											// All three pieces attach to the left foot at the same
											// offset and differ only in rotation, given as degrees
											// converted to radians by Helper.DegreeToRadian.
											this.firstJaw.AttachToPed(this.victim, Bone.SKEL_L_Foot, new GTA.Vector3(0.55f, 0, 0), new Vector3(0, -Helper.DegreeToRadian(30), 0));
											this.secondJaw.AttachToPed(this.victim, Bone.SKEL_L_Foot, new GTA.Vector3(0.55f, 0, 0), new Vector3(Helper.DegreeToRadian(180), Helper.DegreeToRadian(30), 0));
											this.trapBase.AttachToPed(this.victim, Bone.SKEL_L_Foot, new GTA.Vector3(0.55f, 0, 0), new Vector3(0, Helper.DegreeToRadian(270), 0));
											this.victim.SayAmbientSpeech("Shot_In_Leg");
											// Makes the victim die at low health and ignore
											// permanent events for as long as the trap keeps it.
											this.victim.AlwaysDiesOnLowHealth = true;
											this.victim.BlockGestures = true;
											this.victim.BlockPermanentEvents = true;
											// Set before the effects below so every later tick
											// takes the struggle branch.
											this.state = ETrapState.Tripped;
											// One of three impact sounds and, independently, one
											// of three blood sounds play from the first jaw.
											switch (rnd.Next(3))
											{
												case 0:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_COLLISIONS_AIRCON_VENT_3",
												        this.firstJaw
												    });
													break;
												case 1:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_COLLISIONS_PHONE_BOOTH_COLLISION_1",
												        this.firstJaw
												    });
													break;
												case 2:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_COLLISIONS_SIGNPOST_COLLISION_1",
												        this.firstJaw
												    });
													break;
											}
											switch (rnd.Next(3))
											{
												case 0:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_COLLISIONS_BLOOD_FLOW_5",
												        this.firstJaw
												    });
													break;
												case 1:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_COLLISIONS_BLOOD_START_3",
												        this.firstJaw
												    });
													break;
												case 2:
													Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												    {
												        -1,
												        "COLLISIONS_HUMAN_BULLET_IMPACT_HEADSHOT_2",
												        this.firstJaw
												    });
													break;
											}
											// Three blood effects fire on the left thigh bone,
											// which is passed as the bone's hash code; the last
											// two use scale 2.0 and the first 1.0.
											Function.Call("TRIGGER_PTFX_ON_PED_BONE", new Parameter[]
												    {
												        "blood_gun_entry_arterial",
												        this.victim,
												        -0.1f,
												        0,
												        0.1f,
												        0,
										                Helper.DegreeToRadian(0),
												        0,
												        Bone.SKEL_L_Thigh.GetHashCode(),
												        1.0f
												    });
											Function.Call("TRIGGER_PTFX_ON_PED_BONE", new Parameter[]
												    {
												        "blood_sharp_fluid",
												        this.victim,
												        -0.1f,
												        0,
												        0.1f,
												        0,
										                Helper.DegreeToRadian(0),
												        0,
												        Bone.SKEL_L_Thigh.GetHashCode(),
												        2.0f
												    });
											Function.Call("TRIGGER_PTFX_ON_PED_BONE", new Parameter[]
												    {
												        "blood_melee_sharp_ig",
												        this.victim,
												        -0.1f,
												        0,
												        0.1f,
												        0,
										                Helper.DegreeToRadian(0),
												        0,
												        Bone.SKEL_L_Thigh.GetHashCode(),
												        2.0f
												    });
											// Five single bullets are fired straight down from 0.3
											// above the left foot to the ground below it, each
											// call reading the bone position afresh.
											Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
											Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
											Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
											Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
											Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
											// Tethered: ragdoll with no time limit (-1) and the
											// foot pinned physically to origin. Free: a 3000 ms
											// ragdoll and no pin.
											if (this.style == ETrapStyle.Tethered)
											{
												this.victim.ForceRagdoll(-1, true);
												Function.Call("ATTACH_PED_TO_WORLD_PHYSICALLY", new Parameter[]
												{
													this.victim,
													Bone.SKEL_L_Foot.GetHashCode(),
													this.origin.X,
													this.origin.Y,
													this.origin.Z,
													0,
													0,
													0,
													-1,
													0
												});
											}
											else
											{
												this.victim.ForceRagdoll(3000, false);
											}
										}
									}
									else
									{
										// Struggle handling runs only while the victim is alive
										// and either ragdolling or getting up; a standing victim
										// is left alone this tick.
										if (!(!this.victim.isRagdoll && !this.victim.isGettingUp) && this.victim.isAlive)
										{
											// Tethered: re-anchor origin under the foot, detach,
											// pin again via the thigh bone, fire one more bullet
											// at the foot and play one of four sounds.
											if (this.style == ETrapStyle.Tethered)
											{
												this.victim.PreventRagdoll = false;
												this.victim.SayAmbientSpeech("sh*t");
												this.victim.AlwaysDiesOnLowHealth = true;
												this.victim.ForceRagdoll(-1, true);
												// Origin follows the foot each struggle, e.g. foot
												// ground Z 5.0 gives origin Z 5.1.
												this.origin = Vector3.Add(this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround(), new Vector3(0, 0, this.GDist));
												Function.Call("DETACH_PED", new Parameter[]
												{
													this.victim
												});
												Function.Call("ATTACH_PED_TO_WORLD_PHYSICALLY", new Parameter[]
												{
													this.victim,
													Bone.SKEL_L_Thigh.GetHashCode(),
													this.origin.X,
													this.origin.Y,
													this.origin.Z,
													0,
													0,
													0,
													-1,
													0
												});
												Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
												switch (rnd.Next(4))
												{
													case 0:
														Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												        {
												            -1,
												            "RESIDENT_COLLISIONS_HEADSHOT_BLOODBUBBLE_04",
												            this.firstJaw
												        });
														break;
													case 1:
														Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												        {
												            -1,
												            "COLLISIONS_COLLISIONS_BLOOD_START_1",
												            this.firstJaw
												        });
														break;
													case 2:
														Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												        {
												            -1,
												            "COLLISIONS_COLLISIONS_BLOOD_FLOW_4",
												            this.firstJaw
												        });
														break;
													case 3:
														Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												        {
												            -1,
												            "COLLISIONS_COLLISIONS_BLOOD_FLOW_6",
												            this.firstJaw
												        });
														break;
												}
											}
											else
											{
												// Free style reacts only when the foot's ground
												// point is more than 0.9 from origin in 2D; closer
												// struggles change nothing.
												if (this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().DistanceTo2D(this.origin) > 0.9)
												{
													this.victim.PreventRagdoll = false;
													this.victim.SayAmbientSpeech("sh*t");
													this.victim.AlwaysDiesOnLowHealth = true;
													this.victim.ForceRagdoll(3000, true);
													// The force is the vector from the foot to origin,
													// so its size grows with how far the victim strayed,
													// e.g. 2 units away gives a pull of 2.
													this.victim.ApplyForce(Vector3.Multiply(Vector3.Subtract(this.origin, this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround()), 1.0f));
													Function.Call("FIRE_SINGLE_BULLET", new Parameter[]
												    {
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Z + 0.3,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).X,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).Y,
												        this.victim.GetBonePosition(Bone.SKEL_L_Foot).ToGround().Z,
												        1
												    });
													switch (rnd.Next(4))
													{
														case 0:
															Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												            {
												                -1,
												                "RESIDENT_COLLISIONS_HEADSHOT_BLOODBUBBLE_04",
												                this.firstJaw
												            });
															break;
														case 1:
															Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												            {
												                -1,
												                "COLLISIONS_COLLISIONS_BLOOD_START_1",
												                this.firstJaw
												            });
															break;
														case 2:
															Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												            {
												                -1,
												                "COLLISIONS_COLLISIONS_BLOOD_FLOW_4",
												                this.firstJaw
												            });
															break;
														case 3:
															Function.Call("PLAY_SOUND_FROM_OBJECT", new Parameter[]
												            {
												                -1,
												                "COLLISIONS_COLLISIONS_BLOOD_FLOW_6",
												                this.firstJaw
												            });
															break;
													}
													// Origin then moves to a point picked by
													// Around(1.5f) near the victim, so the next pull
													// aims somewhere new.
													this.origin = this.victim.Position.Around(1.5f);
												}
											}
										}
									}
									// Ends the tick after the first qualifying ped, whether or not
									// anything changed.
									return;
								}
							}
						}
					}
				}
			}
		}
	}
}
