using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using System;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
  /// <summary>
  /// Real time cycle area function info.
  /// </summary>
  public sealed class RTCycleAreaInfo : RTCycleParamBaseInfo
  {
    internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands)
    {
        return new RTCycleArea(mf, channel, operands, this);
    }

        #region Overridden Properties

        /// <summary>
        /// Gets the name of the real time function.
        /// </summary>
        /// <value>The name of the real time function.</value>
        public override string Name
        {
            get
            {
                return "CycleArea";
            }
        }

    /// <summary>
    /// Gets the description of the function.
    /// </summary>
    /// <value>The description of the function.</value>
    public override string Description
    {
      get
      {
        return String.Format(Resources.IDSDescriptionCycleArea, this.ParameterNames[0]?.ToLower(), this.ParameterNames[1]?.ToLower());
      }
    }

    /// <summary>
    /// Gets the example.
    /// </summary>
    /// <value>The example.</value>
    public override string Example
    {
      get
      {
        return String.Format(Resources.IDSExampleCycleArea, this.Name, this.ParameterNames[1]?.ToLower());
      }
    }

    #endregion
  }

  /// <summary>
  /// Real time function: Cycle area function
  /// </summary>
  public class RTCycleArea : RTFunctionBase
  {
    internal RTCycleArea(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
      : base(mf, channel, operands, functionInfo)
    {
      return;
    }

    #region Overridden Properties

    /// <summary>
    /// Gets the formula operation.
    /// </summary>
    /// <value>The formula operation.</value>
    protected override CtrlRTFormulaDBOperation Operation
    {
      get { return CtrlRTFormulaDBOperation.rtCycleArea; }
    }

    #endregion
  }
}
