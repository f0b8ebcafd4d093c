/*
 * Holds the id and name of the friend awaiting removal and shows the name. When its button calls
 * OnRemove_NGUI, it raises OnRemoveConfirm with both values.
 */
using System;
using UnityEngine;

public class RemoveFriendConfirm : MonoBehaviour
{
	public UILabel NameLabel;
		
	public long PlayerId { get; private set; }
	public string PlayerName { get; private set; }
	
	public void SetRemoveUser(long id, string name)
	{
		PlayerId = id;
		PlayerName = name;
		NameLabel.text = name;
	}
	
	public event Action<long, string> OnRemoveConfirm;
	
	public void OnRemove_NGUI()
	{
		if (OnRemoveConfirm != null)
		{
			OnRemoveConfirm(PlayerId, PlayerName);
		}
	}
}
