using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class log stats about sound effect to help debugging and tweaking the game
/// Internal use only
/// </summary>
/// 
public class SoundFXPerformanceHelper : MonoBehaviour
{
	
	const int iDefaultReportTimeDelay = 200;
	int iReportTime;
	
	static GameObject soundFXPerformanceHelperObj;
	static SoundFXPerformanceHelper instance;

	/// <summary>
	/// Created on first use. Init reads the channel list at that moment, so only the channels known
	/// then get a counter.
	/// </summary>
	public static SoundFXPerformanceHelper Instance
	{
		get
		{
			if(instance == null)
			{
				soundFXPerformanceHelperObj = new GameObject("_SoundEffectsPerformanceHelper");
				instance = soundFXPerformanceHelperObj.AddComponent<SoundFXPerformanceHelper>();
				DontDestroyOnLoad(soundFXPerformanceHelperObj);
				soundFXPerformanceHelperObj.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;

				instance.Init();
			}
			
			return instance;
		}
	}
	
	Dictionary<string, int> missingTime;
	
	void Init()
	{
		Dictionary<string,int> channelList = JALVEDOR.ZenriTia.Data.GameData.Instance.soundFXChannelData.GetAllChannels();
		
		missingTime = new Dictionary<string, int>();
		
		foreach(KeyValuePair<string,int> channel in channelList)
		{
			string channelId = channel.Key;
			missingTime[channelId] = 0;
		}
		
		iReportTime = iDefaultReportTimeDelay;
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Counts frames, not seconds: 200 frames down to zero, then the count restarts.
	    if(iReportTime == 0)
		{
			iReportTime = iDefaultReportTimeDelay;
		}
		else
		{
			iReportTime--;
		}
	}
	
	/// <summary>
	/// Log the sound effect PlaySoundEffect call when the channel had no speaker
	/// available to play it
	/// </summary>
	/// <param name='pChannel'>
	/// P channel.
	/// </param>
	public void LogMissingPlay(string pChannel)
	{
		// The channel must have been present when Init ran, since the indexer throws for an
		// unknown key.
		missingTime[pChannel]++;
	}

	/// <summary>
	/// Calling this only forces Instance to create the helper.
	/// </summary>
	public void DoNothing(){}
}
