/*
 * Draws a red debug grid at the object's position on each render pass while showGrid is set, but
 * Awake destroys the component once it loads.
 */
using UnityEngine;

public class DebugGridRenderer : MonoBehaviour {
    public Vector2 size;
    public Vector2 tileSize;
    public bool showGrid = true;
    
    void Awake() {
        Destroy(this);
    }
    
    void OnRenderObject() {
        if (showGrid) {
            // Casting truncates the grid counts, so a size of 3.7 by 2.2 draws a 3 by 2 grid.
            GridUtil.DrawDebugGrid(transform.position, (int)size.x, (int)size.y, tileSize.x, tileSize.y, Color.red);
        }
    }
}
