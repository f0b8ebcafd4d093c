/*
 * Shows how many battle attempts remain and counts down the seconds until the next one.
 * UpdateAttemptInfo stores the chance count and refresh time, and subscribes OnMonoUtilityUpdate
 * to the shared MonoBehaviourUtility update event. That handler gathers frame time and, once per
 * gathered second, takes one second off the stored time and rewrites the label. When the time is
 * zero and the chances equal the value from SetMaxBattleChance, a maximum-reached text shows
 * instead of a time. The subscription ends when the time hits zero or the object is destroyed.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Util;

public class AttemptRemainingCell : MonoBehaviour {
	const int	MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID = 60320;
	const int	NEXT_TRY_ID = 2517;
	const string NEXT_TRY_COLOR = "[FC7A07]";
	const string ZERO_SECOND = "0s";

	public RemainingItem RemainingItem;
	public UILabel		TimeToRenewAttempt;

	uint	challengeRefreshTime;
	ushort	battleChances;

	int		maxBattleChance;
	float	secondUpdate;

	public uint GetRemainingSeconds(){
		return	challengeRefreshTime;
	}
	public void UpdateRemainingSeconds( uint pSeconds )
	{
		challengeRefreshTime = pSeconds;
		RegisterUpdateEvent();
	}

	void OnMonoUtilityUpdate(){
		// The field is unsigned, so this only matches zero.
		if( challengeRefreshTime <= 0 )
		{ CancelUpdateEvent(); }
		
		secondUpdate += UnityEngine.Time.deltaTime;
		if( secondUpdate >= 1.0f )
		{
			// Subtracting one keeps the leftover fraction, so 1.25 becomes 0.25 and the next tick
			// comes sooner. At most one tick runs per frame.
			secondUpdate--;
			OnPerSecondEvent();
		}
	}

	void OnDestroy(){
		CancelUpdateEvent();
	}

	void OnPerSecondEvent(){
		CountdownTime( TimeToRenewAttempt, ref challengeRefreshTime );
	}

	void CountdownTime( UILabel pTimeLabel, ref uint pTime ) {
		// The guard stops an unsigned zero from wrapping to its maximum.
		if(pTime>0)
		{ pTime--; }
		
		if( pTimeLabel != null )
			pTimeLabel.text	= GetNextTryText() + GetFormatTimeString( pTime, battleChances );
	}

	public void	SetMaxBattleChance( int pMaxBattleChance ){
		maxBattleChance	= pMaxBattleChance;
	}

	/// <summary>
	/// Updates the attempt info. 
	/// pInfo==null, 更新顯示,不修改原有數值
	/// pInfo!=null , 藉由info更新數值,並更新顯示
	/// </summary>
	/// <param name="pInfo">P info.</param>
	public void	UpdateAttemptInfo( AttemptInfo pInfo ){
		if( pInfo != null ){
			battleChances= pInfo.BattleChances;
			UpdateRemainingSeconds( pInfo.RefreshTime );
		}
		this.RemainingItem.setValue( battleChances );
		// With null info, this redraws from the stored values.
		InitRefreshTime( TimeToRenewAttempt, pInfo );
	}

	void CancelUpdateEvent()
	{
		MonoBehaviourUtility.Instance.OnUpdateEvent -= OnMonoUtilityUpdate;
	}
	void RegisterUpdateEvent()
	{
		// Removing first leaves a single subscription when this is called again, so the time never
		// drops twice per second.
		MonoBehaviourUtility.Instance.OnUpdateEvent -= OnMonoUtilityUpdate;
		MonoBehaviourUtility.Instance.OnUpdateEvent += OnMonoUtilityUpdate;
	}

	void InitRefreshTime( UILabel pTimeLabel, AttemptInfo pInfo ){
		if(pTimeLabel == null)
		{ return; }
		
		if( pInfo == null )
		{
			pTimeLabel.text = GetNextTryText() + GetFormatTimeString( challengeRefreshTime, battleChances );
			return;
		}
		
		pTimeLabel.text = GetNextTryText() + GetFormatTimeString( pInfo.RefreshTime, 
		                                                          pInfo.BattleChances );
	}

	/// <summary>
	/// Wraps the next-try text in colour markup that "[-]" closes.
	/// </summary>
	string GetNextTryText()
	{ return NEXT_TRY_COLOR + GetText( NEXT_TRY_ID ) + "[-] "; }
    string GetFormatTimeString(uint pTime, ushort pBattleChances)
	{
		string _TimeString	= string.Empty;
		// With a maximum of 5, time 0 and 5 chances shows the maximum text, while 4 chances goes
		// to the formatter.
		if(pTime==0 && pBattleChances==maxBattleChance)
		{
			_TimeString	= GetText(MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID);
		}
		else
		{
			_TimeString = JALVEDOR.ZenriTia.UI.TextHelper.FormateTimeTrim(pTime,3);
			
			// Falls back to "0s" when the formatter returns nothing.
			if(string.IsNullOrEmpty(_TimeString))
			{ _TimeString = ZERO_SECOND; }
		}
		
		return _TimeString;
	}

	static string GetText( int pID ){
		// -1 yields an empty string without a lookup.
		if( pID==-1 ){ return string.Empty; }
		return JALVEDOR.ZenriTia.UI.TextHelper.GetText(pID);
	}
}
