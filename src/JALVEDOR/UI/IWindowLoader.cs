using System;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Handles loading of window controllers and their prefabs. This way, standard unity window controllers can get ued
	/// if they use the WindowSSController, and generic prefabs can be loaded
	/// </summary>
	public interface IWindowLoader
	{
		/// <summary>
		/// Loads a window prefab as a dictionary, instantiates the window prefab and its window controller as unassigned
		/// </summary>
		void LoadWindow(Action<IWindowLoader> pOnWindowLoadedCallback);

		/// <summary>
		/// Destroy's the window controller and unloads its reference
		/// </summary>
		void UnloadWindow();

		/// <summary>
		/// Getter
		/// </summary>
		IWindowController GetWindowController();
	}
}
