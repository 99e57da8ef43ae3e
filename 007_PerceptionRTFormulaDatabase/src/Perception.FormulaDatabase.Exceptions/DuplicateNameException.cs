using System;

namespace Perception.FormulaDatabase.Exceptions
{
	/// <summary>
	/// A formula name that another formula of the sheet has already.
	/// </summary>
	[Serializable]
	public class DuplicateNameException : Exception
	{
		public DuplicateNameException()
			: base("A formula with this name already exists.")
		{
		}
	}
}
