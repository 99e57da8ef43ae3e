using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using System;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
  /// <summary>
  /// Real time cycle energy function info.
  /// </summary>
  public sealed class RTCycleEnergyInfo : RTCycleParamBaseInfo
  {
    internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands)
    {
      return new RTCycleEnergy(mf, channel, operands, this);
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
                return "CycleEnergy";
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
        return String.Format(Resources.IDSDescriptionCycleEnergy, this.ParameterNames[0]?.ToLower(), this.ParameterNames[1]?.ToLower());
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
        return String.Format(Resources.IDSExampleCycleEnergy, this.Name, this.ParameterNames[1]?.ToLower());
      }
    }

    #endregion
  }

  /// <summary>
  /// Real time function: Cycle energy function
  /// </summary>
  public class RTCycleEnergy : RTFunctionBase
  {
    internal RTCycleEnergy(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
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
      get { return CtrlRTFormulaDBOperation.rtCycleEnergy; }
    }

    #endregion
  }
}
