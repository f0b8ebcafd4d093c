namespace JALVEDOR.UI
{
	/// <summary>
	/// Base class used to specify that this window controller corresponds to
	/// windowed menu that will be loaded from a new scene.  This is the equivalent
	/// of the old NCWindowScreenSceneController class.
	/// </summary>
	public interface IWindowSceneController : IWindowController
	{
		/// <summary>
		/// Name of the scene used when loading this menu. Should be overriden
		/// if there are more than one dialogs that have this type of controller
		/// </summary>
		string SceneName
		{
			// Has a setter, so one controller type can be given a different scene name per dialog.
			get;set;
		}
	}
}
