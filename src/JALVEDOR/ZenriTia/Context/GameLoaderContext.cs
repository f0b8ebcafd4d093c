/*
 * Loading context that, when started, begins the loading music, an audio listener, the game
 * scene's loading and its manager setup. When the player base reports it is fully loaded, this
 * context replaces itself on the context stack with the prepared GameSceneContext. That replace
 * finishes this context and then starts the scene context.
 */
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Context
{
    public class GameLoaderContext : ZenriTiaContext
    {
        public GameLoaderContext()
        {
            // The scene context exists from construction so OnStart can load it before it is ever
            // pushed.
            gameContext = new GameSceneContext();
        }
        GameSceneContext gameContext;

        protected override void OnStart()
        {
            NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED", OnPlayerBaseFullyLoaded);
            AddAudioListener();
            MusicManager.Load(() =>
            {
                MusicManager.Instance.Play(Music.Loading, 0.0f, false);
            });

            // LoadScene must run first because it creates the ParentObject that InitializeManagers
            // passes to the building manager.
            gameContext.LoadScene(null);
            gameContext.InitializeManagers();

            base.OnStart();
        }

        private void OnPlayerBaseFullyLoaded()
        {
            OnLoaded();
            GameContextManager.Instance.ReplaceContext(gameContext);
        }

        protected override void OnFinish()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameLoader.FINISHED");
            base.OnFinish();
        }

        /// <summary>
        /// The listener object survives scene loads and sits under the permanent parent.
        /// </summary>
        void AddAudioListener()
        {
            GameObject audioListenerObject = new GameObject("_ZenriTiaAudioListener");
            audioListenerObject.AddComponent<AudioListener>();

            GameObject.DontDestroyOnLoad(audioListenerObject);
            audioListenerObject.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
        }

        protected override void RemoveNewLightMaps()
        {
        }
    }
}
