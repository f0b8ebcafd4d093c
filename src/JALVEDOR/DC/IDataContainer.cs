using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.DC
{
	/// <summary>
	/// The internal interface of a generic data container
	/// </summary>
	internal interface IDataContainer
	{
		/// <summary>
		/// This is internal, so only this assembly can call it.
		/// </summary>
		void Dispose();

		/// <summary>
		/// This returns a string description of the subscribers, to help with debugging.
		/// </summary>
		string GetAllListeners();
	}
}
