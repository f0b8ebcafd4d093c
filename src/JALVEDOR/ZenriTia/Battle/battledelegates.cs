/*
 * Declares a callback signature taking the entity that was hit and the damage it received.
 */
namespace JALVEDOR.ZenriTia.Battle
{	
	public delegate void EntityWasHit( IAttackableEntity pEntityHit, Damage pDamage );	
}
