/*
 * Plays the configured sound once when the component starts. PlayOneShot can also be called again
 * at any time through the SoundFXManager singleton.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.Magic
{
	public class MagicSoundFXPlayer : MonoBehaviour 
	{
		#region Fields
		
		[SoundFXAttribute(AudioCategory.ALL)]
		[SerializeField]
		protected string soundId;
		
		#endregion

        #region Unity Methods

        void Start()
        {
            PlayOneShot();
		}

        #endregion
		
		#region Public Methods
		
		public void PlayOneShot()
		{
			SoundFXManager.Instance.PlaySoundFX(soundId);
		}
		
		#endregion
	}
}
