/*
 * Unity component that hides its south and east walls on Awake and gathers renderers from both
 * walls and the post into two lists. Each wall's first MeshRenderer goes to MeshRenderers and its
 * second to ShadowRenderers.
 */
using System.Collections.Generic;

using UnityEngine;

public class WallEntityHelper : MonoBehaviour
{
    public GameObject southWall;
    public GameObject eastWall;
    public GameObject post;

    /// <summary>
    /// Filled in Awake in the order south, east, post; ShadowRenderers holds only south then east.
    /// </summary>
    public List<MeshRenderer> MeshRenderers { get; private set; }
    public List<MeshRenderer> ShadowRenderers { get; private set; }

    private void Awake()
    {
        ShowSouth(false);
        ShowEast(false);

        SetWallRenders();
    }

    public void SetRenderersStatic()
    {
        SetRenderersStatic(southWall);
        SetRenderersStatic(eastWall);
        SetRenderersStatic(post);
    }

    private void SetRenderersStatic(GameObject pGameObject)
    {
        // Passing true includes inactive children, so walls hidden in Awake are still marked
        // static.
        Renderer[] renderers = pGameObject.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in renderers)
            renderer.gameObject.isStatic = true;
    }

    public void ShowSouth(bool pShow)
    {
        southWall.SetActive(pShow);
    }

    public void ShowEast(bool pShow)
    {
        eastWall.SetActive(pShow);
    }

    private void SetWallRenders()
    {
        MeshRenderers = new List<MeshRenderer>();
        ShadowRenderers = new List<MeshRenderer>();

        // Each wall needs at least two MeshRenderers in its hierarchy, or index 1 throws.
        MeshRenderer[] lSouthRenderers = southWall.GetComponentsInChildren<MeshRenderer>(true);
        MeshRenderers.Add(lSouthRenderers[0]);
        ShadowRenderers.Add(lSouthRenderers[1]);

        MeshRenderer[] lEastRenderers = eastWall.GetComponentsInChildren<MeshRenderer>(true);
        MeshRenderers.Add(lEastRenderers[0]);
        ShadowRenderers.Add(lEastRenderers[1]);

        MeshRenderer lPostRenderers = post.GetComponentsInChildren<MeshRenderer>(true)[0];
        MeshRenderers.Add(lPostRenderers);
    }
}
