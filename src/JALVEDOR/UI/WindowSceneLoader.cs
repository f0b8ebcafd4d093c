using UnityEngine;
using System;
using System.Collections.Generic;


namespace JALVEDOR.UI
{
    public class WindowSceneLoader : IWindowLoader
    {

        private WindowSceneLoader(string pSceneName)
        {
            SceneName = pSceneName;
        }

        public string SceneName { get; private set; }

        private WindowSceneController SceneController { get; set; }
        private Action<IWindowLoader> WindowLoadedCallback { get; set; }



        /// <summary>
        /// Loaders are paired with loaded scenes purely by FIFO order; a scene controller that
        /// awakes out of order gets another scene's loader.
        /// </summary>
        private static Queue<WindowSceneLoader> loaderQueue = new Queue<WindowSceneLoader>();

        public static WindowSceneLoader Loader(string pSceneName)
        {
            return new WindowSceneLoader(pSceneName);
        }

        public static WindowSceneLoader NotifyWindowSceneLoaded(WindowSceneController pWindowSceneController)
        {
            var result = loaderQueue.Dequeue();
            result.OnWindowSceneControllerLoaded(pWindowSceneController);

            return result;
        }

        private void OnWindowSceneControllerLoaded(WindowSceneController pWindowSceneController)
        {
            SceneController = pWindowSceneController;
            // The callback runs before the rename, so the root name uses the camera depth as it
            // stands after the callback has run.
            WindowLoadedCallback(this);

            SceneController.RootObject.name = "Window_depth_" + pWindowSceneController.camera.depth + "_" + SceneName;
        }

        public void LoadWindow(Action<IWindowLoader> pOnWindowLoadedCallback)
        {
            // The additive load finishes on a later frame, so the callback assigned next is in
            // place before the controller's Awake dequeues this loader. It is queued only here, so a
            // dialog dropped before loading leaves no loader behind.
            loaderQueue.Enqueue(this);
            Application.LoadLevelAdditiveAsync(SceneName);
            WindowLoadedCallback = pOnWindowLoadedCallback;
        }

        public void UnloadWindow()
        {
            UnityEngine.Object.Destroy(SceneController.RootObject);
        }

        public IWindowController GetWindowController()
        {
            return SceneController;
        }
    }
}
