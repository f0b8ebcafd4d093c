using System;
using System.Collections.Generic;
using JALVEDOR.UI;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd
{
    /// <summary>
    /// A job begun at its window as the player begins it: the call its button makes opens the window, the test works its
    /// handlers on the items it shows, the close button pops it; no exception may be logged meanwhile.
    /// </summary>
    internal static class Screens
    {
        private static Thrown thrown = new Thrown();

        /// <summary>Opens the window through pOpen (what its button calls), runs until it is shown on top and gives its section; the first window starts the watch for exceptions.</summary>
        public static T Open<T>(StartedGame pGame, Action pOpen) where T : Component
        {
            if (WindowManager.Instance.GetLoadedDialogsCount() == 0)
            {
                thrown.Dispose();
                thrown = new Thrown();
            }
            pOpen();
            T shown = null;
            Assert.True(pGame.RunUntil(() => (shown = Top<T>()) != null, 5), typeof(T).Name + " was not shown");
            return shown;
        }

        /// <summary>The section T of the window shown on top, or null.</summary>
        public static T Top<T>() where T : Component
        {
            DialogInfo top = WindowManager.Instance.GetDialogAtDepth(0);
            return top != null && top.state == DialogInfo.DialogState.ShowAnimationFinished ? ((Component)top.dialogSceneController).GetComponentInChildren<T>(true) : null;
        }

        /// <summary>The scene name of the window shown on top, or null.</summary>
        public static string TopName()
        {
            DialogInfo top = WindowManager.Instance.GetDialogAtDepth(0);
            return top != null && top.state == DialogInfo.DialogState.ShowAnimationFinished ? top.name : null;
        }

        /// <summary>Whether the window of the scene pScene is on the window stack (under another one or on top).</summary>
        public static bool IsOpen(string pScene)
        {
            for (int depth = 0; depth < WindowManager.Instance.GetLoadedDialogsCount(); depth++)
            {
                if (WindowManager.Instance.GetDialogAtDepth(depth)?.name == pScene)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Closes every window still open and runs until they are gone (within pSeconds).</summary>
        public static void PopAll(StartedGame pGame, double pSeconds = 5)
        {
            WindowManager.Instance.PopAllDialogs();
            Assert.True(pGame.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, pSeconds));
        }

        /// <summary>Closes every window still open and checks no exception was logged since the window opened.</summary>
        public static void Close(StartedGame pGame)
        {
            PopAll(pGame);
            thrown.None();
        }
    }
}
