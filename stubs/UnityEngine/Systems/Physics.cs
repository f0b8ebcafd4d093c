// Stand-in for the Unity engine: Physics raycasts against the colliders in the scene (Collider, BoxCollider,
// SphereCollider) with real ray/shape intersection and layer masks, and RaycastHit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What a ray struck.</summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>A shape rays can strike. Live while enabled and its object is active in the hierarchy.</summary>
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The world-space box around the shape.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>Casts a ray against this collider alone (enabled or not).</summary>
		public bool Raycast(Ray pRay, out RaycastHit pHitInfo, float pMaxDistance)
		{
			Vector3 direction = pRay.direction.normalized;
			pHitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Intersect(pRay.origin, direction, out distance, out normal) || distance > pMaxDistance) {
				return false;
			}
			pHitInfo.point = pRay.origin + direction * distance;
			pHitInfo.normal = normal;
			pHitInfo.distance = distance;
			pHitInfo.collider = this;
			return true;
		}

		/// <summary>Entry distance along a unit direction (0 when the origin is inside) and the world normal there.</summary>
		protected abstract bool Intersect(Vector3 pOrigin, Vector3 pDirection, out float pDistance, out Vector3 pNormal);

		/// <summary>The enabled colliders on active scene objects (not prefab templates).</summary>
		internal static List<Collider> Live()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider collider in FindObjectsOfType<Collider>()) {
				if (collider.enabled) {
					live.Add(collider);
				}
			}
			return live;
		}
	}

	/// <summary>A box (center, size) in its transform's space: rotation, scale and parents apply.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

		public override Bounds bounds
		{
			get {
				Matrix4x4 toWorld = transform.localToWorldMatrix;
				Vector3 half = size * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int corner = 0; corner < 8; corner++) {
					Vector3 local = center + new Vector3((corner & 1) == 0 ? -half.x : half.x, (corner & 2) == 0 ? -half.y : half.y, (corner & 4) == 0 ? -half.z : half.z);
					Vector3 world = toWorld.MultiplyPoint3x4(local);
					min = new Vector3(Math.Min(min.x, world.x), Math.Min(min.y, world.y), Math.Min(min.z, world.z));
					max = new Vector3(Math.Max(max.x, world.x), Math.Max(max.y, world.y), Math.Max(max.z, world.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Slab test in the box's local space; distances are measured back in world space.</summary>
		protected override bool Intersect(Vector3 pOrigin, Vector3 pDirection, out float pDistance, out Vector3 pNormal)
		{
			pDistance = 0f;
			pNormal = Vector3.zero;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(pOrigin) - center;
			Vector3 direction = toLocal.MultiplyVector(pDirection);
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { direction.x, direction.y, direction.z };
			float[] h = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			int nearAxis = -1;
			for (int axis = 0; axis < 3; axis++) {
				if (Math.Abs(d[axis]) < 1e-12f) {
					if (o[axis] < -h[axis] || o[axis] > h[axis]) {
						return false;
					}
					continue;
				}
				float t1 = (-h[axis] - o[axis]) / d[axis];
				float t2 = (h[axis] - o[axis]) / d[axis];
				if (t1 > t2) {
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tNear) {
					tNear = t1;
					nearAxis = axis;
				}
				tFar = Math.Min(tFar, t2);
				if (tNear > tFar) {
					return false;
				}
			}
			if (tFar < 0f) {
				return false;
			}
			// The local direction is the world unit direction mapped, so t is also the world distance.
			pDistance = Math.Max(tNear, 0f);
			if (nearAxis >= 0 && tNear >= 0f) {
				Matrix4x4 toWorld = transform.localToWorldMatrix;
				Vector3 tangentA = toWorld.MultiplyVector(nearAxis == 0 ? Vector3.up : Vector3.right);
				Vector3 tangentB = toWorld.MultiplyVector(nearAxis == 2 ? Vector3.up : Vector3.forward);
				Vector3 normal = Vector3.Cross(tangentA, tangentB).normalized;
				pNormal = Vector3.Dot(normal, pDirection) > 0f ? -normal : normal;
			} else {
				pNormal = -pDirection;
			}
			return true;
		}
	}

	/// <summary>A sphere (center, radius) in its transform's space; the radius grows with the largest scale axis.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		private Vector3 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(center); } }

		private float WorldRadius
		{
			get {
				Matrix4x4 toWorld = transform.localToWorldMatrix;
				float scale = Math.Max(toWorld.MultiplyVector(Vector3.right).magnitude, Math.Max(toWorld.MultiplyVector(Vector3.up).magnitude, toWorld.MultiplyVector(Vector3.forward).magnitude));
				return radius * scale;
			}
		}

		public override Bounds bounds
		{
			get {
				float r = WorldRadius * 2f;
				return new Bounds(WorldCenter, new Vector3(r, r, r));
			}
		}

		protected override bool Intersect(Vector3 pOrigin, Vector3 pDirection, out float pDistance, out Vector3 pNormal)
		{
			pDistance = 0f;
			pNormal = Vector3.zero;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 toOrigin = pOrigin - c;
			float b = Vector3.Dot(toOrigin, pDirection);
			float cc = Vector3.Dot(toOrigin, toOrigin) - r * r;
			float discriminant = b * b - cc;
			if (discriminant < 0f) {
				return false;
			}
			float root = (float)Math.Sqrt(discriminant);
			float tFar = -b + root;
			if (tFar < 0f) {
				return false;
			}
			pDistance = Math.Max(-b - root, 0f);
			pNormal = cc > 0f ? (pOrigin + pDirection * pDistance - c).normalized : -pDirection;
			return true;
		}
	}

	/// <summary>Ray queries against the live colliders.</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static bool Raycast(Ray pRay) { RaycastHit hit; return Raycast(pRay, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray pRay, float pDistance) { RaycastHit hit; return Raycast(pRay, out hit, pDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray pRay, float pDistance, int pLayerMask) { RaycastHit hit; return Raycast(pRay, out hit, pDistance, pLayerMask); }
		public static bool Raycast(Ray pRay, out RaycastHit pHitInfo) { return Raycast(pRay, out pHitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray pRay, out RaycastHit pHitInfo, float pDistance) { return Raycast(pRay, out pHitInfo, pDistance, DefaultRaycastLayers); }

		public static bool Raycast(Vector3 pOrigin, Vector3 pDirection, out RaycastHit pHitInfo, float pDistance, int pLayerMask)
		{
			return Raycast(new Ray(pOrigin, pDirection), out pHitInfo, pDistance, pLayerMask);
		}

		/// <summary>The nearest hit within the distance on a collider whose layer is in the mask.</summary>
		public static bool Raycast(Ray pRay, out RaycastHit pHitInfo, float pDistance, int pLayerMask)
		{
			RaycastHit[] hits = RaycastAll(pRay, pDistance, pLayerMask);
			pHitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray pRay) { return RaycastAll(pRay, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray pRay, float pDistance) { return RaycastAll(pRay, pDistance, DefaultRaycastLayers); }

		/// <summary>Every hit within the distance on colliders whose layer is in the mask, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray pRay, float pDistance, int pLayerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Collider.Live()) {
				if ((pLayerMask & (1 << collider.gameObject.layer)) == 0) {
					continue;
				}
				RaycastHit hit;
				if (collider.Raycast(pRay, out hit, pDistance)) {
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
