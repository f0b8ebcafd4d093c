using UnityEngine;
using Xunit;

namespace Tests.Engine
{
	/// <summary>The engine stand-in's camera projection, raycasts against scene colliders, and per-frame input edges.</summary>
	[Collection("Engine")]
	public class PhysicsCameraTests
	{
		public PhysicsCameraTests()
		{
			EngineLoop.Reset();
			Input.Reset();
			Screen.width = 1280;
			Screen.height = 720;
		}

		private static Camera MakeCamera(Vector3 pPosition, Quaternion pRotation)
		{
			GameObject go = new GameObject("Camera");
			go.transform.position = pPosition;
			go.transform.rotation = pRotation;
			return go.AddComponent<Camera>();
		}

		private static BoxCollider MakeBox(Vector3 pPosition, int pLayer)
		{
			GameObject go = new GameObject("Box");
			go.transform.position = pPosition;
			go.layer = pLayer;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(2f, 2f, 2f);
			return box;
		}

		[Fact]
		public void RayThroughScreenCentreHitsBoxInFrontAndLayerMaskSkipsIt()
		{
			Camera camera = MakeCamera(new Vector3(0f, 0f, -10f), Quaternion.identity);
			BoxCollider near = MakeBox(Vector3.zero, 8);
			BoxCollider far = MakeBox(new Vector3(0f, 0f, 10f), 0);
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));

			RaycastHit hit;
			Assert.True(Physics.Raycast(ray, out hit));
			Assert.Same(near, hit.collider);
			Assert.Equal(-1f, hit.point.z, 3);
			Assert.Equal(-1f, hit.normal.z, 3);
			Assert.Equal(10f - camera.nearClipPlane - 1f, hit.distance, 3);

			Assert.True(Physics.Raycast(ray, out hit, 100f, ~(1 << 8)));
			Assert.Same(far, hit.collider);
			Assert.False(Physics.Raycast(ray, out hit, 5f, ~(1 << 8)));

			near.gameObject.SetActive(false);
			far.enabled = false;
			Assert.False(Physics.Raycast(ray, out hit));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void WorldToScreenPointAndScreenPointToRayRoundTrip(bool pOrthographic)
		{
			Camera camera = MakeCamera(new Vector3(3f, 12f, -8f), Quaternion.Euler(50f, -20f, 0f));
			camera.orthographic = pOrthographic;
			Vector3 world = new Vector3(1f, 0.5f, 2f);

			Vector3 screen = camera.WorldToScreenPoint(world);
			Assert.InRange(screen.x, 0f, Screen.width);
			Assert.InRange(screen.y, 0f, Screen.height);
			Assert.True(screen.z > 0f);

			Ray ray = camera.ScreenPointToRay(screen);
			Vector3 closest = ray.origin + ray.direction * Vector3.Dot(world - ray.origin, ray.direction);
			Assert.True((closest - world).magnitude < 1e-3f);
			Assert.True((camera.ScreenToWorldPoint(screen) - world).magnitude < 1e-3f);
		}

		private class KeyWatcher : MonoBehaviour
		{
			public int downFrames;
			public int heldFrames;

			private void Update()
			{
				if (Input.GetKeyDown(KeyCode.Escape)) downFrames++;
				if (Input.GetKey(KeyCode.Escape)) heldFrames++;
			}
		}

		[Fact]
		public void KeyDownEdgeLastsOneFrame()
		{
			KeyWatcher watcher = new GameObject("Watcher").AddComponent<KeyWatcher>();
			EngineLoop.Frame(0.02f);

			Input.SimulateKeyDown(KeyCode.Escape);
			EngineLoop.RunFrames(3, 0.02f);
			Assert.Equal(1, watcher.downFrames);
			Assert.Equal(3, watcher.heldFrames);

			Input.SimulateKeyUp(KeyCode.Escape);
			Assert.True(Input.GetKeyUp(KeyCode.Escape));
			EngineLoop.Frame(0.02f);
			Assert.True(Input.GetKeyUp(KeyCode.Escape));
			EngineLoop.Frame(0.02f);
			Assert.False(Input.GetKeyUp(KeyCode.Escape));
			Assert.Equal(3, watcher.heldFrames);
		}
	}
}
