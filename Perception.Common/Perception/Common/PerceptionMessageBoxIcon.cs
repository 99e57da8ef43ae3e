namespace Perception.Common
{
	/// <summary>
	/// Icon of a PerceptionMessageBox; the values are those of System.Windows.Forms.MessageBoxIcon.
	/// </summary>
	public enum PerceptionMessageBoxIcon
	{
		None = 0,
		Error = 16,
		Question = 32,
		Warning = 48,
		Information = 64,
	}
}
