/*
 * Sends the chat-poll notification on the first update, then again each time a five-second
 * countdown drops below zero.
 */
using UnityEngine;
using JALVEDOR.NC;

public class ChatPolling : MonoBehaviour
{
	float pollCool = -1.0f;

	void Update ()
	{
		if (pollCool < 0.0f)
		{
			pollCool = 5.0f;			
			JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_POLL");			
		}
		else
		{
			pollCool -= Time.deltaTime;
		}
	}
}
