/*
 * Runs one named sound effect channel. At construction it copies the channel prefab's clips into
 * the shared bucket. Each play gets a unique key and borrows a pooled speaker, with at most iLimit
 * plays running at once. The speaker and its callbacks are stored under that key. When the player
 * reports finished or stopped, soundEffectPlayFinished drops the key, detaches the callbacks and
 * returns the speaker to the pool. Stop forces that path for every live speaker.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Audio
{
	public class SoundFXChannel
	{
		private string	channel;		
		/// <summary>
		/// Maximum number of plays running at once; with 0 or less no play is ever accepted.
		/// </summary>
		private int		iLimit;
		/// <summary>
		/// Maps each live play key to its speaker; its Count is what the limit is checked against.
		/// </summary>
		private Dictionary<string, GameObject> speakerList;
		
		public struct SoundFXPlayDelegation
		{
			public System.Action<string> soundEffectPlayStarted;
			public System.Action<string> soundEffectPlayPaused;
			public System.Action<string> soundEffectPlayStopped;
			public System.Action<string> soundEffectPlayFinished;
		}

		/// <summary>
		/// Holds the callbacks attached for each live play, under the same key, so they can be
		/// detached when the play ends.
		/// </summary>
		public Dictionary<string, SoundFXPlayDelegation> soundFXPlayDelegationList;

		public SoundFXChannel( string pChannel, int piLimit, GameObject pSoundFXPrefab )
		{
			channel = pChannel;
			iLimit = piLimit;

			// The prefab must carry a SoundFXAudioClipList. Its clips go into the global bucket,
			// which Play reads by id without regard to channel.
			SoundFXAudioClipList audioClipList = pSoundFXPrefab.GetComponent<SoundFXAudioClipList>();
			RegisterSoundFXToCache(audioClipList);

			speakerList = new Dictionary<string, GameObject>();


			soundFXPlayDelegationList = new Dictionary<string, SoundFXPlayDelegation>();
			
		}

		private void RegisterSoundFXToCache( SoundFXAudioClipList pSoundFXAudioClipList )
		{
			foreach(SoundFXAudioClipItem data in pSoundFXAudioClipList.soundEffectList)
			{
				string soundEffectId = data.soundEffectId;
				AudioClip theValue = data.audioClip;
				SoundFXBucket.Instance.Put(soundEffectId, theValue);
			}
		}

		public void Clear()
		{
			speakerList.Clear();
			soundFXPlayDelegationList.Clear();
		}
		
		public void Pause()
		{
			
		}
		
		public void Stop()
		{
			// Copied first because each Stop raises AudioPlayStopped, which removes entries from
			// speakerList; changing the dictionary while enumerating it would throw.
			List<GameObject> value = new List<GameObject>( speakerList.Values );
			for(int i = 0; i < value.Count; i++)
			{
				SoundEffectPlayer soundEffectPlayer = value[i].GetComponent<SoundEffectPlayer>();
				soundEffectPlayer.Stop();
			}
		}
		
		/// <summary>
		/// Appended to the id to form each play key. It is advanced on every Play call, refused or
		/// not.
		/// </summary>
		private int iPlayTimeStamp = 0;
		
		public void Play( string pSoundEffectId, float pDelayInSeconds = 0.0f, bool pRepeat = false, bool pIs3DSound = false)
		{
			//putting timestamp here to differentiate between sound effect with the same sound effect id but play at the different timing
			string key = pSoundEffectId + iPlayTimeStamp;
			// Example: playing "click" twice gives the keys "click0" and "click1", so both can be
			// tracked at the same time.
			iPlayTimeStamp++;
			if(SoundFXChannelAllowance())
			{
				GameObject speakerObj = SoundFXSpeakerPool.Instance.GetSpeaker();
				
				// While in use the speaker is renamed; soundEffectPlayFinished renames it to
				// "Speaker", not back to the pool's "Speaker-n".
				speakerObj.name = "Speaker_Default_Name";
								
				AudioClip audioClip = SoundFXBucket.Instance.Get(pSoundEffectId);
				SoundEffectPlayer soundEffectPlayer = speakerObj.GetComponent<SoundEffectPlayer>();
				// The key, not the plain id, is passed so that the player's finished and stopped
				// events carry the key back to this channel.
				soundEffectPlayer.Play( key, audioClip, pDelayInSeconds, false, pIs3DSound: pIs3DSound);
								
				speakerList[key]	= speakerObj;

				SoundFXPlayDelegation delegation;
				delegation = new SoundFXPlayDelegation();

				delegation.soundEffectPlayFinished = soundEffectPlayFinished;
				// Stopped is routed to the same handler, so a manual stop also frees the speaker
				// and its slot.
				delegation.soundEffectPlayStopped = soundEffectPlayFinished;//for manual stop
				soundFXPlayDelegationList[key] = delegation;
	
				soundEffectPlayer.AudioPlayFinished += delegation.soundEffectPlayFinished;
				soundEffectPlayer.AudioPlayStopped += delegation.soundEffectPlayStopped;
			}
			else
			{
				SoundFXPerformanceHelper.Instance.LogMissingPlay(channel);
			}
		}
		
		public bool SoundFXChannelAllowance()
		{
			if(speakerList.Count < iLimit)
				return true;
			else 
				return false;
		}
		
		/// <summary>
		/// The ContainsKey guard makes any later call for a key already handled do nothing.
		/// </summary>
		public void soundEffectPlayFinished(string pSoundEffectId)
		{
			if(speakerList.ContainsKey(pSoundEffectId))
			{
				GameObject speakerObj = speakerList[pSoundEffectId];
				speakerObj.name = "Speaker";
					
				// Removed from speakerList before the speaker goes back, which frees a slot for
				// SoundFXChannelAllowance.
				speakerList.Remove(pSoundEffectId);

				SoundFXSpeakerPool.Instance.ReturnSpeaker( speakerObj );
					
				SoundFXPlayDelegation delegation = soundFXPlayDelegationList[pSoundEffectId];
				SoundEffectPlayer soundEffectPlayer = speakerObj.GetComponent<SoundEffectPlayer>();
				soundEffectPlayer.AudioPlayFinished -= delegation.soundEffectPlayFinished;
				soundEffectPlayer.AudioPlayStopped -= delegation.soundEffectPlayStopped;
				soundFXPlayDelegationList.Remove(pSoundEffectId);
			}
		}
		
	}
}
