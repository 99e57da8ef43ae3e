namespace Perception.FormulaDatabase.Support
{
	/// <summary>
	/// Severity of a formula error. The parser's names for an error are one value.
	/// </summary>
	public enum ErrorStatus
	{
		None = 0,
		Warning = 1,
		Error = 2,
		ERROR = Error,
		FORMULA_SYNTAX_ERROR = Error,
		FORMULA_SOURCE_ERROR = Error,
		Functionelement_invalid = Error,
	}
}
