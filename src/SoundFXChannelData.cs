/*
 * Holds channel settings in two forms. channelSettingInfo maps an index key to a ChannelId and
 * SpeakerAmount pair, and is what Serialize writes and Deserialize reads through MiniJSON.
 * channelList maps a channel id to its speaker amount, and GetAllChannels exposes it.
 * PutChannelSettingInfo writes both.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Stores channel Id along with channel's maximum speaker amount in a local variable 
/// that exports via serializer to a json format
/// </summary>
public class SoundFXChannelData
{
	public SoundFXChannelData()
	{
		channelSettingInfo = new Dictionary<string, Dictionary<string, object>>();
		channelList = new Dictionary<string, int>();
	}
	
	static readonly string CHANNEL_NAME_STRING = "ChannelId";
	static readonly string SPEAKER_AMOUNT_NAME_STRING = "SpeakerAmount";
	
	private Dictionary<string, Dictionary<string, object>> channelSettingInfo;
	private Dictionary<string, int> channelList;
		
	public void PutChannelSettingInfo( string pChannelIndex, string pChannelId, int pSpeakerAmount)
	{
		Dictionary<string, object> dataObj = new Dictionary<string, object>();
		dataObj.Add(CHANNEL_NAME_STRING, pChannelId);
		dataObj.Add(SPEAKER_AMOUNT_NAME_STRING, pSpeakerAmount);
		
		channelSettingInfo[pChannelIndex]	= dataObj;
		// A later entry for the same channel id overwrites the earlier amount.
		channelList[pChannelId]				= pSpeakerAmount;
	}
	
	public Dictionary<string, object> GetChannelSettingInfoById( string pChannelId )
	{
		// The lookup uses the index key given to PutChannelSettingInfo, such as "SoundFXChannel0",
		// not the ChannelId value.
		if( channelSettingInfo.ContainsKey( pChannelId ) )
		{
			return channelSettingInfo[pChannelId];
		}
		else
		{
			return null;
		}
	}
	
	public Dictionary<string, int> GetAllChannels()
	{
		// Returns the live dictionary rather than a copy.
		return channelList;
	}
		
	public int GetSpeakerAmount( string pChannelId )
	{
		if( channelList.ContainsKey( pChannelId ) )
		{
			return channelList[pChannelId];
		}
		else
		{
			// Unknown channels report 0 speakers.
			return 0;
		}
	}
	

	public string Serialize()
	{
		return MiniJSON.Json.Serialize(channelSettingInfo);
	}
	
	public static SoundFXChannelData Deserialize( string pJson )
	{
		SoundFXChannelData soundEffectChannelData = new SoundFXChannelData();
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(pJson) as Dictionary<string,object>;
		
		foreach(KeyValuePair<string, object> kVP in result)
		{
			string theKey = kVP.Key.ToString();
			Dictionary<string, object> data = kVP.Value as Dictionary<string, object>;
			
			string channelId = data[CHANNEL_NAME_STRING].ToString();
			// The amount goes through text, so any numeric type MiniJSON yields that prints as an
			// integer is accepted.
			int speakerAmount = System.Convert.ToInt32(data[SPEAKER_AMOUNT_NAME_STRING].ToString());
			
			soundEffectChannelData.PutChannelSettingInfo(theKey, channelId, speakerAmount);
		}
		return soundEffectChannelData;
	}
	
	//To accommodate the need to fill an array of channel list from some resources convertion
	public void FillChannelSettings(string[] pChannelId , int[] pSpeakerAmount )
	{
		//clear all, just in case
		channelSettingInfo.Clear();
		
		// Both arrays are read by the same index, so pSpeakerAmount must be at least as long as
		// pChannelId. Example: ["UI","World"] with [4,8] gives SoundFXChannel0 → UI, 4 and
		// SoundFXChannel1 → World, 8. channelList is not cleared, so ids from earlier calls
		// remain.
		for(int index = 0; index < pChannelId.Length; index++)
		{
			string theSoundFXChannelIndex = "SoundFXChannel" + index;
			PutChannelSettingInfo(theSoundFXChannelIndex, pChannelId[index], pSpeakerAmount[index]);
		}
	}
}
