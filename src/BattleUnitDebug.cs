using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

//class to help with debugging to visualized state
public class BattleUnitDebug : MonoBehaviour {
    /// <summary>
    /// Links a scene object to its battle unit so the unit's state can be inspected in the editor.
    /// </summary>
    public AbstractBattleMobileUnit BattleUnit { get; set; }
}
