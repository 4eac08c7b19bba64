// Stand-in of the game's scripting API (ScriptHookDotNet) and of the game behind it, so that the
// script builds and runs outside the game; it is not the real API. There are no physics, damage,
// sound or drawing: what the game would show is written as a line on standard output. See README.
using System;

namespace GTA
{
	public class Ped
	{
		int number;
		int ragdollUntil;
		internal bool dead;
		internal bool removed;
		internal bool inVehicle;
		internal Ped(int number, Vector3 position)
		{
			this.number = number;
			this.Position = position;
			this.CurrentRoom = new Room();
		}
		public Vector3 Position { get; set; }
		public Room CurrentRoom { get; private set; }
		public bool AlwaysDiesOnLowHealth { get; set; }
		public bool BlockGestures { get; set; }
		public bool BlockPermanentEvents { get; set; }
		public bool PreventRagdoll { get; set; }
		public bool isAlive
		{
			get
			{
				return !this.dead;
			}
		}
		public bool isRagdoll
		{
			get
			{
				return Host.Time < this.ragdollUntil;
			}
		}
		/// <summary>
		/// The stand-in has no animations, so no ped is ever seen getting up.
		/// </summary>
		public bool isGettingUp
		{
			get
			{
				return false;
			}
		}
		public bool Exists()
		{
			return !this.removed;
		}
		public bool isInVehicle()
		{
			return this.inVehicle;
		}
		/// <summary>
		/// Stand-in peds always face +Y, so an offset is added as it is.
		/// </summary>
		public Vector3 GetOffsetPosition(Vector3 offset)
		{
			return Vector3.Add(this.Position, offset);
		}
		/// <summary>
		/// Stand-in peds have no skeleton: every bone is at the ped's position.
		/// </summary>
		public Vector3 GetBonePosition(Bone bone)
		{
			return this.Position;
		}
		public void SayAmbientSpeech(string phrase)
		{
			Console.WriteLine("{0} says {1}", this, phrase);
		}
		/// <summary>
		/// The ped ragdolls for duration ms, or for good with -1.
		/// </summary>
		public void ForceRagdoll(int duration, bool flag)
		{
			this.ragdollUntil = duration < 0 ? int.MaxValue : Host.Time + duration;
			Console.WriteLine("{0} ragdoll {1} {2}", this, duration, flag);
		}
		public void ApplyForce(Vector3 force)
		{
			Console.WriteLine("{0} force {1}", this, force);
		}
		public override string ToString()
		{
			return "ped " + this.number;
		}
	}
	public class Object
	{
		int number;
		Vector3 position;
		Ped ped;
		bool deleted;
		internal Object(int number, Model model, Vector3 position)
		{
			this.number = number;
			this.Model = model;
			this.position = position;
		}
		public Model Model { get; private set; }
		/// <summary>
		/// Once attached, the object follows the ped.
		/// </summary>
		public Vector3 Position
		{
			get
			{
				return this.ped == null ? this.position : this.ped.Position;
			}
		}
		public Vector3 Rotation { get; set; }
		public Room CurrentRoom { get; set; }
		public void AttachToPed(Ped ped, Bone bone, Vector3 offset, Vector3 rotation)
		{
			this.ped = ped;
			this.Rotation = rotation;
			Console.WriteLine("{0} attached to {1} {2} {3} {4}", this, ped, bone, offset, rotation);
		}
		public void Delete()
		{
			if (!this.deleted)
			{
				Console.WriteLine("{0} deleted", this);
			}
			this.deleted = true;
		}
		public bool Exists()
		{
			return !this.deleted;
		}
		public override string ToString()
		{
			return "object " + this.number;
		}
	}
	public class Player
	{
		internal Player(Ped character)
		{
			this.Character = character;
		}
		public Ped Character { get; private set; }
	}
	public static class World
	{
		public static Ped[] GetAllPeds()
		{
			return Host.Peds.FindAll(ped => ped.Exists()).ToArray();
		}
		public static Object CreateObject(Model model, Vector3 position)
		{
			Object obj = new Object(Host.Objects.Count + 1, model, position);
			Host.Objects.Add(obj);
			Console.WriteLine("{0} {1} created at {2}", obj, model.Name, position);
			return obj;
		}
	}
	public static class Game
	{
		public static bool Exists(Ped ped)
		{
			return ped != null && ped.Exists();
		}
		public static bool Exists(Object obj)
		{
			return obj != null && obj.Exists();
		}
		/// <summary>
		/// Frames pass only through the host, so waiting returns at once.
		/// </summary>
		public static void WaitInCurrentScript(int ms)
		{
		}
	}
}
