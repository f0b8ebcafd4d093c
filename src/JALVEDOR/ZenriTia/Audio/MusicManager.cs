/*
 * Plays background music on one persistent AudioSource. MusicDataSet, a component on a Resources
 * prefab, maps Music ids to clips. MusicManager exists only after Load has been called, and it
 * follows the music on/off setting from SettingServices. Play switches the track at once, Stop
 * ends it, and Enqueue waits for a fade-out before playing the next. Fades run through one
 * TweenVolume, whose pending finish callbacks StopTween cancels whenever a new request arrives.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.UI;

using JALVEDOR.Singleton;

namespace JALVEDOR.ZenriTia.Audio
{
    public class MusicDataSet : MonoBehaviour
    {
        [System.Serializable]
        public class MusicData
        {
            public Music musicId;
            public AudioClip musicClip;
        }
        public MusicData[] musicArray;
        
        /// <summary>
        /// Linear search that returns the first matching clip. An unknown id returns null, and Play
        /// then assigns a null clip.
        /// </summary>
        public AudioClip GetClip(Music pMusicId)
        {
            foreach (MusicData data in musicArray)
            {
                if (data.musicId == pMusicId)
                {
                    return data.musicClip;
                }
            }
            return null;
        }
    }
    
    public class MusicManager
    {
        #region Factory
        private static MusicManager instance;
        /// <summary>
        /// Only the first call creates the manager and runs its handler. Later calls are ignored,
        /// and their handlers are never invoked.
        /// </summary>
        public static void Load(Action pManagerLoadedEventHandler)
        {
            if (instance == null)
            {
                MusicManagerLoaded = pManagerLoadedEventHandler;
                instance = new MusicManager();
                OnMusicManagerLoaded();
            }
        }
        public static MusicManager Instance
        {
            get { return instance; }
        }
        #endregion
        
        #region EventHandlers
        private static Action MusicManagerLoaded = null;
        /// <summary>
        /// The handler runs at most once and is cleared afterwards.
        /// </summary>
        private static void OnMusicManagerLoaded()
        {
            if (MusicManagerLoaded != null)
            {
                MusicManagerLoaded();
                MusicManagerLoaded = null;
            }
        }
        
        /// <summary>
        /// Pause keeps the playback position, so switching music back on resumes the track rather
        /// than restarting it.
        /// </summary>
        private void MusicStateChangedHandler(bool state)
        {
            if (state)
            {
                musicAudioSource.Play();
            }
            else
            {
                musicAudioSource.Pause();
            }
        }
        
        #endregion
        
        private MusicDataSet musicDataSet;
        private AudioSource musicAudioSource = null;
        private TweenVolume tweenVolume;
        
        private MusicManager()
        {
            // The source lives on its own object that survives scene loads, parented under the
            // permanent singleton parent.
            GameObject gameObject = new GameObject("_MusicAudioSource");
            GameObject.DontDestroyOnLoad(gameObject);
            musicAudioSource        = gameObject.AddComponent<AudioSource>();
            musicAudioSource.transform.parent = SingletonHolder.PermanentGameObjectParent;
            // A pan level of 0 makes the legacy AudioSource play as a 2D sound, unaffected by
            // listener position.
            musicAudioSource.panLevel = 0f;
            musicAudioSource.loop   = true;
            
            GameObject musicDataSetPrefab      = Resources.Load("Prefabs/Audio/MusicSet") as GameObject;
            // The data set is read straight from the loaded prefab without instantiating it.
            musicDataSet            = musicDataSetPrefab.GetComponent<MusicDataSet>();
            
            SettingServices.Instance.OnMusicStateChanged += new SettingServices.SoundStateCallback(MusicStateChangedHandler);
        }
        
        public void Play(Music pMusicId, float pFadeInDuration = 0f, bool pLoop = true)
        {
            // A playing track is stopped and its fade cancelled first, so an old fade cannot alter
            // the new track's volume.
            if (musicAudioSource.isPlaying)
            {
                StopTween();
                musicAudioSource.Stop();
            }
            musicAudioSource.clip     = musicDataSet.GetClip(pMusicId);
            musicAudioSource.volume   = 1;
            musicAudioSource.enabled  = true;
            musicAudioSource.loop     = pLoop;
            // With music switched off, the clip is still assigned. That lets
            // MusicStateChangedHandler start it later when music is turned on.
            if (SettingServices.Instance.isMusicOn)
            {
                musicAudioSource.Play();
            }
            
            // A fade-in drops the volume to 0 and tweens it to 1. For example, 2 seconds reaches
            // full volume after 2 seconds.
            if (pFadeInDuration > 0)
            {
                musicAudioSource.volume = 0;
                tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeInDuration, 1);
            }
        }
        
        public void Stop(float pFadeOutDuration = 0f)
        {
            if (musicAudioSource.isPlaying)
            {
                StopTween();
                if (pFadeOutDuration > 0f)
                {
                    tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeOutDuration, 0);
                    // The source stops only when the fade-out finishes. The handler clears its own
                    // list so it cannot fire again on a reused tween.
                    tweenVolume.onFinished.Add(new EventDelegate(() =>
                                                                 {
                        tweenVolume.onFinished.Clear();
                        musicAudioSource.Stop();
                    }));
                }
                else
                {
                    musicAudioSource.Stop();
                }
                
            }
        }
        
        /// <summary>
        /// If music is playing and a fade-out is given, the new track starts only after the old one
        /// has faded to 0. For example, Enqueue(id, 2, 1) fades out over 2 seconds, then fades in
        /// over 1. With no fade-out, Play replaces the track at once.
        /// </summary>
        public void Enqueue(Music pMusicId, float pFadeOutDuration = 0f, float pFadeInDuration = 0f, bool pLoop = true)
        {
            if (musicAudioSource.isPlaying)
            {
                if (pFadeOutDuration > 0f)
                {
                    StopTween();
                    tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeOutDuration, 0);
                    tweenVolume.onFinished.Add(new EventDelegate( ()=> 
                                                                 {
                        tweenVolume.onFinished.Clear();
                        Play(pMusicId, pFadeInDuration,pLoop);
                    }));
                }
                else
                {
                    Play(pMusicId, pFadeInDuration, pLoop);
                }
                
            }
            else
            {
                // Cancels any leftover fade, such as a pending Stop, so its finish callback cannot
                // stop the track started here.
                StopTween();
                Play(pMusicId, pFadeInDuration, pLoop);
            }
        }
        
        /// <summary>
        /// Disables the tween and drops its finish callbacks, so no stop or queued track fires
        /// after a new request.
        /// </summary>
        private void StopTween()
        {
            if (tweenVolume != null)
            {
                tweenVolume.enabled = false;
                tweenVolume.onFinished.Clear();
            }
        }
    }
}
