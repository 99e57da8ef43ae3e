namespace Perception.Interfaces
{
	/// <summary>
	/// Holds problem providers and passes their problems up.
	/// </summary>
	public interface IProblemProviderOwner
	{
		void AddChildProblemProvider(IProblemProvider provider);

		void FireProblemAdded(IProblemProvider provider, IProblem problem);

		void FireProblemRemoved(IProblemProvider provider, IProblem problem);

		void FireAggregateProblemAdded(IProblemProvider provider, IProblem problem);

		void FireAggregateProblemRemoved(IProblemProvider provider, IProblem problem);
	}
}
