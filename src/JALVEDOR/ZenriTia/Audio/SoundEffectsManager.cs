/*
 * Data classes for battle sound-effect channels. Each setting pairs a channel with a prefab and a
 * maximum number of simultaneous effects, and a MonoBehaviour holds the array for editing in the
 * inspector.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Singleton;

namespace JALVEDOR.ZenriTia.Audio
{
    [Serializable]
    public class SoundEffectsChannelSetting
    {
        public BattleSoundEffectsChannel audioChannel;
        public GameObject soundEffectsPrefab;
        public int maxSoundEffectsCanPlay;
    }
    
    public class SoundEffectChannelDataSet : MonoBehaviour
    {
        /// <summary>
        /// Five is just the initial array length. Serialized inspector data can give a different
        /// number of channels.
        /// </summary>
        public SoundEffectsChannelSetting[] soundEffectsChannelSetting = new SoundEffectsChannelSetting[5];
        #region MonoBehaviour methods
        
        private void Start()
        {
            
        }
        
        private void Update()
        {
            
        }
        #endregion
    }
}
