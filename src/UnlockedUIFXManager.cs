/*
 * Runs two separate queues. Callback events added through Play are released one per timer tick,
 * but only after the game-load notification and while no overlay is shown; the overlay
 * notifications stop and restart that timer. UnlockedUIFX entries added through Show appear one at
 * a time, and the next one appears only when UIFXFinished is called for the current one.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.NC;
using UnityEngine;
using JALVEDOR.Timers;

public class UnlockedUIFXManager : MonoBehaviour 
{
	public Action OnFXFinishedCallback;

	public class OnShowEvent
	{
		public VoidObjectDelegate OnShowDelegate;
		public object parameter;		
	}	
	private Queue<OnShowEvent> onShowEventQueue = new Queue<OnShowEvent>();
	public delegate void VoidObjectDelegate (object obj);
	
	private Queue<UnlockedUIFX> unlockedUIFXQueue = new Queue<UnlockedUIFX>();
	private UnlockedUIFX currentUIFX;
	private bool isGameLoaded = false;
	private bool isOverlayActive = false;
	
	private Timer fxStartDelayTimer;
	
	private void Start()
	{
		// Created stopped; StartTimer starts it only when events are queued and CanPlayFX is true.
		this.fxStartDelayTimer = new Timer(1.0f);
		this.fxStartDelayTimer.Elapsed += this.PlayFX;
		this.fxStartDelayTimer.Stop();
		
		NotificationCenter.Instance.AddListener("GAME_LOAD_SCREEN_UNLOADED", GameLoaded);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.OVERLAY_ENABLED", OverlayEnabled);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.OVERLAY_DISABLED", OverlayDisabled);
	}
	
	private void OnDestroy()
	{
		this.fxStartDelayTimer.Elapsed -= this.PlayFX;
		this.fxStartDelayTimer.Dispose();
		this.fxStartDelayTimer = null;
		
		NotificationCenter.Instance.RemoveListener("GAME_LOAD_SCREEN_UNLOADED", GameLoaded);
		
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.OVERLAY_ENABLED", OverlayEnabled);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.OVERLAY_DISABLED", OverlayDisabled);
	}
	
	private void GameLoaded()
	{
		this.isGameLoaded = true;
		this.StartTimer();
	}
	
	private void OverlayEnabled()
	{
		this.isOverlayActive = true;
		this.Stop();
	}
	
	private void OverlayDisabled()
	{
		this.isOverlayActive = false;
		this.StartTimer();
	}
	
	public bool CanPlayFX()
	{
		return this.isGameLoaded && !this.isOverlayActive;
	}
	
	/// <summary>
	/// Adds an event to the queue to be played when the game is loaded and no overlay is visible
	/// </summary>
	/// <param name='pOnShowDelegate'>
	/// Delegate
	/// </param>
	public void Play( VoidObjectDelegate pOnShowDelegate, object pParameter)
	{
		OnShowEvent onShowEvent = new OnShowEvent();
		onShowEvent.OnShowDelegate = pOnShowDelegate;
		onShowEvent.parameter = pParameter;
		
		this.onShowEventQueue.Enqueue(onShowEvent);
		
		// Only the first queued event starts the timer; with more queued, the PlayFX chain is
		// already running or the load or overlay notifications restart it.
		if (CanPlayFX() && onShowEventQueue.Count == 1)
		{
			StartTimer();
		}
	}
	
	private void StartTimer()
	{
		if (this.onShowEventQueue.Count == 0 || !this.CanPlayFX())
		{
			return;
		}
		
		if (this.fxStartDelayTimer != null)
		{
			this.fxStartDelayTimer.Start();
		}
	}
	
	public void Stop()
	{
		if (this.fxStartDelayTimer != null)
		{
			this.fxStartDelayTimer.Stop();
		}
	}
	
	private void PlayFX(JALVEDOR.Timers.Timer pTimer)
	{
		// Runs on each elapsed tick: invokes one event, stops the timer, then restarts it only if
		// events remain and playing is still allowed.
		OnShowEvent onShowEvent = onShowEventQueue.Dequeue();
		
		if (onShowEvent.OnShowDelegate != null)
		{
			onShowEvent.OnShowDelegate(onShowEvent.parameter);
		}
		
		pTimer.Stop();
		
		StartTimer();
	}
	
	public void Show(UnlockedUIFX pUIFX)
	{
		unlockedUIFXQueue.Enqueue(pUIFX);
		
		// A null current effect means nothing is showing, so the new entry shows at once;
		// otherwise it waits for UIFXFinished.
		if (currentUIFX == null )
		{
			ShowNext();
		}
	}
	
	public void UIFXFinished()
	{
		// The current effect is hidden and cleared before the callback runs, and the next queued
		// one is shown after it.
		currentUIFX.Hide();
		currentUIFX = null;
		
		if (OnFXFinishedCallback != null)
		{
			OnFXFinishedCallback.Invoke(); // call back in case the caller wants to confirm completion.
		}
		
		ShowNext();
	}
	
	void ShowNext()
	{
		if ( unlockedUIFXQueue.Count > 0 )
		{
			currentUIFX = unlockedUIFXQueue.Dequeue();
			currentUIFX.Show();
		}
	}
	
	
}

[System.Serializable]
public class UnlockedUIFX
{
	public GameObject UIFXRoot;
	public UISprite     IconSprite;
	public TweenScale   ScaleTween;
	public string       SFX_ID;
	
	private string iconName;
	
	public void SetIconName(string pIconName)
	{
		iconName = pIconName;
	}
	
	public void Show()
	{
		// reset everything
		IconSprite.transform.localPosition = new Vector3(0, 0, 0);
		// SetIconName must be called before Show; MakePixelPerfect then sizes the sprite to that
		// icon.
		IconSprite.spriteName = iconName;
		IconSprite.MakePixelPerfect();
		// The tween is rewound before the root is activated and then played forward, so each
		// showing starts from the tween's beginning.
		ScaleTween.ResetToBeginning();
		
		NGUITools.SetActive(UIFXRoot, true);
		
		ScaleTween.PlayForward();
		
		if (string.IsNullOrEmpty(SFX_ID) == false)
		{
			SoundFXManager.Instance.PlaySoundFX(this.SFX_ID, 0f);
		}
	}
	
	public void Hide()
	{
		NGUITools.SetActive(UIFXRoot, false);
	}
}
