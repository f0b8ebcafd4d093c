/*
 * Draws editor gizmos for one building entity once Init has supplied the entity and grid and
 * DrawGizmos is switched on. The building's footprint is outlined in green and its non-walkable
 * area in blue, both as flat wire boxes, and a red sphere marks its top-left tile.
 */
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.Singularity.DataStructures;
using JALVEDOR.UnityEvents;
using UnityEngine;

public class BuildingEntityDebug : MonoBehaviour
{
    public bool DrawGizmos
    {
        get;
        set;
    }

    public Grid Grid
    {
        get;
        private set;
    }
	
    public BuildingEntity Entity
    {
        get;
        private set;
    }
	
    public void Init(BuildingEntity pEntity, Grid pGrid)
    {
        Entity = pEntity;
        Grid = pGrid;
    }
	
    void OnDrawGizmos()
    {
        if (!DrawGizmos)
        {
            return;
        }
        if (Entity != null)
        {
            Matrix4x4 matrix = Gizmos.matrix;
            // The matrix is reset to identity so the world positions from GridUtil are drawn
            // unchanged; the previous matrix is put back at the end.
            Gizmos.matrix = Matrix4x4.identity;
			
            Gizmos.color = Color.green;
            Rect position = GridUtil.GetWorldRect(new Rectangle(Entity.TopLeftCoords, Entity.Size), Grid);
            // The box is lifted to a height of 0.1 and has zero height, so it lies flat just above
            // the ground.
            Gizmos.DrawWireCube(new Vector3(position.center.x, 0.1f, position.center.y) + Grid.WorldCenter, new Vector3(position.width, 0f, position.height));
			
            Gizmos.color = Color.blue;
            Rectangle area = Entity.NonWalkableArea;
            // The non-walkable area is relative to the building, so it is shifted by the
            // building's top-left tile to place it on the grid.
            area.TopLeft = area.TopLeft + Entity.TopLeftCoords;
            position = GridUtil.GetWorldRect(area, Grid);
            Gizmos.DrawWireCube(new Vector3(position.center.x, 0.1f, position.center.y) + Grid.WorldCenter, new Vector3(position.width, 0f, position.height));
			
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(GridUtil.TileCoordToWorldPoint(Entity.TopLeftCoords, Grid, false, Vector3.zero), 0.125f);
			
            Gizmos.matrix = matrix;
        }
    }
}
