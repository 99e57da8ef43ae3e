/*
 * Exception types for variable handling: a duplicate variable name, a variable requested with the
 * wrong type, and an input that is not available. Each keeps the offending name or types in
 * properties besides the message.
 */
using System;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	public class VariableExistsException : Exception
	{
		public VariableExistsException(string variableName)
			: base(string.Format("Variable {0} already exists", variableName))
		{
			VariableName = variableName;
		}
		public string VariableName { get; private set; }
	}
	public class VariableTypeMismatchException : Exception
	{
		/// <summary>
		/// Both types must be non-null, because their ToString results go into the message.
		/// </summary>
		public VariableTypeMismatchException(string name, Type requested, Type actual)
			: base(string.Format("{0}: Type Mismatch, requested type: {1}, actual: {2}", name, requested.ToString(), actual.ToString()))
		{
			Requested = requested;
			Actual = actual;
		}

		public Type Requested { get; private set; }
		public Type Actual { get; private set; }
	}
	public class InputNotAvailableException : Exception
	{
		public InputNotAvailableException(string name)
			: base(name + ": Input not available")
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
