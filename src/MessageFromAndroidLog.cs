/// <summary>
/// A Unity component whose single method forwards any received string to SopDebugLog.Log.
/// </summary>
public class MessageFromAndroidLog : UnityEngine.MonoBehaviour
{
    public void GetMessage(string pString)
    {
        SopDebugLog.Log(pString);
    }
}
