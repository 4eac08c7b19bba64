// Stand-in of the game's scripting API (ScriptHookDotNet) and of the game behind it, so that the
// script builds and runs outside the game; it is not the real API. See README.
using System;

namespace GTA
{
	public struct Vector3
	{
		static Random random = new Random();
		public float X;
		public float Y;
		public float Z;
		public Vector3(float x, float y, float z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}
		public static Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}
		public static Vector3 Subtract(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}
		public static Vector3 Multiply(Vector3 v, float factor)
		{
			return new Vector3(v.X * factor, v.Y * factor, v.Z * factor);
		}
		public float DistanceTo(Vector3 v)
		{
			Vector3 d = Subtract(this, v);
			return (float)Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
		}
		public float DistanceTo2D(Vector3 v)
		{
			return new Vector3(this.X, this.Y, 0).DistanceTo(new Vector3(v.X, v.Y, 0));
		}
		/// <summary>
		/// A random point within radius of this one, at the same height.
		/// </summary>
		public Vector3 Around(float radius)
		{
			double angle = random.NextDouble() * 2 * Math.PI;
			double distance = random.NextDouble() * radius;
			return new Vector3(this.X + (float)(distance * Math.Cos(angle)), this.Y + (float)(distance * Math.Sin(angle)), this.Z);
		}
		/// <summary>
		/// The stand-in's ground is the plane Z = 0.
		/// </summary>
		public Vector3 ToGround()
		{
			return new Vector3(this.X, this.Y, 0);
		}
		public override string ToString()
		{
			return FormattableString.Invariant($"({this.X}, {this.Y}, {this.Z})");
		}
	}
	public enum Bone
	{
		SKEL_L_Foot,
		SKEL_L_Thigh
	}
	public struct Model
	{
		public string Name;
		public Model(string name)
		{
			this.Name = name;
		}
	}
	public class Room
	{
	}
	public static class Helper
	{
		public static float DegreeToRadian(float degree)
		{
			return degree * (float)Math.PI / 180f;
		}
	}
}
