namespace Perception.Common
{
	/// <summary>
	/// Buttons of a PerceptionMessageBox; the values are those of System.Windows.Forms.MessageBoxButtons.
	/// </summary>
	public enum PerceptionMessageBoxButtons
	{
		OK = 0,
		OKCancel = 1,
		AbortRetryIgnore = 2,
		YesNoCancel = 3,
		YesNo = 4,
		RetryCancel = 5,
	}
}
