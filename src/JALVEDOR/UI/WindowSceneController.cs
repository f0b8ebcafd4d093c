/*
 * Serves as a Unity camera component that acts as a dialog window's controller. On Awake, when a
 * WindowManager exists, it finds its root object and hands itself to the earliest queued
 * WindowSceneLoader, taking that loader's scene name. Setup and show/hide hooks call their
 * callbacks at once for subclasses to override. Input toggles the UICamera, and activation and
 * destruction act on the root object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JALVEDOR.UI
{
    [RequireComponent(typeof(Camera))]
    public class WindowSceneController : MonoBehaviour, IWindowController
    {

        public GameObject RootObject { get; private set; }
        public string SceneName { get; set; }        

        public virtual void Awake()
        {
            // RootObject is set only here, so the depth, activation and destroy methods depend on
            // this branch having run.
            if (WindowManager.Instance != null)
            {
                RootObject = UIUtil.FindRootObject(gameObject);

                WindowSceneLoader loader = WindowSceneLoader.NotifyWindowSceneLoaded(this);
                SceneName = loader.SceneName;
            }
        }

        public virtual void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            onSetupDone();
        }

        public virtual void BeginShowAnimation(Action onAnimationFinished)
        {
            onAnimationFinished();
        }

        public virtual void BeginHideAnimation(Action onAnimationFinished)
        {
            onAnimationFinished();
        }

        public virtual void EnableInput(bool pEnable)
        {
            GetComponent<UICamera>().enabled = pEnable;
        }

        public virtual void SetCameraDepth(int pDepth)
        {
            camera.depth = (float)pDepth;
            // Moves each depth step 100 units further along z. For example, depth 3 puts the root
            // at z = 300.
            RootObject.transform.position = new Vector3(0, 0, 100) * pDepth;
        }

        public virtual void ActivateWindow(bool pActivate)
        {
            RootObject.SetActive(pActivate);
        }

        public virtual void DestroyDialog()
        {
            NGUITools.Destroy(RootObject);
        }
    }
}
