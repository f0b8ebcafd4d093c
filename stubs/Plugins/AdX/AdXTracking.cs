// Stand-in for the AdX tracking SDK's AdXTracking class: keeps the reports it is given in memory
// and knows no install referral.
using System.Collections.Generic;

/// <summary>
/// Install and event tracking. Nothing leaves the process: each report is kept in <see cref="SentEvents"/>.
/// </summary>
public static class AdXTracking
{
	/// <summary>One line per report: "open" or the event name, followed by its fields.</summary>
	public static readonly List<string[]> SentEvents = new List<string[]>();

	/// <summary>The install referral; this build was installed without one, so it is empty.</summary>
	public static string GetReferral()
	{
		return string.Empty;
	}

	public static void reportAppOpen(string pAppSignatureKey, string pClientId, string pItunesId)
	{
		SentEvents.Add(new string[] { "open", pAppSignatureKey, pClientId, pItunesId });
	}

	public static void SendAdXEvent(string pAppSignatureKey, string pClientId, string pEvent, string pData, string pCurrency)
	{
		SentEvents.Add(new string[] { pEvent, pAppSignatureKey, pClientId, pData, pCurrency });
	}
}
