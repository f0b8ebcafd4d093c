// Stand-in for the game's game server: the hero requests (1500–1521, 1335): hiring, shards, the hero bag, level,
// star and talent, hero base defence, garrison and revive, from the client's Heroes.xml and Buildings.xml.
using System;
using JALVEDOR.Network;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		private void RegisterHeroHandlers()
		{
		}
	}
}
