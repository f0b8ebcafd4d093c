/*
 * Spins the object about one local axis chosen by Axis, writing localRotation each LateUpdate as
 * an absolute angle rather than adding to the previous rotation.
 */
using UnityEngine;

public class GameObjectLocalRotation : MonoBehaviour
{
    public enum RotationAxis
    {
        XAxis, YAxis, ZAxiz
    }
    public float RotationSpeed = 10f;
    public RotationAxis Axis = RotationAxis.YAxis;

    private Transform cachedTransform;

    private void Awake()
    {
        this.cachedTransform = this.transform;
    }

    private void LateUpdate()
    {
        // The angle in degrees grows with elapsed game time, e.g. 10 per second at 3 s gives 30,
        // so frame rate doesn't change the result.
        float rotation = Time.time * this.RotationSpeed;
        
        if(this.Axis == RotationAxis.XAxis)
        {
            cachedTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.right);    
        }
        else if(this.Axis == RotationAxis.YAxis)
        {
            cachedTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.up);
        }
        else if(this.Axis == RotationAxis.ZAxiz)
        {
            cachedTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);    
        }
       
    }
}
