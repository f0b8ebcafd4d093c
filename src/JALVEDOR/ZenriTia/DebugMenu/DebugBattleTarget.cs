/*
 * Shows a small draggable debug window with the name, user ID and battle power from the last
 * role-info message about a user other than the local one. Awake registers OnRoleInfo for that
 * message type in the game state, and OnApplicationQuit unregisters it. The handler only fills the
 * three display strings, which Draw reads every frame and the Clear button resets to "???".
 */
using JALVEDOR.ZenriTia.Network;
using UnityEngine;
using JALVEDOR.Network;
using System.Text;
using JALVEDOR.ZenriTia.Authentication;
namespace JALVEDOR.ZenriTia.DebugMenu
{
    public class DebugBattleTarget : MonoBehaviour
    {
        private string targetName = "???";
        private string targetID = "???";
        private string targetRep = "???";

        /// <summary>
        /// Public, so it can be set in the inspector; OnGUI stores the rect returned by GUI.Window
        /// here, which keeps the dragged position between frames.
        /// </summary>
        public Rect windowRect = new Rect(450, 20, 250, 125);

        private void Awake()
        {
            ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
            connection.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo, ZenriTiaServerConnection.StateGame);
        }

        private void OnRoleInfo(IMessage pMessage)
        {
            MSG_DBSERVER_ROLEINFO response = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
            long myid = AuthManager.Instance.UserID;
            // Messages carrying the local user's own ID are skipped, so the last other user stays
            // on display.
            if (response.UserId != myid)
            {
                // Name arrives as a byte buffer; only the length GetCStringSize reports is decoded
                // as UTF-8, which leaves the trailing buffer bytes out.
                targetName = Encoding.UTF8.GetString(response.Name, 0, Text.GetCStringSize(response.Name));
                targetID = response.UserId.ToString();
                // "N0" formats with group separators and no decimals, e.g. 1234567 shows as
                // 1,234,567 under an English culture.
                targetRep = response.BattlePower.ToString("N0");
            }
        }
        private void OnGUI()
        {   
            windowRect = GUI.Window(1, windowRect, DrawWindowCallback, "DebugBattleTarget");
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
            // A drag rect far larger than the window makes the whole window a drag handle.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        protected virtual void Draw()
        {
                GUILayout.BeginVertical();
                GUILayout.BeginHorizontal();
                GUILayout.Label("Target Name : " + targetName);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label("Target ID   : " + targetID);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label("Target Rep  : " + targetRep);
                GUILayout.EndHorizontal();
                if(GUILayout.Button("Clear"))
                {
                    targetName = "???";
                    targetID = "???";
                    targetRep = "???";
                }
                GUILayout.EndVertical();
        }

        private void OnApplicationQuit()
        {
            ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
            connection.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo);
        }
    }
}
