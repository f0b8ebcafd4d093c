using UnityEngine;

/// <summary>
/// The required AudioSource is what Awake fetches, so removing this attribute lets audioSource end
/// up null.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class SoundEffectPlayer : MonoBehaviour
{
	public System.Action<string> AudioPlayStarted;
	public System.Action<string> AudioPlayPaused;
	public System.Action<string> AudioPlayStopped;
	public System.Action<string> AudioPlayFinished;
	
	public AudioClip	audioClip;
	float				audioLength;
	
	protected AudioSource	audioSource;		// This is the object we actually play audio on, we control access to it 
												// since different instances need to setup stuff before playing, etc
	
	// Use this for (somewhat) non-blocking audio loads, calls will want to set this instead
	// to true once the audio is ready to go, otherwise just call Play
	bool				bSchedulePlayAudio;
	bool				bIsPaused;
	bool				bIsConsumeTime;
	float 				fTimer;
	float				startDelay;
	
	public string		soundEffectId;

	// Use this for initialization
	protected void Awake ()
	{
		audioSource = this.gameObject.GetComponent<AudioSource>();
	}
	
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Playback starts on the next Update after Play, not inside Play, so all setup done in
		// Play is in place before the source starts. The start event passes the clip name, not
		// soundEffectId.
		if( bSchedulePlayAudio )
		{
			if (startDelay > 0)
			{
				audioSource.PlayDelayed (startDelay);
			}
			else
			{
				audioSource.Play();
			}
			
			bSchedulePlayAudio = false;
			
			if(AudioPlayStarted != null)
			{
				AudioPlayStarted(audioClip.name);
			}
		}
		
		// fTimer starts at clip length plus start delay, so a 1.5 s clip with a 0.5 s delay
		// reports finished after 2 s.
		if(bIsConsumeTime)
		{
			fTimer -= Time.deltaTime;
			if(fTimer<=0) // consumed over
			{
				bIsConsumeTime = false;
				if(AudioPlayFinished != null)
				{
					AudioPlayFinished( soundEffectId );
				}
			}
		}
	}
	
	/// <summary>
	/// Pause keeps fTimer, so a later Play resumes the remaining countdown instead of restarting
	/// it.
	/// </summary>
	public void Pause()
	{
		audioSource.Pause();
		bIsPaused = true;
		bIsConsumeTime = false;
		if(AudioPlayPaused!=null)
		{
			AudioPlayPaused(soundEffectId);
		}
	}
	
	/// <summary>
	/// Clearing bIsPaused here makes the next Play a fresh setup rather than a resume.
	/// </summary>
	public void Stop()
	{
		audioSource.Stop();
		bSchedulePlayAudio = false;
		bIsPaused = false;
		bIsConsumeTime = false;
		fTimer = 0;
		if(AudioPlayStopped!=null)
		{
			AudioPlayStopped(soundEffectId);
		}
	}
	
	/**
	 * Set up the Audio Source with the clip and schedule it to play, or resume a paused play.
	 *  
	 **/	
	public void Play( string pSoundEffectId, AudioClip pAudioClip, float pDelayInSeconds = 0.0f, bool pRepeat = false, bool pIs3DSound = false)
	{
		if(pAudioClip != null)
		{
			soundEffectId = pSoundEffectId;
			audioClip = pAudioClip;
			
			// A resume keeps fTimer and startDelay from the first play and does not assign
			// audioSource.clip again.
			if(bIsPaused) // resume the paused play
			{
				bSchedulePlayAudio = true;
				bIsPaused = false;
				bIsConsumeTime = true;
			}
			else
			{
				audioLength = audioClip.length;
				// Negative delays are clamped to zero before the timer is derived from them.
				startDelay = Mathf.Max (0, pDelayInSeconds);
				fTimer = audioLength + startDelay;
				
				if(audioClip != null)
				{
					audioSource.clip = audioClip;
					audioSource.priority = 0;//Audio Priority in Editor is ( in reverse ) - 0 = max priority
						
					// A pan level of 0 makes the sound 2D unless pIs3DSound raises it to 1 below.
					audioSource.panLevel = 0;//Doppler = No 3d, Pan = 3d
					audioSource.dopplerLevel = 0;
						
					audioSource.rolloffMode = AudioRolloffMode.Custom;//Audio rolloff - Custom in editor
						
						
					if(!pRepeat)
						audioSource.loop = false;//Loops
					else
						audioSource.loop = true;
						
					if(pIs3DSound)
					{
						// Sets us to full 3d
						audioSource.panLevel = 1;
					}
					else
					{
						//sets us to 2d
					}
						
					bSchedulePlayAudio = true;
					bIsPaused = false;
					bIsConsumeTime = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Dropping every listener keeps a pooled emitter from calling back into the channel that used
	/// it last.
	/// </summary>
	public void ClearPlayer()
	{
		audioSource.Stop();
		audioSource.clip = null;
		soundEffectId = null;
		audioLength = 0;
		AudioPlayFinished = null;
		AudioPlayPaused = null;
		AudioPlayStarted = null;
		AudioPlayStopped = null;
		
		bSchedulePlayAudio = false;
		bIsPaused = false;
		bIsConsumeTime = false;
	}
}
