/*
 * Plays its configured sound effect through the sound manager when the chosen UI event reaches
 * this object. Each handler acts only while the component is enabled and its event matches the
 * trigger.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Audio;

public class UIPlaySoundEffects : MonoBehaviour
{
	public string SoundEffectId;
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	public Trigger trigger;
	
	void OnHover (bool isOver)
	{
		if(enabled)
		{
			// A true hover matches OnMouseOver, and a false hover matches OnMouseOut.
			if ((isOver && trigger == Trigger.OnMouseOver) ||
			    (!isOver && trigger == Trigger.OnMouseOut))
			{
				SoundFXManager.Instance.PlaySoundFX( SoundEffectId, 0.0f );
			}
		}
	}
	
	void OnPress(bool isPressed)
	{
		if(enabled)
		{
			// A press matches OnPress, and a release matches OnRelease.
			if( (isPressed && trigger == Trigger.OnPress) ||
			    (!isPressed && trigger == Trigger.OnRelease))
			{
				SoundFXManager.Instance.PlaySoundFX( SoundEffectId, 0.0f );
			}
		}
	}
	
	void OnClick()
	{
		if( enabled && trigger == Trigger.OnClick )
		{			
			SoundFXManager.Instance.PlaySoundFX( SoundEffectId, 0.0f );
		}
	}
}
