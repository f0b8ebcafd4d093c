/*
 * Holds one dialog's setup and lifecycle: type, current state, loader, parameters, camera depth,
 * controller and completion callback. Callback passes the dialog itself to the callback when one
 * is set. Dispose drops the loader and callback, then asks the controller to destroy the dialog,
 * so a controller must be assigned first.
 */
using JALVEDOR.UI;
using System;
using System.Collections.Generic;

namespace JALVEDOR.UI
{
    public class DialogInfo
    {
        public enum DialogState
        {
            Waiting,
            Loading,
            Loaded,
            ShowAnimationBegun,
            ShowAnimationFinished,
            HideAnimationBegun,
            HideAnimationFinished
        };

        public enum DialogType
        {
            Regular,
            Fixed
        };

        public DialogType type;
        public DialogState state;
        public IWindowLoader windowLoader;
        public Dictionary<string, object> parameters;
        public int cameraDepth;
        public IWindowController dialogSceneController;
        public System.Action<DialogInfo> callbackFunc;
        public string name;

        public void Callback()
        {
            if (callbackFunc != null)
                callbackFunc(this);
        }

        public void Dispose()
        {
            callbackFunc = null;
            windowLoader = null;

            dialogSceneController.DestroyDialog();
            dialogSceneController = null;
        }
    }
}
