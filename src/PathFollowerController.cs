/*
 * Drives every registered PathFollower from one shared FrameRateBasedUpdateGroup. The static
 * constructor runs on first use of the class, such as the first AddPathFollower call, and creates
 * a persistent GameObject that carries this component. Its Unity Update then ticks the group each
 * frame with the default time source.
 */
using JALVEDOR;
using JALVEDOR.Singleton;
using JALVEDOR.Util;
using UnityEngine;


public class PathFollowerController : MonoBehaviour
{
    private static FrameRateBasedUpdateGroup<PathFollower> updateGroup;

    static PathFollowerController()
    {
        updateGroup = new FrameRateBasedUpdateGroup<PathFollower>(0.04f);

        // Create one game object to handled all the services
        GameObject controller = new GameObject("_PathFolowerUpdater");
        // DontDestroyOnLoad keeps the updater alive across scene loads, so followers registered in
        // any scene keep being updated.
        DontDestroyOnLoad(controller);
        controller.transform.parent = SingletonHolder.PermanentGameObjectParent;
        controller.AddComponent<PathFollowerController>();
    }

    public static void AddPathFollower(PathFollower pFollower)
    {
        // Followers added here receive UpdateMonoBehaviour calls through the group until
        // RemovePathFollower is called.
        updateGroup.AddMonoBehaviour(pFollower);
    }

    public static void RemovePathFollower(PathFollower pFollower)
    {
        updateGroup.RemoveMonoBehaviour(pFollower);
    }
    
    private void Update()
    {
        updateGroup.Update(JALVEDOR.Time.Default);
    }
}
