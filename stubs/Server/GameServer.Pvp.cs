// Stand-in for the game's game server: player-versus-player battles and their reports.
using System;
using System.Collections.Generic;
using JALVEDOR.Network;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		private void RegisterPvp()
		{
		}

		private void RegisterModes()
		{
		}
	}
}
