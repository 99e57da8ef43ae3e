namespace Perception.FormulaDatabase.Support
{
	/// <summary>
	/// Where a formula error comes from.
	/// </summary>
	public enum ErrorType
	{
		GENERIC = 0,
		Parser,
		RTFDBParser,
		INVALID_IDENTIFIER,
		INVALID_ARGUMENT,
		UNDEFINED_ARGUMENT,
		OperandCount,
		FunctionError,
		FuncElem_Function,
		Exec,
		User,
		DeploymentError,
		Limit_WillBeRestricted,
	}
}
