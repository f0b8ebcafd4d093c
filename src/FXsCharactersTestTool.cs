/*
 * Plays one of four legacy Animation clips (Attack, Die, Idle, Walk) on this object, chosen by
 * Inspector flags, and fires particle effects at set points of the playing clip. Start spawns one
 * instance of each particle prefab and pins it to the bone at the same index, so each bone and
 * timing array needs at least as many entries as its prefab array. Update compares each flag with
 * its value from the previous frame. Turning a flag on clears the other three and stops all
 * spawned effects. Each flag still set then goes to PlayParticle, which starts and stops its
 * group's effects by the clip's wrapped normalized time.
 */
using UnityEngine;

public class FXsCharactersTestTool : MonoBehaviour {

	public bool playAttackAnimation;
	public ParticleSystem[] AttackParticles;
	public Transform[] BoneForAttack;
	public float[] AttackParticlesTiming;
	public float[] AttackParticlesFinishTiming;

	/// <summary>
	/// Spawned instances for this group, index-aligned with the prefab, bone and timing arrays; the
	/// same layout holds for the Die, Idle and Walk groups below.
	/// </summary>
	ParticleSystem[] AttackSystem;
	
	
	public bool playDieAnimation;
	public ParticleSystem[] DieParticles;
	public Transform[] BoneForDie;
	public float[] DieParticlesTiming;
	public float[] DieParticlesFinishTiming;
	
	ParticleSystem[] DieSystem;
	
	
	public bool playIdleAnimation;
	public ParticleSystem[] IdleParticles;
	public Transform[] BoneForIdle;
	public float[] IdleParticlesTiming;
	public float[] IdleParticlesFinishTiming;
	
	ParticleSystem[] IdleSystem;
	
	
	
	public bool playWalkAnimation;
	public ParticleSystem[] WalkParticles;
	public Transform[] BoneForWalk;
	public float[] WalkParticlesTiming;
	public float[] WalkParticlesFinishTiming;
	
	ParticleSystem[] WalkSystem;
	
	/// <summary>
	/// Flag values from the previous frame; a difference from the live flag means it was toggled
	/// since then.
	/// </summary>
	bool isAttackSame;
	bool isDieSame;
	bool isIdleSame;
	bool isWalkSame;
	
	/// <summary>
	/// Set when a flag is newly turned on, so every running effect is stopped once before the new
	/// clip's effects play.
	/// </summary>
	bool isAnimationChanged;
	
	
	void Start () 
	{
		// Seeding with the current flags means flags already set at start are not treated as
		// changes.
		isAttackSame = playAttackAnimation;
		isDieSame = playDieAnimation;
		isIdleSame = playIdleAnimation;
		isWalkSame = playWalkAnimation;
		
		AttackSystem = new ParticleSystem[AttackParticles.Length];
		
		
		if(AttackParticles.Length>0)
			for(int a=0; a<AttackParticles.Length; a++)
			{
				
				// Zero local position and identity rotation place the instance exactly on the
				// bone, so it follows that bone as the clip moves it.
				AttackSystem[a] = Instantiate (AttackParticles[a])as ParticleSystem;
				AttackSystem[a].transform.parent = BoneForAttack[a];
				AttackSystem[a].transform.localPosition = Vector3.zero;
				AttackSystem[a].transform.localRotation = Quaternion.identity;
				
			}
		
		DieSystem = new ParticleSystem[DieParticles.Length];
		
		
		if(DieParticles.Length>0)
			for(int a=0; a<DieParticles.Length; a++)
			{
				
				DieSystem[a] = Instantiate (DieParticles[a])as ParticleSystem;
				DieSystem[a].transform.parent = BoneForDie[a];
				DieSystem[a].transform.localPosition = Vector3.zero;
				DieSystem[a].transform.localRotation = Quaternion.identity;
				
			}
		
		IdleSystem = new ParticleSystem[IdleParticles.Length];
		
		
		if(IdleParticles.Length>0)
			for(int a=0; a<IdleParticles.Length; a++)
			{
				
				IdleSystem[a] = Instantiate (IdleParticles[a])as ParticleSystem;
				IdleSystem[a].transform.parent = BoneForIdle[a];
				IdleSystem[a].transform.localPosition = Vector3.zero;
				IdleSystem[a].transform.localRotation = Quaternion.identity;
				
			}
		
		
		WalkSystem = new ParticleSystem[WalkParticles.Length];
		
		
		if(WalkParticles.Length>0)
			for(int a=0; a<WalkParticles.Length; a++)
			{
				
				WalkSystem[a] = Instantiate (WalkParticles[a])as ParticleSystem;
				WalkSystem[a].transform.parent = BoneForWalk[a];
				WalkSystem[a].transform.localPosition = Vector3.zero;
				WalkSystem[a].transform.localRotation = Quaternion.identity;
				
			}
	}

	/// <summary>
	/// Fractional part of the current clip's normalized time, in the range 0 to below 1.
	/// </summary>
	float _animTimer;
	
	void Update () 
	{
		
		
		// Only a change to true acts here; turning a flag off clears nothing and stops nothing.
		if(isAttackSame!=playAttackAnimation)
		{
			if(playAttackAnimation)
			{
				playDieAnimation = false;
				playIdleAnimation = false;
				playWalkAnimation = false;
				
				isAnimationChanged = true;
				
				
				
			}
				
		}
		
		
		if(isDieSame!=playDieAnimation)
		{
			if(playDieAnimation)
			{
				playAttackAnimation = false;
				playIdleAnimation = false;
				playWalkAnimation = false;
				
				isAnimationChanged = true;
				
				
			}
			
		}
		
		
		if(isIdleSame!=playIdleAnimation)
		{
			if(playIdleAnimation)
			{
				playAttackAnimation = false;
				playDieAnimation = false;
				playWalkAnimation = false;
				
				isAnimationChanged = true;
			}
			
		}
		
		
		if(isWalkSame!=playWalkAnimation)
		{
			if(playWalkAnimation)
			{
				playAttackAnimation = false;
				playDieAnimation = false;
				playIdleAnimation = false;
				
				isAnimationChanged = true;
			}
			
		}
		
		
		// Recorded after the clearing above, so flags cleared this frame are not seen as changes
		// on the next frame.
		isAttackSame = playAttackAnimation;
		isDieSame = playDieAnimation;
		isIdleSame = playIdleAnimation;
		isWalkSame = playWalkAnimation;
		
		
		
		
		
		if(isAnimationChanged)
		{
			// Stops the instances of all four groups, not only the group that was playing.
			StopAllParticles();
			isAnimationChanged = false;
		}
		
		
		// Runs every frame while the flag stays set, so the clip's timing windows are checked each
		// frame.
		if(playAttackAnimation)
		{
			PlayParticle("Attack", AttackParticles, AttackSystem, AttackParticlesTiming, AttackParticlesFinishTiming);
				
		}
		
		if(playDieAnimation)
		{
			PlayParticle("Die", DieParticles, DieSystem, DieParticlesTiming, DieParticlesFinishTiming);
				
		}
		
		if(playIdleAnimation)
		{
			PlayParticle("Idle", IdleParticles, IdleSystem, IdleParticlesTiming, IdleParticlesFinishTiming);
				
		}
		
		
		if(playWalkAnimation)
		{
			PlayParticle("Walk", WalkParticles, WalkSystem, WalkParticlesTiming, WalkParticlesFinishTiming);
				
		}
		
		
		
	}

	/// <summary>
	/// Stops without destroying, so the instances stay on their bones and can be played again.
	/// </summary>
	void StopAllParticles()
	{
		for(int a=0; a<AttackSystem.Length; a++)
		{
			AttackSystem[a].Stop();
		}
		
		for(int a=0; a<DieSystem.Length; a++)
		{
			DieSystem[a].Stop();
		}
		
		for(int a=0; a<IdleSystem.Length; a++)
		{
			IdleSystem[a].Stop();
		}
		
		for(int a=0; a<WalkSystem.Length; a++)
		{
			WalkSystem[a].Stop();
		}
	}

	/// <summary>
	/// Earlier checks win when several flags are set: Attack clears the rest, then Die, then Idle.
	/// </summary>
	void SelectAnimation()
	{
		if(playAttackAnimation)
		{
			playDieAnimation = false;
			playIdleAnimation = false;
			playWalkAnimation = false;
		}
		
		if(playDieAnimation)
		{
			playAttackAnimation = false;
			playIdleAnimation = false;
			playWalkAnimation = false;
		}
		
		if(playIdleAnimation)
		{
			playAttackAnimation = false;
			playDieAnimation = false;
			playWalkAnimation = false;
		}
		
		if(playWalkAnimation)
		{
			playAttackAnimation = false;
			playDieAnimation = false;
			playIdleAnimation = false;
		}
	}

	void PlayParticle(string animName, ParticleSystem[] particles, ParticleSystem[] system, float[] startTime, float[] finishTime)
	{
		animation.Play(animName);
		
		_animTimer = animation[animName].normalizedTime;
		// Looping clips push normalizedTime past 1; removing the whole part keeps the position in
		// the current loop, e.g. 2.35 becomes 0.35.
		_animTimer = _animTimer - Mathf.FloorToInt(_animTimer);
		
		for(int i=0; i<particles.Length; i++)
		{
			// Starts only inside a window 0.1 wide, e.g. start 0.4 fires between 0.4 and 0.5; the
			// isStopped check keeps it from restarting on each frame inside that window.
			if(_animTimer>=startTime[i] && _animTimer<=startTime[i]+0.1f)
				if(system[i].isStopped)
					system[i].Play();
			
			// Stop uses the same window, e.g. finish 0.9 stops between 0.9 and 1.0; a frame that
			// jumps over the whole window skips the stop for that loop.
			if(_animTimer>=finishTime[i] && _animTimer<=finishTime[i]+0.1f)
				{
					system[i].Stop();
				}
		}
	}
}
