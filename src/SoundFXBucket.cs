/*
 * Lazily created store of sound effect clips by id. Channels fill it as they are built, and
 * SoundFXChannel.Play reads from it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class holds all SoundEffects AudioClip that player going to use during the gameplay
/// </summary>
public class SoundFXBucket
{
	private static SoundFXBucket instance;
	
	private SoundFXBucket()
	{
		loadedSoundEffects = new Dictionary<string, AudioClip>();
	}
	
	public static SoundFXBucket Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new SoundFXBucket();
			}
			return instance;
		}		
	}
	
	private Dictionary<string, AudioClip> loadedSoundEffects;
	
	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public AudioClip Get( string pSoundEffectsId )
	{
		if(loadedSoundEffects.ContainsKey(pSoundEffectsId))
		{
		    AudioClip newAudioClip = (AudioClip )loadedSoundEffects[pSoundEffectsId];	   		
			return newAudioClip;
		}
		else
		{
			return null;
		}
	}
	
	public void Put( string pSoundEffectsId, AudioClip pSoundEffects )
	{
		// A second Put with the same id replaces the clip, even when it comes from another
		// channel.
		loadedSoundEffects[pSoundEffectsId] = pSoundEffects;
	}
	
	public void Clear()
	{
		loadedSoundEffects.Clear();
	}
}
