/*
 * Writes a revision and build label into the required GUIText, but Awake destroys the owning
 * object first.
 */
using UnityEngine;
using System.Text.RegularExpressions;

[RequireComponent(typeof(GUIText))]
public class HUDGameRevision
	: MonoBehaviour
{
	// constants
	private const string revision = "8090";
	
	// public methods - Unity
	void Awake()
	{
		Destroy(gameObject);
	}
	
	void Start()
	{
		// A revision made only of letters or underscores counts as an asset tag and gets no label.
		bool assetTag = Regex.IsMatch(revision, "^[a-zA-Z_]+$");

		if(!assetTag)
		{
			string text = string.Format("Revision {0}\nBuild {1}", revision, SopGameProperty.Instance.Version);

			guiText.text = text;
		}
	}
}
