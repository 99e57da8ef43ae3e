namespace Perception.Interfaces
{
	/// <summary>
	/// Marks a feature that is released as a preview.
	/// </summary>
	public interface IPreRelease
	{
	}
}
