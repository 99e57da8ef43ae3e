using Perception.ILO.Engine;
using Perception.FormulaDatabase.Support;
using Perception.Interfaces.RTFormulas;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
	/// <summary>
	/// Gets the square root of the value.
	/// </summary>
	public class RTSqrtFunction : RTFunctionBase
	{
        #region construction

		/// <summary>
		/// Inits the square root function
		/// </summary>
        internal RTSqrtFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo)
		{
		}

	    #endregion construction

        /// <summary>
        /// Used by the channel to distinguish between different calculation types within the engine.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.Sqrt; }
        }
	}
}
