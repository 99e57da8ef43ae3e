using System;

namespace Perception.FormulaDatabase.Functions
{
	/// <summary>
	/// Marks a function (or a function assembly) that is only loaded when the security key allows the option.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class FunctionLicenseAttribute : Attribute
	{
		/// <summary>
		/// Key options that license functions.
		/// </summary>
		[Flags]
		public enum FunctionLicenseOption
		{
			Normal = 0x100000,
			Basic = 0x200000,
			Professional = 0x400000,
			Expert = 0x800000,
			cFunctionLicense_DQ0Transformation = 0x1000000,
		}

		public FunctionLicenseAttribute(FunctionLicenseOption requiredOption)
		{
			RequiredOption = requiredOption;
		}

		public FunctionLicenseOption RequiredOption { get; private set; }
	}
}
