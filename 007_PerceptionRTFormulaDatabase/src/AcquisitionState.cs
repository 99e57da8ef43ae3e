namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// State of the acquisition
	/// </summary>
	public enum AcquisitionState
	{
		/// <summary>
		/// Not yet initialized
		/// </summary>
		Uninitialized = 0,

		/// <summary>
		/// Acquisition is idle
		/// </summary>
		Idle = 1,

		/// <summary>
		/// Acquisition is not idle
		/// </summary>
		NotIdle = 2,
	}

	/// <summary>
	/// Raised when the acquisition state changes
	/// </summary>
	public delegate void AcquisitionStateChangedDelegate(AcquisitionState newState);

	/// <summary>
	/// Provides the current acquisition state
	/// </summary>
	public interface IAcquisitionState
	{
		/// <summary>
		/// The current acquisition state
		/// </summary>
		AcquisitionState CurrentState { get; }

		/// <summary>
		/// Raised when the acquisition state changes
		/// </summary>
		event AcquisitionStateChangedDelegate AcquisitionStateChanged;
	}
}
