using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Magic
{
	/// <summary>
	/// When a target is affected, it swaps the shader on the target's scene-object MeshRenderer for
	/// the one found at shaderPath. Only AbstractBattleMobileUnit targets that have a scene object
	/// are changed.
	/// </summary>
	public class SteroidRageMagicEffectItem : BaseMagicEffectItem
	{

		private string shaderPath = "Custom/CC_Roidrage_FX";
		
		public override void OnTargetsAffected (IAttackableEntity pLastAffectedTarget, System.Action<BaseMagicEffectItem> pTargetsAffectCallback)
		{
			AbstractBattleMobileUnit battleEntity = pLastAffectedTarget as AbstractBattleMobileUnit;
			if(battleEntity != null && battleEntity.SceneObject != null)
			{
				Shader shader = Shader.Find(shaderPath);
				
				MeshRenderer renderer = battleEntity.SceneObject.GetComponent<MeshRenderer>();
				// Reading renderer.material gives this renderer its own material instance, so only
				// this unit's shader changes.
				renderer.material.shader = shader;
			}
			
		}
		
	}
}
