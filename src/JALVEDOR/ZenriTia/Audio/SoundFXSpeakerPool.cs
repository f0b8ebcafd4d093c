/*
 * Lazily created singleton holding inactive speaker objects, copies of the SoundFXSpeaker prefab,
 * for channels to borrow and return. The first access builds the default number of speakers under
 * a persistent root. GetSpeaker dequeues and activates one, creating a new one when none is idle,
 * and ReturnSpeaker clears, deactivates and requeues it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Audio
{
	/// <summary>
	/// Contains reusable speaker to play sound effects
	/// </summary>
	public class SoundFXSpeakerPool
	{
		
		const int DefaultSpeakerPoolCapacity = 20;
		static SoundFXSpeakerPool instance;
		
		GameObject seedPrefab;
		GameObject speakerPoolRootGameObject;
		
		/// <summary>
		/// Total speakers created so far; it starts at the default and rises by one whenever
		/// GetSpeaker has to create one.
		/// </summary>
		public int speakerPoolCapacity;
		
		private Queue<GameObject> idleObjectList;
		/// <summary>
		/// Numeric suffix for the next speaker's name; Clear resets it to 0.
		/// </summary>
		private int iCounter;
		
		private SoundFXSpeakerPool()
		{
			speakerPoolCapacity = DefaultSpeakerPoolCapacity;	
			idleObjectList = new Queue<GameObject>();
		}
		
		public static SoundFXSpeakerPool Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new SoundFXSpeakerPool();
					instance.Init();
				}
				
				return instance;
			}
		}
	
		private void Init()
		{
			speakerPoolRootGameObject = new GameObject("_SoundFXSpeakerPool");
		    UnityEngine.Object.DontDestroyOnLoad(speakerPoolRootGameObject);
			speakerPoolRootGameObject.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
			// The seed prefab is loaded once and reused for every speaker created later.
			seedPrefab = Resources.Load("Prefabs/Audio/SoundFXSpeaker") as GameObject;
			
			for(int i = 0; i < speakerPoolCapacity; i++)
			{
				GameObject speaker = (GameObject)UnityEngine.Object.Instantiate(seedPrefab);
				speaker.name = "Speaker-" + iCounter;
				iCounter++;
				speaker.transform.parent = speakerPoolRootGameObject.transform;
				
				speaker.SetActive(false);
				idleObjectList.Enqueue(speaker);
			}
		}
		
		public GameObject GetSpeaker()
		{
			// take the speaker, give one more capacity to pool
			if(idleObjectList.Count == 0)
			{
				GameObject speaker = (GameObject)UnityEngine.Object.Instantiate(seedPrefab);
				speaker.name = "Speaker-" + iCounter;
				iCounter++;
				speaker.transform.parent = speakerPoolRootGameObject.transform;			
				speaker.SetActive(false);
				
				idleObjectList.Enqueue(speaker);
				
				speakerPoolCapacity++;
			}
			
			GameObject currentSpeaker = idleObjectList.Dequeue();
			currentSpeaker.SetActive(true);
			
			return currentSpeaker;
		}
		
		/// <summary>
		/// Returns the speaker.
		/// </summary>
		/// <param name='pSoundFXSpeakerObject'>
		/// P sound FX speaker object, it is cleared and set inactive before going back to the pool.
		/// </param>
		public void ReturnSpeaker( GameObject pSoundFXSpeakerObject )
		{
			// Both branches clear, deactivate and requeue the speaker, so a returned speaker is
			// never destroyed and the pool keeps every speaker it has created.
			if(speakerPoolCapacity > DefaultSpeakerPoolCapacity)
			{
				ClearSpeaker(pSoundFXSpeakerObject);
				
				pSoundFXSpeakerObject.SetActive(false);
				idleObjectList.Enqueue(pSoundFXSpeakerObject);
			}
			else
			{
				// don't destroy anything, this is just DefaultSpeakerPoolCapacity amount off speaker in the pool
				ClearSpeaker(pSoundFXSpeakerObject);
				
				pSoundFXSpeakerObject.SetActive(false);
				idleObjectList.Enqueue(pSoundFXSpeakerObject);
			}
		}
		
		private void ClearSpeaker( GameObject pSpeakerObject )
		{
			SoundEffectPlayer speaker = pSpeakerObject.GetComponent<SoundEffectPlayer>();
			speaker.ClearPlayer();
		}
		
		/// <summary>
		/// Resets the name counter and drops idle speakers from the queue without destroying them;
		/// later requests create new ones named from "Speaker-0" again.
		/// </summary>
		public void Clear()
		{
			iCounter = 0;
			idleObjectList.Clear();
		}
		
		/// <summary>
		/// Lets callers trigger the lazy Instance getter and its setup.
		/// </summary>
		public void DoNothing(){}
	}
}
