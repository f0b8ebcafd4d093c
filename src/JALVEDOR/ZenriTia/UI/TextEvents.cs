namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Text table ids, grouped by the screen that shows them.
	/// </summary>
	public class TextEvents
	{
		public enum EVENT_BUTTON_LABEL
		{
			OK_BUTTON = 1,
		}

		public enum EVENT_ZENRITIA_TARGETMENUSECTION
		{
			SECTION_TITLE = 1730,
			CANCEL_CONFORMAION = 1731,
			COLLECT_BUTTON = 1732,
			ENTIRE_ROW_BUTTON = 1733,
			ENTER_ALTAR_BUTTON = 1734,
			HIRE_BUTTON = 1735,
			TRAIN_BUTTON = 1736,
			MAGIC_BUTTON = 1737,
		}
	}
}
