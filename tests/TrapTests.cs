using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using Traps.Source;
using Xunit;

namespace Traps.Tests
{
	/// <summary>
	/// Runs TrapScript as the script hook would, through the stand-in's host side. The stand-in's
	/// state and GVars are static: each test starts them anew, and the tests of this one class
	/// never run in parallel.
	/// </summary>
	public class TrapTests
	{
		StringWriter output = new StringWriter();
		Ped player;

		public TrapTests()
		{
			// Reset must come before new TrapScript, because the Script constructor adds itself to
			// Host.Scripts and its timer to Host.Timers, and Reset replaces both lists.
			Host.Reset();
			GVars.TrappedPeds.Clear();
			Console.SetOut(this.output);
			this.player = Host.Player.Character;
			new TrapScript();
		}

		/// <summary>
		/// The lines written since the last call.
		/// </summary>
		string[] Lines()
		{
			string[] lines = this.output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			// Clearing the buffer makes the next call return only lines written after this one;
			// RemoveEmptyEntries drops the empty piece after the last newline.
			this.output.GetStringBuilder().Clear();
			return lines;
		}

		/// <summary>
		/// A ped stands where F6 lays a trap, one unit ahead of the player at the origin.
		/// </summary>
		Ped Catch()
		{
			Ped ped = Host.AddPed(new Vector3(0, 2, 0));
			// One frame passes before the key and one after it, so the script's timer ticks both
			// before and after the trap is laid.
			Host.Pass(Host.FrameMs);
			Host.PressKey(Keys.F6);
			Host.Pass(Host.FrameMs);
			return ped;
		}

		[Fact]
		public void F6LaysATrapOnTheGroundAheadOfThePlayerInItsRoom()
		{
			this.player.Position = new Vector3(3, 4, 2);
			Host.Pass(Host.FrameMs);
			Host.PressKey(Keys.F5);
			Assert.Empty(Host.Objects);
			Host.PressKey(Keys.F6);
			Assert.Single(GVars.traps);
			Assert.Equal(new[] { "EC_TRAP", "EC_TRAP", "EC_TRAPBASE" }, Host.Objects.Select(obj => obj.Model.Name));
			Assert.All(Host.Objects, obj => Assert.Equal(new Vector3(3, 5, 0), obj.Position));
			Assert.All(Host.Objects, obj => Assert.Same(this.player.CurrentRoom, obj.CurrentRoom));
		}

		[Fact]
		public void F6LaysNoMoreThanMaxTraps()
		{
			// The loop presses F6 MaxTraps + 1 times, so the last press must lay nothing.
			for (int i = 0; i <= GParams.MaxTraps; i++)
			{
				Host.PressKey(Keys.F6);
			}
			Assert.Equal(GParams.MaxTraps, GVars.traps.Count);
		}

		[Fact]
		public void APedWithinReachIsCaughtByTheLeftFootAndPinned()
		{
			Ped ped = this.Catch();
			Assert.Equal(new[] { ped }, GVars.TrappedPeds);
			Assert.Equal(ETrapState.Tripped, GVars.traps[0].State);
			ped.Position = new Vector3(7, 7, 0);
			// Attached objects report their ped's position, so they follow the moved victim.
			Assert.All(Host.Objects, obj => Assert.Equal(ped.Position, obj.Position));
			string[] lines = this.Lines();
			Assert.Equal(5, lines.Count(line => line.StartsWith("FIRE_SINGLE_BULLET 0 2 0.3 0 2 0 1")));
			Assert.Contains("ped 1 ragdoll -1 True", lines);
			Assert.Contains("ATTACH_PED_TO_WORLD_PHYSICALLY ped 1 0 0 1 0.1 0 0 0 -1 0", lines);
		}

		[Fact]
		public void ThePlayerAPedInAVehicleAFarPedAndAPedHeldElsewhereAreNotCaught()
		{
			// With the trap at (0, 1, 0), this ped is 0.5 units away but in a vehicle, the next is
			// 1.3 units away, and the third is already listed as held.
			Host.PutInVehicle(Host.AddPed(new Vector3(0, 1.5f, 0)));
			Host.AddPed(new Vector3(0, 2.3f, 0));
			GVars.TrappedPeds.Add(Host.AddPed(new Vector3(0, 2, 0)));
			Host.Pass(Host.FrameMs);
			Host.PressKey(Keys.F6);
			Host.Pass(Host.FrameMs);
			Assert.Equal(ETrapState.Armed, GVars.traps[0].State);
			Assert.DoesNotContain(this.Lines(), line => line.Contains("attached"));
		}

		[Fact]
		public void AHeldVictimIsRepinnedWhereItLiesAndShotEachTick()
		{
			Ped ped = this.Catch();
			this.Lines();
			ped.Position = new Vector3(4, 5, 1);
			Host.Pass(Host.FrameMs);
			Assert.Equal(new[]
			{
				"ped 1 says sh*t",
				"ped 1 ragdoll -1 True",
				"DETACH_PED ped 1",
				"ATTACH_PED_TO_WORLD_PHYSICALLY ped 1 1 4 5 0.1 0 0 0 -1 0",
				"FIRE_SINGLE_BULLET 4 5 1.3 4 5 0 1"
			}, this.Lines().Where(line => !line.StartsWith("PLAY_SOUND_FROM_OBJECT")));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheTrapClearsWhenItsVictimDiesOrIsGone(bool dies)
		{
			Ped ped = this.Catch();
			if (dies)
			{
				Host.Kill(ped);
			}
			else
			{
				Host.Remove(ped);
			}
			// 500 ms is 50 frames of FrameMs.
			Host.Pass(500);
			Assert.Empty(GVars.traps);
			Assert.Empty(GVars.TrappedPeds);
			Assert.All(Host.Objects, obj => Assert.False(obj.Exists()));
			// Only a dead victim is expected to be detached; a removed one is not.
			Assert.Equal(dies, this.Lines().Contains("DETACH_PED ped 1"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void BothTrapsClearInOneTickWhenThePlayerDiesOrWalksAway(bool dies)
		{
			Host.Pass(Host.FrameMs);
			Host.PressKey(Keys.F6);
			Host.PressKey(Keys.F6);
			if (dies)
			{
				Host.Kill(this.player);
			}
			else
			{
				// The player ends up 100.5 units from both traps at (0, 1, 0).
				this.player.Position = new Vector3(0, 101.5f, 0);
			}
			Host.Pass(500);
			Assert.Empty(GVars.traps);
		}

		[Fact]
		public void AFreeVictimIsKnockedDownAgainOnlyOnceItsFootStraysFromTheTrap()
		{
			Ped ped = Host.AddPed(new Vector3(0, 5.5f, 0));
			Host.Pass(Host.FrameMs);
			new Trap(new Vector3(0, 5, 0), ETrapStyle.Free, 5, this.player.CurrentRoom);
			Host.Pass(Host.FrameMs);
			string[] lines = this.Lines();
			Assert.Contains("ped 1 ragdoll 3000 False", lines);
			Assert.DoesNotContain(lines, line => line.StartsWith("ATTACH_PED_TO_WORLD_PHYSICALLY"));
			// A frame with the victim still near the trap is expected to write nothing.
			Host.Pass(Host.FrameMs);
			Assert.Empty(this.Lines());
			// The foot moves 2 units from the trap at (0, 5, 0), and the expected force (-2, 0,
			// 0.1) points back toward it.
			ped.Position = new Vector3(2, 5, 0);
			Host.Pass(Host.FrameMs);
			lines = this.Lines();
			Assert.Contains("ped 1 ragdoll 3000 True", lines);
			Assert.Contains("ped 1 force (-2, 0, 0.1)", lines);
			Assert.Contains("FIRE_SINGLE_BULLET 2 5 0.3 2 5 0 1", lines);
		}
	}
}
