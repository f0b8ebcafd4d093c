/*
 * Gives battle units hit by this magic a new look by swapping the shader on their mesh renderers.
 * The shader is looked up by name once, in the constructor, and reused for every target passed to
 * OnTargetsAffected.
 */
using System;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Scenes;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public class SteroidRageMagicGraphic : IDisposable
    {
        Shader opaqueSelectionShader;
        string shaderPath = "Custom/CC_Roidrage_FX";

        public SteroidRageMagicGraphic(MagicID pID)
        {

            opaqueSelectionShader = Shader.Find(shaderPath);
        }

        public void Preload(Action pPreloadCompletionCallback)
        {

        }

        public void StartMagic(Vector3 pPosition, int pRadius, float pDuration)
        {

        }

        public void UpdateMagic(Vector3 pCurrentPosition)
        {


        }

        public void EndMagic()
        {

        }

        public void Dispose()
        {

        }

        public void OnTargetsAffected(AStarList<IAttackableEntity> pLastAffectedTargets)
        {
            foreach (IAttackableEntity entity in pLastAffectedTargets)
            {
                // Entities that are not mobile units, or that have no scene object, are skipped.
                AbstractBattleMobileUnit target = entity as AbstractBattleMobileUnit;
                if (target != null && target.SceneObject != null)
                {
                    MeshRenderer mr = target.SceneObject.GetComponent<MeshRenderer>();
                    // In Unity, reading material gives this renderer its own material instance, so
                    // only this unit's shader changes, not that of units sharing the material.
                    mr.material.shader = opaqueSelectionShader;
                }
            }
        }
    }

}
