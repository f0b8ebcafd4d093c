/*
 * Property attribute carrying an optional channel name, null when omitted.
 */
using UnityEngine;

public class SoundFXAttribute : PropertyAttribute
{
	public readonly string Channel;
	
	public SoundFXAttribute( string pChannel = null )
	{
		Channel = pChannel;
	}
}
