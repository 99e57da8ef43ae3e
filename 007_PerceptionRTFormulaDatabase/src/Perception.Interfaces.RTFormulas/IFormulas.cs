namespace Perception.Interfaces.RTFormulas
{
	/// <summary>
	/// A formula sheet as other parts of the program use it.
	/// </summary>
	public interface IFormulas
	{
		IFormula GetFormulaByName(string name);

		/// <summary>The formula of this name if it is on line 1..maxIndex.</summary>
		IFormula GetFormulaByName(string name, int maxIndex);
	}
}
