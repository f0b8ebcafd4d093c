/// <summary>
/// Player input and battle events on a building that a BuildingSoundFXPlayer can answer with a sound.
/// </summary>
public enum BuildingInputTrigger
{
	OnSelect,
	OnPlace,
	OnValidMove,
	OnInvalidMove,
	OnStartUpgrading,
	OnUpgrade,
	OnAttackEnemy,
	OnDestroy
}
