using JALVEDOR.Core;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Implement this interface for any object outside the MonoBehaviour tree that requires
	/// updating but needs to be updated within the context of an JalvedorBehaviour.
	///
	/// Any object that must implement this method should be returned from eache
	/// JalvedorBehaviour.GetVisualElements methods.
	///
	/// Remember to pass a pointer to the JalvedorBehaviour creating your object to your object's
	/// constructor.
	/// </summary>
	public interface IUpdatableJalvedorBehaviour
	{
		/// <summary>
		/// Called with the time source of the JalvedorBehaviour that owns this object, not by Unity
		/// directly.
		/// </summary>
		void UpdateMonoBehaviour(ITime pTime);

		/// <summary>
		/// Lets the owning behaviour check whether this object is currently enabled.
		/// </summary>
		bool IsEnabled { get; }

	}
}
