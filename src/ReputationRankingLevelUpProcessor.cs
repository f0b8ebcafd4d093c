/*
 * Tracks which reputation rank has been claimed against the highest rank the player's Might
 * reaches, and drives a ReputationRankingProgress bar toward the next threshold. Initialize maps
 * both might values to rank indices. Each SetLevelUp increments the claimed index, plays the
 * level-up effect and starts a delay Timer. When that Timer expires,
 * FireRefillProgressAnimationCallback is invoked and the bar replays for the new rank. Thresholds
 * come from GameData's rank table by index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.Timers;
using JALVEDOR.ZenriTia.Data;

public class ReputationRankingLevelUpProcessor
{
	public Action FireRefillProgressAnimationCallback;

	private const float REFILL_PROGRESS_DELAY_TIME = 0.5f;

	private ReputationRankingProgress Progress;
	private int currentMight;
	private int currentMightMaxIndex;
	private int claimedMightIndex;
	private Timer refillProgressDelayTimer;

	private bool refillProgressDelayEventProcessFinished = true;

	public ReputationRankingLevelUpProcessor(ReputationRankingProgress pProgress, List<int> pTestDatas)
	{
		Progress = pProgress;
		throw new NotSupportedException("Please Use Constructor Of ReputationRankingLevelUpProcessor(ReputationRankingProgress)");
	}

	public ReputationRankingLevelUpProcessor(ReputationRankingProgress pProgress)
	{
		Progress = pProgress;
	}

	public void SetProgressActive(bool isActivated)
	{
		if(Progress != null)
		{
			Progress.gameObject.SetActive(isActivated);
		}
	}

	public void Initialize(int pClaimedMight, int pCurrentMight)
	{
		claimedMightIndex = GetMightIndex(pClaimedMight);
		currentMightMaxIndex = GetMightIndex(pCurrentMight);
		currentMight = pCurrentMight;

		PlayProgressAnimation();
	}

	/// <summary>
	/// Scans ranks in index order and returns the last index whose threshold is at or below pMight,
	/// stopping at the first higher one. It returns -1 when the first threshold is already higher.
	/// For example, thresholds 0, 100 and 300 with might 150 give 1.
	/// </summary>
	private int GetMightIndex(int pMight)
	{
		int indexFound = -1;

		for(int i = 0; i < GetMightDataCount(); ++i)
		{
			if(pMight >= GetMightData(i))
			{
				indexFound = i;
			}
			else
			{
				break;
			}
		}

		return indexFound;
	}

	private void PlayProgressAnimation()
	{
		PlayProgressAnimation(claimedMightIndex, currentMight);
	}

	private void PlayProgressAnimation(int pMightIndex, int pCurrentMight)
	{
		if(pMightIndex >= 0 && pMightIndex < GetMightDataCount())
		{
			// The next rank's threshold becomes the bar's maximum; past the last rank GetMightData
			// returns -1, so the raw might is shown against a -- maximum. For example, index 1
			// with next threshold 300 and might 350 gives SetValue(300, 300).
			int max = GetMightData(pMightIndex + 1);
			if(max < 0) Progress.SetValue(pCurrentMight, max);
			else Progress.SetValue(Mathf.Min(pCurrentMight, max), max);
		}
	}

	private int GetMightDataCount()
	{
		return GameData.Instance.ReputationRankData.GetCount();
	}

	public int GetClaimedMight()
	{
		return GetMightData(claimedMightIndex);
	}

	private int GetMightData(int pIndex)
	{
		ReputationRankData data = GameData.Instance.ReputationRankData.GetReputationRankData(pIndex);
		if(data != null) return data.Might;

		return -1;
	}

	public bool CanLevelUp()
	{
		// True while the claimed rank is known and still below the rank that the current Might
		// reaches.
		return claimedMightIndex >= 0 && claimedMightIndex < currentMightMaxIndex;
	}

	public void SetLevelUp()
	{
		// A new level-up cancels the pending delay Timer. If that delay had not yet elapsed, its
		// refill runs immediately, so an earlier level-up's refill still happens.
		if(refillProgressDelayTimer != null)
		{
			refillProgressDelayTimer.Dispose();
		}

		if(refillProgressDelayEventProcessFinished == false)
		{
			PlayRefillProgressAnimation();
		}

		claimedMightIndex++;
		Progress.PlayLevleUp();
		refillProgressDelayEventProcessFinished = false;
		refillProgressDelayTimer = new Timer(REFILL_PROGRESS_DELAY_TIME);
		refillProgressDelayTimer.Elapsed += RefillDelayElapsedEventHandler;
	}

	private void RefillDelayElapsedEventHandler(Timer pTimer)
	{
		// Detaches from the expired Timer before refilling, so that Timer's further Elapsed events
		// do not reach this handler.
		pTimer.Elapsed -= RefillDelayElapsedEventHandler;
		refillProgressDelayEventProcessFinished = true;
		PlayRefillProgressAnimation();
	}

	private void PlayRefillProgressAnimation()
	{
		if(FireRefillProgressAnimationCallback != null)
		{
			FireRefillProgressAnimationCallback();
		}

		PlayProgressAnimation();
	}
}
