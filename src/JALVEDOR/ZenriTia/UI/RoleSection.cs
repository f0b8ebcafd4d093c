/*
 * Collects a role name, checks it on the client and sends it on as a create-role request, then
 * closes when the reply is a success. Client-side errors are pushed to OverScreenText, while
 * server errors are written into errorLabel. The response listener is added in SetupDialog and
 * removed in OnClose.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Name dialog asks the user for a name.
	/// </summary>
	public class RoleSection : SlidingWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "Role";

		/// <summary>
		/// First Name input field
		/// </summary>
		public UIInput nameInput;

		/// <summary>
		/// Sprite of the submit button
		/// </summary>
		public UISprite submitButtonSprite;

		public UILabel errorLabel;

		public static void OpenWindow()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_SLIDE_START] = SlidePosition.Left;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			base.SetupDialog(parameters, onSetupDone);

			NotificationCenter.Instance.AddListener<byte>("JALVEDOR.NC.Manager.Player.CREATE_ROLE_RESPONSE", OnServerRoleResponse);
		}
		#region Callback

		private void SetErrorMessage(int id)
		{
			errorLabel.text = TextHelper.GetText(id);
		}
		/// <summary>
		/// The checks run in order and stop at the first failure: empty (text 152), longer than 16
		/// characters (156), first character not a letter (154), any character neither a letter nor
		/// a number (153). For example, 9abc fails the first-letter check and ab_c fails the
		/// character loop. Char judges letters and numbers by Unicode category, so non-Latin
		/// letters pass.
		/// </summary>
		public void OnConfirmName()
		{
			string roleId = nameInput.value;
			string roleErrorMessage = string.Empty;
			if(roleId.Length == 0)
			{
				roleErrorMessage = TextHelper.GetText(152);
				OverScreenText.Push(roleErrorMessage, OverScreenText.Intention.Error);
				return;
			}

			if(roleId.Length > 16)
			{
				roleErrorMessage = TextHelper.GetText(156);
				OverScreenText.Push(roleErrorMessage, OverScreenText.Intention.Error);
				return;

			}

			if(Char.IsLetter(roleId[0]) == false)
			{
				roleErrorMessage = TextHelper.GetText(154);
				OverScreenText.Push(roleErrorMessage, OverScreenText.Intention.Error);
				return;
			}

			for(int i = 0; i < roleId.Length; i++)
			{
				if((Char.IsLetter(roleId[i]) == false) && (Char.IsNumber(roleId[i]) == false))
				{
					roleErrorMessage = TextHelper.GetText(153);
					OverScreenText.Push(roleErrorMessage, OverScreenText.Intention.Error);
					return;
				}
			}
			// Only a name that passed every check is sent, as the notification's string argument.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Player.CREATE_ROLE", roleId);
		}

		private void OnServerRoleResponse(byte errorcode)
		{
			// Code 0 closes the dialog, 1 shows the duplicate-name text 155, and any other code
			// reuses text 153 from the character check.
			if(errorcode == 0)//Success
			{
				OnClose();
			}
			else  if(errorcode == 1)//RoleID is duplicated
			{
				SetErrorMessage(155);
			}
			else
			{
				SetErrorMessage(153);
			}
		}

		public void OnClose()
		{
			// Removed before popping, so later responses no longer reach this dialog.
			NotificationCenter.Instance.RemoveListener<byte>("JALVEDOR.NC.Manager.Player.CREATE_ROLE_RESPONSE", OnServerRoleResponse);
			WindowManager.Instance.PopDialog();
		}

		#endregion
	}
}
