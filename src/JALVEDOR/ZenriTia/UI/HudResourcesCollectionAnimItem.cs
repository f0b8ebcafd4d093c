/*
 * Moves one collected item toward a fixed point under a pull that grows with the inverse square of
 * the distance, capped at a top speed. Every frame it also spins the item and rescales it. Once
 * the item is within ELIMINATE_DISTANCE, it plays the target's pop animation and returns itself to
 * UIPool. Init must run before the first Update, because it caches the transform and sets the
 * target and speeds.
 */
using System;
using JALVEDOR.ZenriTia.Audio;
using UnityEngine;
  
namespace JALVEDOR.ZenriTia.UI
{
public class HudResourcesCollectionAnimItem : MonoBehaviour
{
	private const float ELIMINATE_DISTANCE = 0.1f;

	private Transform cachedTransform;
	public Transform CachedTransform { get { return cachedTransform; } }

	private GameObject targetObject;
	private Vector2 targetPosition;
	private Vector2 currentSpeed;
	private float force;
	private float maxSpeed;
	private Vector3 rotationRange;
	private float minScale;
	private float maxScale;
	private string ItemPopSFX_ID = null;

	public void Init(GameObject pTarget, Vector2 pInitSpeed, float pMaxSpeed, float pForce, Vector3 pRotationRange, float pMinScale, float pMaxScale, string PopSFX_ID)
	{
		if(cachedTransform == null)
			cachedTransform = transform;

		targetObject = pTarget;
		// The target point is taken only here, and Update never reads pTarget's position again.
		targetPosition = GetVector2Position(pTarget.transform.position);

		force = pForce;
		maxSpeed = pMaxSpeed;
		rotationRange = pRotationRange;
		minScale = pMinScale;
		maxScale = pMaxScale;

		Vector2 relativeVector = targetPosition - GetVector2Position(CachedTransform.position);
		// The start velocity is the random burst plus the vector to the target, scaled by how well
		// the two line up. A relative vector of (1,0) and a burst of (0,1) give totalV (1,1) and a
		// dot of about 0.707, so the speed is about (0.707, 0.707).
		Vector2 totalV = pInitSpeed + relativeVector;

		float dot = Vector2.Dot(relativeVector.normalized, totalV.normalized);
		currentSpeed = Mathf.Abs(dot) * totalV;
		ItemPopSFX_ID = PopSFX_ID;

		UpdateRotation();
		UpdateScale();
	}

	private void Update()
	{
		Vector2 cachedPosition = GetVector2Position(CachedTransform.position);
		if(GetDistance() < ELIMINATE_DISTANCE)
		{
			PopEffect();
			UIPool.Instance.Despawn(gameObject);
		}
		else
		{
			Vector2 dirVector = targetPosition - cachedPosition;
			float distance = dirVector.magnitude;
			// Acceleration is force / distance² toward the target. This branch only runs at a
			// distance of at least ELIMINATE_DISTANCE, which keeps the division finite.
			currentSpeed += force /(distance * distance)* (dirVector/distance) * Time.deltaTime;

			// Speed is capped at maxSpeed after the pull is added.
			if(currentSpeed.sqrMagnitude > maxSpeed * maxSpeed)
			{
				currentSpeed = currentSpeed.normalized * maxSpeed;
			}

			CachedTransform.position += new Vector3(currentSpeed.x, currentSpeed.y) * Time.deltaTime;
			UpdateRotation();
			UpdateScale();
		}
	}

	private Vector2 GetVector2Position(Vector3 pPosition)
	{
		return new Vector2(pPosition.x, pPosition.y);
	}

	private float GetDistance()
	{
		return Vector2.Distance(targetPosition, GetVector2Position(CachedTransform.position));
	}

	private void UpdateRotation()
	{
		// Each call adds a random turn between 0 and each component of rotationRange; a negative
		// component turns that axis the other way.
		CachedTransform.Rotate(new Vector3(UnityEngine.Random.Range(0.0f,rotationRange.x), UnityEngine.Random.Range(0.0f,rotationRange.y), UnityEngine.Random.Range(0.0f,rotationRange.z)));
	}

	private void UpdateScale()
	{
		float distOffsetFromEliminateDist = GetDistance() - ELIMINATE_DISTANCE;
		// dist is 0 at ELIMINATE_DISTANCE and 1 at (maxScale - minScale) beyond it, and SmoothStep
		// clamps it. With 0.8 and 1.5, the item is 0.8 at distance 0.8 or more, 1.15 at 0.45 and
		// 1.5 at 0.1, so it grows as it nears the target.
		float dist = distOffsetFromEliminateDist / (maxScale - minScale);
		float scale = Mathf.SmoothStep(maxScale,minScale, dist);

		CachedTransform.localScale = new Vector3(scale, scale, scale);
	}

	private void PopEffect()
	{
		// The target needs an Animator with a state named Pop. Playing from time 0 restarts that
		// state for every arriving item.
		Animator animator = targetObject.GetComponent<Animator>();
		animator.Play("Pop", -1, 0.0f);

		if(!String.IsNullOrEmpty(ItemPopSFX_ID))
		{
			SoundFXManager.Instance.PlaySoundFX(ItemPopSFX_ID);
		}
	}
}
}
