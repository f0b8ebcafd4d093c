/*
 * Animates a progress bar from empty up to pCurrent/pMax and labels it current/max, showing a
 * negative max as --. SetValue restarts the animation, and Update advances it each frame until the
 * target is reached.
 */
using UnityEngine;

public class ReputationRankingProgress : MonoBehaviour
{
	public UIProgressBar Progress;
	public UILabel Value;
	public GameObject LevelUpEffect;
	public float Speed = 1.0f;
	private int m_currentValue;
	private int m_maxValue;
	private float originProgress = 0.0f;
	private float destinationProgress = 0.0f;
	private float animationProgress = 0.0f;
	private bool animate = false;

	public void SetValue(int pCurrent, int pMax)
	{
		m_currentValue = pCurrent;
		m_maxValue = pMax;
		originProgress = 0.0f;
		// For example, 150 of 300 targets 0.5.
		destinationProgress = ((float) pCurrent) / pMax;
		animationProgress = 0.0f;
		SetProgress(originProgress);
		animate = true;
	}

	public void PlayLevleUp()
	{
		if(LevelUpEffect != null)
		{
			// Switching the effect off and then on restarts it even if it was still active.
			LevelUpEffect.SetActive(false);
			LevelUpEffect.SetActive(true);
		}
	}

	private void Update()
	{
		if(animate)
		{
			// At Speed 1 the Lerp factor goes from 0 to 1 over about one second of frames;
			// Mathf.Lerp clamps that factor at 1.
			animationProgress += Speed * Time.deltaTime;
			float progress = Mathf.Lerp(originProgress, destinationProgress, animationProgress);
			if(progress >= destinationProgress)
			{
				progress = destinationProgress;
				animate = false;
			}
			SetProgress(progress);
		}
	}

	private void OnEnable()
	{
		if(LevelUpEffect != null) LevelUpEffect.SetActive(false);
	}

	private void SetProgress(float pProgress)
	{
		Progress.value = pProgress;
		UpdateLabel(GetCurrentValue(pProgress));
	}

	private void UpdateLabel(int pCurrent)
	{
		Value.text = pCurrent.ToString() + "/" + GetMaxString();
	}

	private int GetCurrentValue(float pProgress)
	{
		// A negative max means there is no next rank, so the label keeps the raw current value
		// instead of scaling it.
		if(m_maxValue < 0) return m_currentValue;

		// Convert.ToInt32 rounds to the nearest integer with ties to even; for example, 0.5 of 300
		// gives 150.
		return System.Convert.ToInt32(pProgress * m_maxValue);
	}

	private string GetMaxString()
	{
		string maxString = m_maxValue.ToString();
		if(m_maxValue < 0)
		{
			maxString = "--";
		}
		return maxString;
	}
}
