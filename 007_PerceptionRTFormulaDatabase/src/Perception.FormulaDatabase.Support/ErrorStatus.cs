namespace Perception.FormulaDatabase.Support
{
	/// <summary>
	/// Severity of a formula error. A formula waiting for a source of an argument's name has a status of its own;
	/// the parser's other names for an error are one value.
	/// </summary>
	public enum ErrorStatus
	{
		None = 0,
		Warning = 1,
		Error = 2,
		ERROR = Error,
		FORMULA_SYNTAX_ERROR = Error,
		FORMULA_SOURCE_ERROR = 3,
		Functionelement_invalid = Error,
	}
}
