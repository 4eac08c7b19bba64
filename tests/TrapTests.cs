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
			Host.Reset();
			GVars.TrappedPeds.Clear();
			Console.SetOut(this.output);
			this.player = Host.Player.Character;
			new TrapScript();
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
	}
}
