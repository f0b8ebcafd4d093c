/*
 * Routes sound effect requests by id to the channel configured for them, as a singleton built
 * through Create. Init starts a coroutine that, one frame later, reads channel limits from game
 * data and loads each channel's clip prefab. For each channel it builds a SoundFXChannel and
 * records which channel owns each effect id, then raises SoundEffectsManagerLoaded. PlaySoundFX
 * uses that id map, so calls before loading finishes, for unknown ids, or while effects are off in
 * the settings do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Audio
{
	public class SoundFXManager : MonoBehaviour
	{
		/// <summary>
		/// Raised by LoadSoundEffectChannelSet after every channel is built; handlers added later
		/// are not called for that pass.
		/// </summary>
		public System.Action SoundEffectsManagerLoaded;
		
		private static GameObject soundEffectManagerObj;
		
		private static SoundFXManager instance;

		/// <summary>
		/// Null until Create has run.
		/// </summary>
		public static SoundFXManager Instance
		{
			get
			{
				return instance;
			}
		}

		public static void Create()
		{
			// Repeated calls do nothing. Only the first builds the object, keeps it across scene
			// loads, parents it under the permanent holder and runs Init.
			if(instance == null)
			{
				soundEffectManagerObj = new GameObject("_SoundEffectsManager");
				instance = soundEffectManagerObj.AddComponent<SoundFXManager>();
				DontDestroyOnLoad(soundEffectManagerObj);
				soundEffectManagerObj.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;

				instance.Init();
			}
		}
		
		private Dictionary<string, SoundFXChannel> 	soundFXChannelList; // map channel -> channelObj
		/// <summary>
		/// Filled only by the loading coroutine; if two channel prefabs list the same id, the
		/// channel loaded later wins.
		/// </summary>
		private Dictionary<string, string> 			channelSoundFXList; // map soundEffectID -> channel
		private Dictionary<string, int> 			channelSettingList; // map channel -> maxSpeakerAmount
		
		private void Init()
		{
			soundFXChannelList = new Dictionary<string, SoundFXChannel>();
			channelSoundFXList = new Dictionary<string, string>();
			
			// The coroutine's first yield defers the loading by one frame, so PlaySoundFX right
			// after Create finds no ids.
			JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(LoadSoundEffectChannelSet());
			
			// Touching Instance forces the lazy pool to build its initial speakers now rather than
			// on the first play.
			SoundFXSpeakerPool.Instance.DoNothing();
			
			// Starts from the current setting and follows later changes through
			// SoundFXStateChangedHandler.
			soundFXEnableFlag = UI.SettingServices.Instance.isSoundEffectsOn;
			UI.SettingServices.Instance.OnSoundEffectStateChanged += SoundFXStateChangedHandler;
			
		}

		private void SoundFXStateChangedHandler(bool pState)
		{
			if(pState)
			{
				soundFXEnableFlag = true; 
			}
			else
			{
				soundFXEnableFlag = false; 
			}
		}

		IEnumerator LoadSoundEffectChannelSet()
		{
			yield return null;
			
			// The reference is kept, not a copy, so Clear empties the dictionary that
			// GetAllChannels returned.
			channelSettingList = Data.GameData.Instance.soundFXChannelData.GetAllChannels();
			
			foreach(KeyValuePair<string, int> channel in channelSettingList )
			{
				string	channelId = ((string)channel.Key).ToString();
				int maxSpeakerAmount = (int)channel.Value;
				
				GameObject prefab = null;
				
				// Resources.Load is synchronous and the callback runs before GetAudioClipsPrefab
				// returns, so prefab is already set at the null check.
				GetAudioClipsPrefab(channelId, (result)=>
					{
						prefab = result;
					});
				

				// skip a channel whose prefab could not be loaded
				if(prefab == null)
					continue;

				
				// The channel reads clips from this scene instance, which stays parented under the
				// manager object.
				GameObject audioClipsPrefabObject = (GameObject)Instantiate(prefab); 
				
				audioClipsPrefabObject.transform.parent = soundEffectManagerObj.transform;
				
				SoundFXChannel soundFXChannel = new SoundFXChannel(channelId, maxSpeakerAmount, audioClipsPrefabObject);
				soundFXChannelList[channelId] = soundFXChannel;
				
				SoundFXAudioClipList soundFXAudioClipList = audioClipsPrefabObject.GetComponent<SoundFXAudioClipList>();
				
				foreach(SoundFXAudioClipItem soundEffectItem in soundFXAudioClipList.soundEffectList)
				{
					string soundEffectId = soundEffectItem.soundEffectId;
					channelSoundFXList[soundEffectId] = channelId;
				}
				
				
			}
			
			if(SoundEffectsManagerLoaded != null)
			{
				SoundEffectsManagerLoaded();
			}
			
			yield return soundFXChannelList;
		}
		
		public void GetAudioClipsPrefab(string pChannelId, System.Action<GameObject> pCallback)
		{
			// Example: channel "UI" loads "Prefabs/Audio/SoundFXUI" from Resources; the callback
			// gets null when no such prefab exists.
			string finalPrefabName = "Prefabs/Audio/SoundFX" + pChannelId;
				
			GameObject prefab = Resources.Load(finalPrefabName) as GameObject;
			
			if(pCallback != null)
			{
				pCallback(prefab);
			}
		}
		
		private void OnSoundFXAudioClipsLoaded()
		{
			if(SoundEffectsManagerLoaded != null)
			{
				SoundEffectsManagerLoaded();
			}
		}
		
		private bool soundFXEnableFlag;
		
		public void PlaySoundFX(string pSoundEffectId, float pDelayInSeconds = 0.0f )
		{
			
			// Both the id map and the settings flag must agree.
			if(channelSoundFXList.ContainsKey(pSoundEffectId) && soundFXEnableFlag)
			{
				string channelId = channelSoundFXList[pSoundEffectId];
				SoundFXChannel soundFXChannel = soundFXChannelList[channelId];
				
				// Effects played through the manager are always 2D and never looped.
				soundFXChannel.Play(pSoundEffectId, pDelayInSeconds, false, pIs3DSound: false);
			}
			
		}

		public void StopAllChannels()
		{
			foreach(KeyValuePair<string, SoundFXChannel> kVP in soundFXChannelList)
			{
				// Each channel's Stop raises stop events that return its speakers to the pool.
				kVP.Value.Stop();
			}
		}

		public Dictionary<string, string> GetChannelSoundFXList()
		{
			// Returns the live map, so changes made by a caller change routing.
			return channelSoundFXList;
		}

		
		/// <summary>
		/// Empties each channel's live plays, the shared clip bucket, the pool's idle queue and
		/// both maps. Channel objects stay in soundFXChannelList, but with the id map empty
		/// PlaySoundFX no longer reaches them.
		/// </summary>
		public void Clear()
		{
			foreach(KeyValuePair<string, SoundFXChannel>kvp in	soundFXChannelList )
			{
				SoundFXChannel channel = kvp.Value;
				channel.Clear();
			}
			
			SoundFXBucket.Instance.Clear();
			SoundFXSpeakerPool.Instance.Clear();
			
			channelSoundFXList.Clear();
			channelSettingList.Clear();
		}
		
		public void Preload()
		{
			
		}
	}
	
}
