// Stand-in for the Unity engine: the component shortcuts of Component and GameObject that name this folder's types
// (camera, collider, renderer, particleSystem, animation, guiText) and GameObject.CreatePrimitive.
namespace UnityEngine
{
	public partial class Component
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public sealed partial class GameObject
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		/// <summary>An object with a mesh filter, a mesh renderer and the primitive's collider (box or sphere) of size 1.</summary>
		public static GameObject CreatePrimitive(PrimitiveType pType)
		{
			GameObject go = new GameObject(pType.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = pType.ToString() };
			go.AddComponent<MeshRenderer>();
			if (pType == PrimitiveType.Sphere) {
				go.AddComponent<SphereCollider>();
			} else {
				go.AddComponent<BoxCollider>();
			}
			return go;
		}
	}
}
