/*
 * Holds one replay record of a deployment: its frame, magic id, level and grid point. The private
 * setters mean the values are set only through the constructor.
 */
using System;
using Account;
using JALVEDOR.ZenriTia;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	[Serializable]
	public struct ReplayDeployedBackupData
	{
		public ReplayDeployedBackupData( int pFrame, int pMagicId, int pLevel, Point2D pGridPoint )
		{
			Frame = pFrame;
			MagicId = pMagicId;
			Level = pLevel;
			Position = pGridPoint;
		}

		public Int32 Frame { get; private set; }
		public Int32 MagicId { get; private set; }
		public Int32 Level { get; private set; }
		public Point2D Position { get; private set; }
	}
}
