/*
 * Describes the seven-parameter "DQ0Transformation" formula function and builds its channel.
 * DQ0TransformationInfo declares four synchronous-sample parameters followed by three scalar ones,
 * of which the first five are required. The result is always synchronous samples. CreateRTFunction
 * checks the operand count and then each operand's kind, and only if all pass does it create a
 * DQ0TransformationFunction. That class's only own member picks the cDQ0Transformation operation;
 * the rest comes from RTFunctionBase.
 */
using Perception.FormulaDatabase.Functions;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
	/// <summary>
	/// Tags the function with the DQ0 transformation license option.
	/// </summary>
	[FunctionLicense(FunctionLicenseAttribute.FunctionLicenseOption.cFunctionLicense_DQ0Transformation)]
	public class DQ0TransformationInfo : IRTFunctionInfo
	{
		#region IRTFunctionInfo Members

		public string Name => "DQ0Transformation";
		public string Description => Resources.IDSDescriptionDQ0Transformation;

		/// <summary>
		/// Indices line up with ParameterNames and ParameterDescriptions. Indices 0 to 3 accept
		/// only synchronous samples, and indices 4 to 6 accept only scalars.
		/// </summary>
		public RTFunctionInputParameterType[] ParameterTypes => new[]
		{
			RTFunctionInputParameterType.SyncSamples, RTFunctionInputParameterType.SyncSamples,
			RTFunctionInputParameterType.SyncSamples, RTFunctionInputParameterType.SyncSamples,
			RTFunctionInputParameterType.Scalar, RTFunctionInputParameterType.Scalar,
			RTFunctionInputParameterType.Scalar
		};

		public RTFunctionOutputParameterType ResultValueType => RTFunctionOutputParameterType.SyncSamples;

		public string[] ParameterDescriptions => new[]
		{
			Resources.IDSParamPhase1Input, Resources.IDSParamPhase2Input, Resources.IDSParamPhase3Input,
			Resources.IDSParamDQ0ReferenceAngle, Resources.IDSParamDQ0Component, Resources.IDSParamSpaceVectorTransformation,
			Resources.IDSParamOrientationRule
		};

		/// <summary>
		/// Five operands are required, so indices 5 and 6 are optional and the accepted count runs
		/// from 5 to 7.
		/// </summary>
		public int MinimumParameterCount => 5;

		public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name,
			RTParseStackItem[] operands, out ErrorInfo errorInfo)
		{
			RTFDBChannelBase function = null;
			errorInfo = null;
			if (operands == null)
			{
				// Here the null-array message uses MinimumParameterCount, which is 5, as the
				// expected count.
				var errorString = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, MinimumParameterCount, 0);
				errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Exec, errorString);
			}
			else if (operands.Length < MinimumParameterCount)
			{
				var errorString = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
					Name, MinimumParameterCount, operands.Length);
				errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Exec, errorString);
			}
			else if (operands.Length > ParameterNames.Length)
			{
				var errorString = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH,
					Name, ParameterNames.Length, operands.Length);
				errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Exec, errorString);
			}
			else
			{
				for (var i = 0; i < operands.Length; ++i)
				{
					// at this stage, in spite of the check above, there may still be 'null' entries
					// in the operand list, that's the way 'optional' parameters are handed over.
					// Of course, 'null' entries for mandatory entries are not accepted
					if (i + 1 > MinimumParameterCount && operands[i] == null)
						continue;

					errorInfo = InputParameterHelper.CheckParameter(operands[i], ParameterTypes[i], ParameterNames[i], Name);

					if (errorInfo != null)
						break;
				}
			}

			// A failed check leaves errorInfo set and returns null without creating a channel.
			if (errorInfo == null)
				function = new DQ0TransformationFunction(mf, channel, operands, this);
			return function;
		}

		public string Category => Resources.IDSCategoryeDrive;
		/// <summary>
		/// The example text receives the function name and the lowercased parameter names at
		/// indices 3, 5 and 6.
		/// </summary>
		public string Example => string.Format(Resources.IDSExampleDQ0Transformation, Name, ParameterNames[3]?.ToLower(),
			ParameterNames[5]?.ToLower(), ParameterNames[6]?.ToLower());

		public string[] ParameterNames => new[]
		{
			Resources.IDSParamNamePhase1, Resources.IDSParamNamePhase2, Resources.IDSParamNamePhase3,
			Resources.IDSParamNameReferenceAngle, Resources.IDSParamNameComponent, Resources.IDSParamNameTransformation,
			Resources.IDSParamNameOrientationRule
		};

		#endregion
	}

	public class DQ0TransformationFunction : RTFunctionBase
	{
		internal DQ0TransformationFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands,
			IRTFunctionInfo functionInfo) :
			base(mf, channel, operands, functionInfo)
		{
		}

		protected override CtrlRTFormulaDBOperation Operation => CtrlRTFormulaDBOperation.cDQ0Transformation;
	}
}
