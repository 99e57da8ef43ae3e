/*
 * Describes the one-argument "Sine" formula function and builds its channel. RTSinFunctionInfo
 * supplies the name, resource texts and the accepted input and output kinds. Its CreateRTFunction
 * checks the operand array and, when no error is found, constructs an RTSinFunction. That channel
 * class only selects the cSin operation code; deployment, operand event wiring and disposal are
 * inherited from RTFunctionBase.
 */
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
	public sealed class RTSinFunctionInfo : IRTFunctionInfo
	{
		#region IRTFunctionInfo Members

		public string Name => "Sine";
		/// <summary>
		/// The first parameter name, lowercased, is inserted into the resource description text.
		/// </summary>
		public string Description => string.Format(Resources.IDSDescriptionSin, ParameterNames[0]?.ToLower());

		/// <summary>
		/// There is one flag entry per parameter. The single input may be a scalar, synchronous
		/// samples or asynchronous samples. A new array is built on each access.
		/// </summary>
		public RTFunctionInputParameterType[] ParameterTypes => new[]
		{
			RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples |
			RTFunctionInputParameterType.AsyncSamples
		};

		public RTFunctionOutputParameterType ResultValueType => RTFunctionOutputParameterType.SyncSamples |
			RTFunctionOutputParameterType.AsyncSamples | RTFunctionOutputParameterType.Scalar;

		public string[] ParameterDescriptions => new[]
		{
			Resources.IDSParamInput
		};

		public int MinimumParameterCount => 1;

		public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name,
			RTParseStackItem[] operands, out ErrorInfo errorInfo)
		{
			RTFDBChannelBase function = null;
			errorInfo = null;
			// The checks run in order and stop at the first error. A non-null errorInfo means no
			// channel is built and null is returned. A null array is reported as one operand
			// expected and zero given.
			if (operands == null)
			{
				var errorString = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, 1, 0);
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

			// This holds only if every operand that was checked passed.
			if (errorInfo == null)
				function = new RTSinFunction(mf, channel, operands, this);
			return function;
		}

		public string Category => Resources.IDSCategoryMath;
		public string Example => string.Format(Resources.IDSExampleSin, Name);

		public string[] ParameterNames => new[]
		{
			Resources.IDSParamNameInput1
		};

		#endregion
	}

	public class RTSinFunction : RTFunctionBase
	{
		internal RTSinFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands,
			IRTFunctionInfo functionInfo) :
			base(mf, channel, operands, functionInfo)
		{
		}

		protected override CtrlRTFormulaDBOperation Operation => CtrlRTFormulaDBOperation.cSin;
	}
}
