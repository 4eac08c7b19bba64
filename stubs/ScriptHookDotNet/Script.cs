// Stand-in of the game's scripting API (ScriptHookDotNet) and of the script hook that runs scripts,
// so that the script builds and runs outside the game; it is not the real API. See README.
using System;
using System.Windows.Forms;

namespace GTA
{
	public delegate void KeyEventHandler(object sender, KeyEventArgs e);
	public class KeyEventArgs : EventArgs
	{
		internal KeyEventArgs(Keys key)
		{
			this.Key = key;
		}
		public Keys Key { get; private set; }
	}
	/// <summary>
	/// Once started, ticks on the first frame and then each frame at least Interval ms after its
	/// last tick.
	/// </summary>
	public class Timer
	{
		int lastTick = int.MinValue / 2;
		public Timer(int interval, bool start)
		{
			this.Interval = interval;
			if (start)
			{
				Host.Timers.Add(this);
			}
		}
		public int Interval { get; set; }
		public event EventHandler Tick;
		public void Stop()
		{
			Host.Timers.Remove(this);
		}
		internal void Frame()
		{
			if (Host.Time - this.lastTick >= this.Interval && this.Tick != null)
			{
				this.lastTick = Host.Time;
				this.Tick(this, EventArgs.Empty);
			}
		}
	}
	/// <summary>
	/// Ticks through a timer of its own, started before any that the script makes.
	/// </summary>
	public class Script
	{
		Timer timer = new Timer(0, true);
		public Script()
		{
			Host.Scripts.Add(this);
		}
		public Player Player
		{
			get
			{
				return Host.Player;
			}
		}
		public int Interval
		{
			get
			{
				return this.timer.Interval;
			}
			set
			{
				this.timer.Interval = value;
			}
		}
		public event EventHandler Tick
		{
			add
			{
				this.timer.Tick += value;
			}
			remove
			{
				this.timer.Tick -= value;
			}
		}
		public event KeyEventHandler KeyDown;
		public bool Exists(Ped ped)
		{
			return Game.Exists(ped);
		}
		/// <summary>
		/// Frames pass only through the host, so waiting returns at once.
		/// </summary>
		public void Wait(int ms)
		{
		}
		internal void OnKeyDown(Keys key)
		{
			if (this.KeyDown != null)
			{
				this.KeyDown(this, new KeyEventArgs(key));
			}
		}
	}
}
