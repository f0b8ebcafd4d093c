using UnityEngine;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Holds the Tapjoy offer wall when the platform SDK does not (SopManager.InitTapjoy without
	/// the SDK). Nothing is shown from here: the object only has to exist.
	/// </summary>
	public class SopTapjoyManager : MonoBehaviour
	{
		private static SopTapjoyManager instance;

		public static SopTapjoyManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("_SopTapjoyManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SopTapjoyManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Only makes sure the instance exists.
		/// </summary>
		public void InitEmpty()
		{
		}
	}
}
