/*
 * Shows the player's gang flag on a particle system, using a flag sprite cut from a UI atlas.
 * Start gives the particles their own copy of the atlas material, subscribes to gang data changes
 * and applies the current data once. Each change shows the flag with the matching icon when the
 * player has a gang and hides it otherwise. OnDestroy unsubscribes and destroys the material copy.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;

public class BuildingFlagController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem Target;

    [SerializeField]
    private UIAtlas Atlas;

    private Material flagMat;

    private DataContainer<GangSharedData> GangDataContainer;

    void Awake()
    {
        // The flag stays hidden until gang data shows that the player belongs to a gang.
        UIUtil.SetActive(Target.gameObject, false);
    }

    void Start()
    {
        //BLOCK: Create a copy to prevent overriding the previous setting of the atlas texture
        flagMat = new Material(Atlas.spriteMaterial);
        Target.renderer.sharedMaterial = flagMat;

        //BLOCK: Listen to Player Gang data update, to update the flag logo
        GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
        GangDataContainer.OnDataChanged += OnGangDataChange;

        // The handler is called once by hand so the flag reflects data that existed before the
        // subscription.
        OnGangDataChange(GangDataContainer.Data);
    }

    void OnGangDataChange(GangSharedData pData)
    {
        // A GangID above zero means the player has a gang; zero or below hides the flag.
        if (pData.PlayerGangInfo.GangID > 0)
        {
            GangSharedData data = pData;
            string stringName = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(data.PlayerGangInfo.IconID).ImageIcon;
            SetSpriteToParticleSystem(stringName, Atlas, Target);

            //BLOCK: Show Player gang logo only
            UIUtil.SetActive(Target.gameObject, true);
        }
        else
        {
            //BLOCK: Hide Player gang logo only
            UIUtil.SetActive(Target.gameObject, false);
        }
    }

    /// <summary>
    /// Converts the sprite's pixel rectangle into a UV scale and offset. Atlas y is measured from
    /// the top but UV y from the bottom, so y is flipped and the height subtracted. Example: a
    /// 512x512 atlas with a 64x64 sprite at (128, 64) gives scale 0.125, offset x 0.25 and offset y
    /// (512-64)/512 - 0.125 = 0.75.
    /// </summary>
    void SetSpriteToParticleSystem (string pStringName, UIAtlas pAtlas, ParticleSystem pTarget)
    {
        UISpriteData spriteData = pAtlas.GetSprite(pStringName);
        float texWidth = pAtlas.texture.width;
        float texHeight = pAtlas.texture.height;

        float offsetX = spriteData.x / texWidth;
        float offsetY = (texHeight - spriteData.y) / texHeight;

        float scaleX = spriteData.width / texWidth;
        float scaleY = spriteData.height / texHeight;

        offsetY -= scaleY;

        pTarget.renderer.sharedMaterial.mainTextureScale = new Vector2 ( scaleX, scaleY );
        pTarget.renderer.sharedMaterial.mainTextureOffset = new Vector2 ( offsetX, offsetY );
    }

    void OnDestroy()
    {
        if (GangDataContainer != null)
        {
            GangDataContainer.OnDataChanged -= OnGangDataChange;
        }
        // Destroys the material copy made in Start.
        Destroy(flagMat);
    }
}
