/*
 * Shows a count as lit cells: every cell is switched off, then the first pValue cells are switched
 * on, capped at the array length. For example, 3 lights cells 0 to 2, and zero or a negative value
 * lights none.
 */
using UnityEngine;

public class RemainingItem : MonoBehaviour
{
    public GameObjectOnOffCell[] cells;
	
    public void setValue(int pValue)
    {
        if (cells == null)
        {
            return;
        }
        for (int loop = 0; loop < cells.Length; ++loop)
        {
            cells[loop].SetOff();
        }
        for (int loop = 0; loop < pValue; ++loop)
        {
            if (loop >= cells.Length)
            {
                break;
            }
            cells[loop].SetOn();
        }
    }
}
