/*
 * Defines a PropertyAttribute that tags a field for an inspector drawer and carries one
 * IncludeInactive flag, false by default.
 */
using UnityEngine;

public class ScenesListAttribute : PropertyAttribute
{
    public readonly bool IncludeInactive;

    public ScenesListAttribute(bool pIncludeInactive = false)
    {
        IncludeInactive = pIncludeInactive;
    }
}
