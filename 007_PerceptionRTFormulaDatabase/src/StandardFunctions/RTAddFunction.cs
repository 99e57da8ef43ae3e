/*
 * Formula channel for the Add function. It only supplies the Add operation code; everything else
 * is left to RTFunctionBase.
 */
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
	public class RTAddFunction : RTFunctionBase
	{
		/// <summary>
		/// Built only by RTAddFunctionInfo.CreateRTFunction, after it has checked that there are
		/// exactly two operands and that their types are valid.
		/// </summary>
		internal RTAddFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
			: base(mf, channel, operands, functionInfo)
		{
		}

		protected override CtrlRTFormulaDBOperation Operation
		{
			get { return CtrlRTFormulaDBOperation.Add; }
		}
	}
}
