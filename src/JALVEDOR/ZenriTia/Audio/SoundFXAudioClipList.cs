using UnityEngine;

namespace JALVEDOR.ZenriTia.Audio
{
	/// <summary>
	/// Defines a sound effect item.
	/// </summary>
	[System.Serializable]
	public class SoundFXAudioClipItem
	{
		public string		soundEffectId;
		public AudioClip	audioClip;
	}

	/// <summary>
	/// Defines a sound clip prefab when with all sound effects inside.
	/// </summary>
	[ExecuteInEditMode]
	public class SoundFXAudioClipList : MonoBehaviour
	{
		public SoundFXAudioClipItem[] soundEffectList;
		
		/// <summary>
		/// Linear search; the first matching entry wins for duplicate ids, and null is returned
		/// when none matches.
		/// </summary>
		public AudioClip GetSoundEffect( string pSoundEffectId )
		{
			foreach(SoundFXAudioClipItem item in soundEffectList)
			{
				if(item.soundEffectId.Equals(pSoundEffectId))
				{
					return item.audioClip;
				}
			}
			
			return null;
		}
	}
}
