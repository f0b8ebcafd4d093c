/*
 * Waits for game data to finish loading, then asks an asset manager for a randomly chosen unit
 * and, once it arrives, places it at characterLocation and starts its "Walk" animation.
 */
using System.Collections;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

public class CharacterWalk : MonoBehaviour 
{
    public Transform characterLocation;
    
	private IEnumerator Start () 
    {
        GameData.Instance.LoadAsynchronous(null);
		// Checked once per frame, so unit loading begins only after GameData reports loaded.
		while (!GameData.Instance.IsLoaded)
		    yield return null;
        
        // The integer overload excludes the upper bound, giving 1 through 12.
        int unitId = Random.Range(1,13);
        
        System.Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> unitLoadedCallback = (pResult, pInfo) =>
                {
                    pResult.transform.position = characterLocation.position;
                    pResult.transform.rotation = characterLocation.rotation;
                    // The loaded object needs a MeshAnimator on itself or a child.
                    MeshAnimator animator = pResult.GetComponentInChildren<MeshAnimator>();
                    animator.Play("Walk", true);
                };
        
        if (unitId >= 200)
        {
            HeroAssetManager.Instance.GetHero(unitId, 1, 
                GameAssetContext.Loading, unitLoadedCallback);
        }
        else
        {
            SoldierAssetManager.Instance.GetSoldier(unitId, 1,
                GameAssetContext.Loading, unitLoadedCallback);
        }    
	}
    
}
