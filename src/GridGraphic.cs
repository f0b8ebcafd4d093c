using UnityEngine;

using JALVEDOR.NC;

using JALVEDOR.ZenriTia.Battle;

/// <summary>
/// Controller handles grid 3D graphic.
/// </summary>
public class GridGraphic : MonoBehaviour 
{
	bool is_StartFadeOut = false;

	float currentAlpha = 1f;

	// Use this for initialization
	void Start () 
	{
		// The same handlers must be removed in OnDestroy, or the notification center keeps
		// references to a destroyed component.
		NotificationCenter.Instance.AddListener<Texture2D, bool>
			("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA",
			 ShowDefendAreaHandler );
		NotificationCenter.Instance.AddListener<BattleResultData>(
			"JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED",
			this.FinishBattleHandler );
		NotificationCenter.Instance.AddListener<BattleResultData>(
			"JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED",
			this.FinishBattleHandler );

		is_StartFadeOut = false;
	}

	void OnDestroy()
	{
		// Accessing .material gives this renderer its own material instance, so the texture is
		// cleared only here.
		this.GetComponent<Renderer>().material.SetTexture("_MapTex", null);
		NotificationCenter.Instance.RemoveListener<Texture2D, bool>
			("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA",
			 ShowDefendAreaHandler);
		NotificationCenter.Instance.RemoveListener<BattleResultData>(
			"JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED",
			this.FinishBattleHandler );
		NotificationCenter.Instance.RemoveListener<BattleResultData>(
			"JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED",
			this.FinishBattleHandler );
	}

	public void ShowDefendAreaHandler( Texture2D pTexture, bool pIsShow )
	{
		if( pIsShow )
		{
			GetComponent<Renderer>().material.SetTexture("_MapTex",pTexture);
			// Showing the texture resets alpha to fully opaque. It also clears a fade that is
			// in progress.
			currentAlpha = 1f;
			this.is_StartFadeOut = false;
			GetComponent<Renderer>().material.SetFloat( "_MapAlpha", currentAlpha );
		}
		else
		{
			// The fade is driven by Update and is reset to false when the texture is shown again.
			this.is_StartFadeOut = true;
		}
	}

	public void FinishBattleHandler( BattleResultData pResult )
	{
		GetComponent<Renderer>().material.SetTexture("_MapTex", null);
	}

	// Update is called once per frame
	void Update () 
	{
		if( this.is_StartFadeOut && this.currentAlpha > 0f )
		{
			// At 0.4 per second, a fade from 1 reaches 0 in about 2.5 seconds. The final value can
			// drop slightly below 0.
			this.currentAlpha -= 0.4f * Time.deltaTime;
			GetComponent<Renderer>().material.SetFloat( 
				"_MapAlpha", currentAlpha );
		}
	}
}
