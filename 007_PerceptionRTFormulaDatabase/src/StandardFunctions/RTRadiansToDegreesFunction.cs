/*
 * Describes the one-argument "RadiansToDegrees" formula function and builds its channel. Every
 * metadata member is an explicit IRTFunctionInfo implementation, so it can be reached only through
 * that interface. The private Name backs both the interface name and the example text. Operand
 * validation is left to InputParameterHelper.CheckFixedArguments, and on success an
 * RTRadiansToDegrees channel carrying the cRadiansToDegrees operation is created.
 */
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
    public sealed class RTRadiansToDegreesFunctionInfo : IRTFunctionInfo
	{
		#region IRTFunctionInfo Members

		string IRTFunctionInfo.Category => Resources.IDSCategoryMath;

        /// <summary>
        /// ParameterNames is an explicit interface member, so the cast is needed to read it from
        /// inside the class.
        /// </summary>
        string IRTFunctionInfo.Description => string.Format(Resources.IDSDescriptionRadiansToDegrees,
            ((IRTFunctionInfo)this).ParameterNames[0]?.ToLower());

        string IRTFunctionInfo.Example => string.Format(Resources.IDSExampleRadiansToDegrees, Name);

        int IRTFunctionInfo.MinimumParameterCount => 1;

        private string Name => "RadiansToDegrees";

        string IRTFunctionInfo.Name => Name;

        string[] IRTFunctionInfo.ParameterDescriptions => new[]
		{
			Resources.IDSParamInput
		};

		string[] IRTFunctionInfo.ParameterNames => new[]
		{
			Resources.IDSParamNameInput1
		};

		RTFunctionInputParameterType[] IRTFunctionInfo.ParameterTypes => new[]
		{
			RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples |
			RTFunctionInputParameterType.AsyncSamples
		};

		RTFunctionOutputParameterType IRTFunctionInfo.ResultValueType =>
			RTFunctionOutputParameterType.SyncSamples | RTFunctionOutputParameterType.AsyncSamples |
			RTFunctionOutputParameterType.Scalar;

		RTFDBChannelBase IRTFunctionInfo.CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr,
			string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
		{
			RTFDBChannelBase function = null;
			// A non-null error from the shared check means null is returned and no channel is
			// constructed.
			errorInfo = InputParameterHelper.CheckFixedArguments(this, Name, operands);
			if (errorInfo == null)
				function = new RTRadiansToDegrees(mf, channel, operands, this);
			return function;
		}
		#endregion
	}

	/// <summary>
	/// This class is internal, so callers see it only as the RTFDBChannelBase that CreateRTFunction
	/// returns.
	/// </summary>
	internal class RTRadiansToDegrees : RTFunctionBase
	{
		internal RTRadiansToDegrees(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands,
			IRTFunctionInfo functionInfo) :
			base(mf, channel, operands, functionInfo)
		{
		}

		protected override CtrlRTFormulaDBOperation Operation => CtrlRTFormulaDBOperation.cRadiansToDegrees;
	}
}
