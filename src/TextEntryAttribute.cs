/*
 * Defines a parameterless PropertyAttribute that only tags a field and stores no data.
 */
using UnityEngine;

public class TextEntryAttribute : PropertyAttribute {
	public TextEntryAttribute() {}
}
