/*
 * Declares two native iOS functions resolved from the app's statically linked code through the
 * __Internal import name; both stay private to this class.
 */
using System.Runtime.InteropServices;
using UnityEngine;


//Native notification functions for iOS
public class PushNotificationIos
{
	///////////////////////////////////////////////////////////////////////////////////////////////
	///							IOS Native Interface
	///////////////////////////////////////////////////////////////////////////////////////////////
	#region IOSDllImport

	[DllImport("__Internal")]
	private static extern void JALVEDORRegisterForRemoteNotifications ();
	
	[DllImport ("__Internal")]
	private static extern void JALVEDORCheckIfClearSession ();
	#endregion
}
