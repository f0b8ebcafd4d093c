using System;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR
{
	/// <summary>
	/// Dates and the annual seasons, judged by the server's clock. Seasons (UTC, inclusive):
	/// Halloween 15 Oct - 1 Nov, Christmas 10 Dec - 6 Jan, Valentines 7 - 15 Feb; any other day is
	/// Regular.
	/// </summary>
	public class Helpers
	{
		/// <summary>
		/// The values are the HolidayId of the shop data.
		/// </summary>
		public enum AnnualSeason
		{
			Regular = 0,
			Halloween = 1,
			Christmas = 2,
			Valentines = 3,
		}

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime FromUnixTime(uint pSeconds)
		{
			return UnixEpoch.AddSeconds(pSeconds);
		}

		/// <summary>
		/// True once the server has told its time this session.
		/// </summary>
		public static bool IsSeasonKnown()
		{
			return ServerTime.IsKnown;
		}

		/// <summary>
		/// The season of the server's current time; Regular while that time is unknown.
		/// </summary>
		public static AnnualSeason GetCurrentSeason()
		{
			return IsSeasonKnown() ? GetSeason(ServerTime.DateTimeUtc) : AnnualSeason.Regular;
		}

		/// <summary>
		/// The season of the server time saved in an earlier session; Regular if none was saved.
		/// </summary>
		public static AnnualSeason GetPersistedSeason()
		{
			return ServerTime.IsPersistentKnown ? GetSeason(ServerTime.PersistentDateTimeUtc) : AnnualSeason.Regular;
		}

		/// <summary>
		/// Regular always counts; a holiday counts only while it is the current season.
		/// </summary>
		public static bool IsSeason(AnnualSeason pSeason)
		{
			return pSeason == AnnualSeason.Regular || pSeason == GetCurrentSeason();
		}

		public static bool IsHalloween()
		{
			return GetCurrentSeason() == AnnualSeason.Halloween;
		}

		public static bool IsChristmas()
		{
			return GetCurrentSeason() == AnnualSeason.Christmas;
		}

		public static bool IsValentines()
		{
			return GetCurrentSeason() == AnnualSeason.Valentines;
		}

		private static AnnualSeason GetSeason(DateTime pDate)
		{
			int lDay = pDate.Month * 100 + pDate.Day;
			if (lDay >= 1015 && lDay <= 1101)
			{
				return AnnualSeason.Halloween;
			}
			if (lDay >= 1210 || lDay <= 106)
			{
				return AnnualSeason.Christmas;
			}
			if (lDay >= 207 && lDay <= 215)
			{
				return AnnualSeason.Valentines;
			}
			return AnnualSeason.Regular;
		}
	}
}
