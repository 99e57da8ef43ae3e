namespace Perception.Interfaces
{
	/// <summary>
	/// A problem a part of the program reports, e.g. a mainframe whose formulas don't deploy.
	/// </summary>
	public interface IProblem
	{
		ProblemType Type { get; }

		IProblemProvider Provider { get; }

		string Description { get; }
	}

	public enum ProblemType
	{
		Warning,
		Critical,
	}

	public enum ProblemProviderType
	{
		RTFormulas,
	}

	public delegate void ProblemDelegate(IProblemProvider provider, IProblem problem);

	public delegate void ProblemProviderNameDelegate(IProblemProvider provider, string oldName, string newName);
}
