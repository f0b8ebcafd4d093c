/*
 * Sets one world Euler angle of the object from elapsed time each LateUpdate. XAxis is checked
 * first, then YAxis, then ZAxis, so only the first enabled flag counts. It can also bob the
 * object's height between its starting Y and that Y plus Distance.
 */
using UnityEngine;

public class GameObjectRotation : MonoBehaviour
{
    public float RotationSpeed = 10f;
    public bool XAxis = true;
    public bool YAxis = false;
    public bool ZAxis = false;
    public bool Pingpang = false;
    public float Distance = 1f;
    public float Timing = 0.5f;
    float Yposition;

    private Transform cachedTransform;

    private void Awake()
    {
        // The starting height is captured once, so bobbing stays relative to the Awake position.
        this.Yposition = this.transform.position.y;
        this.cachedTransform = this.transform;
    }

    private void LateUpdate()
    {
        float rotation = Time.time * this.RotationSpeed;
        
        if(this.XAxis)
        {
            cachedTransform.Rotate(Vector3.right * Time.deltaTime * this.RotationSpeed);
            cachedTransform.rotation = Quaternion.Euler(new Vector3(rotation, cachedTransform.rotation.eulerAngles.y, cachedTransform.rotation.eulerAngles.z));
        }
        else if(this.YAxis)
        {
            cachedTransform.rotation = Quaternion.Euler(new Vector3(cachedTransform.rotation.eulerAngles.x, rotation, cachedTransform.rotation.eulerAngles.z));
        }
        else if(this.ZAxis)
        {
            cachedTransform.rotation = Quaternion.Euler(new Vector3(cachedTransform.rotation.eulerAngles.x, cachedTransform.rotation.eulerAngles.y, rotation));
        }
        if(Pingpang)
        {
            // Mathf.PingPong moves from 0 to Distance and back; with Timing 0.5 and Distance 1,
            // one full up-and-down cycle takes 4 seconds.
            cachedTransform.position = new Vector3(cachedTransform.position.x, Yposition + Mathf.PingPong(Time.time * this.Timing, Distance), cachedTransform.position.z);
        }
    }
}
