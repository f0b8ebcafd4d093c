using UnityEngine;

/// <summary>
/// Display map with a 3D texture.
/// </summary>
public class GridMapDisplay : MonoBehaviour
{
	void Start () 
	{

	}

	public void Set( bool[][] map )
	{
		Material	mat		= GetComponent<Renderer>().material;
		// The texture is fixed at 42x42, so map must have at least 42 columns of 42 entries.
		Color32[]	pixels	= new Color32[42*42];

		//Display grid
		for ( int i = 0; i < 42*42; ++i )
		{
			// Pixel i maps to column i/42 and row i%42. For example, i = 85 reads map[2][1].
			bool grid = map[i/42][i%42];
			// Tiles marked true are drawn black and all others white.
			pixels[i] = grid ? Color.black : Color.white;
		}

		//Apply pixels to texture
		Texture2D texture = new Texture2D( 42, 42 );
		texture.SetPixels32( pixels );
		texture.Apply();
		mat.SetTexture( "_MapTex", texture );
	}
}
