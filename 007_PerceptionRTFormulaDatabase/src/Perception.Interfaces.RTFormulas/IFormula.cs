using System.Drawing;

namespace Perception.Interfaces.RTFormulas
{
	/// <summary>
	/// A formula as other parts of the program set it.
	/// </summary>
	public interface IFormula
	{
		void SetName(string name);
		string GetName();
		void SetExpression(string expression);
		string GetExpression();
		void SetScalarValue(double value);
		void SetFormulaProperties(string units, bool storage, Color color, double? span);
		void SetFormulaProperties(string units, bool storage, Color color, double? lowerValue, double? upperValue);
	}
}
