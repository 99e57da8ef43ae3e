using Perception.Common;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using System;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
  /// <summary>
  /// Real time cycle total harmonic distortion function info.
  /// </summary>
  public sealed class RTCycleTHDInfo : IRTFunctionInfo
  {
    #region IRTFunctionInfo Members

    /// <summary>
    /// Gets the name of the real time function.
    /// </summary>
    /// <value>The name of the real time function.</value>
    public string Name
    {
      get
      {
        return "CycleTHD";
      }
    }

    /// <summary>
    /// Gets the description of the function.
    /// </summary>
    /// <value>The description of the function.</value>
    public string Description
    {
      get
      {
        return String.Format(Resources.IDSDescriptionCycleTHD, this.ParameterNames[0]?.ToLower(), this.ParameterNames[1]?.ToLower());
      }
    }

    /// <summary>
    /// Gets the parameter types of the real time function.
    /// </summary>
    /// <value>The parameter types of the real time function.</value>
    public RTFunctionInputParameterType[] ParameterTypes
    {
      get
      {
        return new RTFunctionInputParameterType[] { RTFunctionInputParameterType.SyncSamples, RTFunctionInputParameterType.Cycles, RTFunctionInputParameterType.Scalar };
      }
    }

    /// <summary>
    /// Gets the output data type of the result of the formula.
    /// </summary>
    /// <value>The output data type of the result of the formula.</value>
    public RTFunctionOutputParameterType ResultValueType
    {
      get
      {
        return RTFunctionOutputParameterType.AsyncSamples;
      }
    }

    /// <summary>
    /// Gets the function parameter description.
    /// </summary>
    /// <value>The function parameter description.</value>
    public string[] ParameterDescriptions
    {
      get
      {
        return new string[] { Resources.IDSParamInput, Resources.IDSParamCycleSource, Resources.IDSParamMinCycleFrequency };
      }
    }

    /// <summary>
    /// Gets the minimum number of parameters required by this function.
    /// </summary>
    /// <value>The minimum parameter count.</value>
    public int MinimumParameterCount
    {
      get
      {
        return 3;
      }
    }

    /// <summary>
    /// Creates the RT function.
    /// </summary>
    /// <param name="mf">The mf.</param>
    /// <param name="channel">The channel.</param>
    /// <param name="lineNr">Nr in the functions string (1 if there is only one definition).</param>
    /// <param name="name">The name.</param>
    /// <param name="operands">The operands.</param>
    /// <param name="errorInfo">The error info.</param>
    /// <returns></returns>
    public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
    {
      RTFDBChannelBase rtF = null;
      errorInfo = null;

      if (operands == null)
      {
        string error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, this.Name, this.MinimumParameterCount, 0);
        errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.RTFDBParser, error);
      }
      else if (operands.Length < this.MinimumParameterCount)
      {
          string error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, this.Name, this.MinimumParameterCount, operands.Length);
          errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.RTFDBParser, error);
      }
      else if (operands.Length > this.ParameterNames.Length)
      {
          string error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH, this.Name, this.ParameterNames.Length, operands.Length);
          errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.RTFDBParser, error);
      }
      else
        {
            for (int i = 0; i < operands.Length; ++i)
            {
                if (((i + 1) <= this.MinimumParameterCount) || (operands[i] != null))
                {
                    errorInfo = InputParameterHelper.CheckParameter(operands[i], this.ParameterTypes[i], this.ParameterNames[i], this.Name);
                    if (errorInfo != null)
                        break;
                }
            }
        }

      if (errorInfo == null)
      {
        rtF = new RTCycleTHD(mf, channel, operands, this);
      }

      return rtF;
    }

    /// <summary>
    /// Gets the category of this function.
    /// </summary>
    /// <value>The category.</value>
    public string Category
    {
      get
      {
        return Resources.IDSCategoryCycle;
      }
    }

    /// <summary>
    /// Gets the example.
    /// </summary>
    /// <value>The example.</value>
    public string Example
    {
      get
      {
        return String.Format(Resources.IDSExampleCycleTHD, this.Name, this.ParameterNames[1]?.ToLower());
      }
    }

    /// <summary>
    /// Gets the function parameter names.
    /// </summary>
    /// <value>The function parameter names.</value>
    public string[] ParameterNames
    {
      get
      {
        return new string[] { Resources.IDSParamNameInput1, Resources.IDSParamNameCycleDetectSignal, Resources.IDSParamNameMinCycleFrequency };
      }
    }

    #endregion
  }

  /// <summary>
  /// Real time function: Cycle total harmonic distortion function
  /// </summary>
  public class RTCycleTHD : RTFunctionBase
  {
    internal RTCycleTHD(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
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
      get { return CtrlRTFormulaDBOperation.rtCycleTHD; }
    }

    #endregion
  }
}
