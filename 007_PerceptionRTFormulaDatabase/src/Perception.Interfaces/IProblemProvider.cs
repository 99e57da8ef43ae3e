namespace Perception.Interfaces
{
	/// <summary>
	/// Something that has problems to show.
	/// </summary>
	public interface IProblemProvider
	{
		string Name { get; }

		int ProblemCount { get; }

		IProblem Problem(int Index);
	}
}
