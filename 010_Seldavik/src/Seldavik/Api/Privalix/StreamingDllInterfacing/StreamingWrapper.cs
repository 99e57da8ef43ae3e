using Seldavik.Custom.Privalix.StreamingInterfacing;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Seldavik.Api.Common.Exceptions;

namespace Seldavik.Api.Privalix.StreamingDllInterfacing
{
  /// <summary>
  /// This class wraps methods from external streaming DLL.
  /// It should not provide further logic. In addition, it should contain the least functionality needed. 
  /// It should be as transparent as possible. 
  /// </summary>
  [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed. Just taking external definitions")]
  internal class StreamingWrapper
  {
    #region Constants

    // OK
    private const int SUCCESS = 0;

    // Error
    private const int SELDAVIK_STREAM_ERROR = -1;

    // Stopped
    private const int SELDAVIK_STREAM_STOPPED = -2;

    // wrong session id
    private const int SELDAVIK_STREAM_WRONG_ID = -3;

    // wrong session state
    private const int SELDAVIK_STREAM_WRONG_STATE = -4;

    // session streaming is inactive
    private const int SELDAVIK_STREAM_INACTIVE = -5;

    // streaming command is pending
    private const int SELDAVIK_STREAM_CMD_PENDING = -6;

    // streaming command timeout
    private const int SELDAVIK_STREAM_CMD_TIMEOUT = -7;

    // unable to parse streaming command result json
    private const int SELDAVIK_STREAM_CMD_JSONRPC = -8;

    // measuring signal does not exist
    private const int SELDAVIK_STREAM_SIG_NOT_AVAIL = -100;

    // no new data available for measuring signal
    private const int SELDAVIK_STREAM_SIG_DATA_NOT_AVAIL = -101;

    // group block too big for measuring signal
    private const int SELDAVIK_STREAM_SIG_BLOCK_TOO_BIG = -102;

    // group block buffer overrun for measuring signal
    private const int SELDAVIK_STREAM_SIG_BUFFER_OVERRUN = -103;
    #endregion

    #region Streaming support methods (STR.DLL)

    private static void LogResult(int errorCode)
    {
    }

    /// <summary>
    /// Gets the state of the streaming session of a DAQ device.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <returns></returns>
    internal static int GetSessionDeviceState(int sessionID, int devId)
    {
      int result = NativeMethods.SELDAVIK_Stream_GetSessionDeviceState(sessionID, devId);
      LogResult(result);

      if (result < 0 && result != SELDAVIK_STREAM_INACTIVE && result != SELDAVIK_STREAM_STOPPED)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: The streaming state cannot be retrieved for session id {1} and deviceId {2}", result, sessionID, devId));
      }

      return result;
    }

    /// <summary>
    /// Inits the session. 
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    internal static void InitSession(int sessionID)
    {
      int result = NativeMethods.SELDAVIK_Stream_InitSession(sessionID);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: The streaming cannot be initialized for session id  {1}", result, sessionID));
      }
    }

    /// <summary>
    /// Enables the session for sync operations.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    internal static void EnableSessionSynchronizeAsynchronous(int sessionID)
    {
      int result = NativeMethods.SELDAVIK_Stream_EnableSessionSynchronizeAsynchronous(sessionID);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: Enable async-to-sync mode failed for session id {1}", result, sessionID));
      }
    }

    /// <summary>
    /// Stops session.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    internal static void ExitSession(int sessionID)
    {
      int result = NativeMethods.SELDAVIK_Stream_ExitSession(sessionID);
      LogResult(result);

      if (result != SUCCESS)
      {
        Trace.TraceError(string.Format("SELDAVIK_Stream_ExitSession failed with error code {0}", result));
      }
    }

    /// <summary>
    /// Stops streaming.
    /// </summary>
    internal static void Exit()
    {
      int result = NativeMethods.SELDAVIK_Stream_Exit();
      LogResult(result);

      if (result != SUCCESS)
      {
        Trace.TraceError(string.Format("SELDAVIK_Stream_Exit failed with error code {0}", result));
      }
    }

    /// <summary>
    /// Connects the session to a DAQ device.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <param name="ipAddress">The ip address.</param>
    /// <param name="services">The services.</param>
    /// <param name="countServices">The count services.</param>
    /// <param name="timeout">The timeout.</param>
    /// <exception cref="Seldavik.Api.Common.Exceptions.StreamingInitializationFailedException">Streaming error code {0}: The Streaming connection failed for device {1}</exception>
    internal static void ConnectSessionDevice(int sessionID, int devId, string ipAddress, ref NativeMethods.SELDAVIK_Stream_Service[] services, UIntPtr countServices, uint timeout = 0)
    {
      int result = NativeMethods.SELDAVIK_Stream_ConnectSessionDevice(sessionID, devId, ipAddress, services, countServices, timeout);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: The Streaming connection failed for device {1}", result, devId));
      }
    }

    /// <summary>
    /// Disconnects the session from a DAQ device.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    internal static void DisconnectSessionDevice(int sessionID, int devId)
    {
      int result = NativeMethods.SELDAVIK_Stream_DisconnectSessionDevice(sessionID, devId);
      LogResult(result);
      if (result != SUCCESS)
      {
        Trace.TraceError(string.Format("SELDAVIK_Stream_DisconnectSessionDevice for device {1} failed with error code {0}", result, devId));
      }
    }

    /// <summary>
    /// Sets the domain rate by enabling the (old) method of "GroupCount".
    /// Stuff before CS7 allowed repeated packets, which was employed for emulating real domain rates. This method has different packets for every signal with different domain.
    /// For backward compatibility, the default call to SetSessionDeviceLegacyDataRateCalculation is TRUE.
    /// Calling the SetSessionDeviceLegacyDataRateCalculation (without parameter) with false, would only provide the packets mentioned by the stock packet rates. This implements
    /// a new way of getting packets, with very low latency and high throughput (with larger payload, you can reach up to 75 MB/s in very simple setups!).
    /// Also this method of streaming is safe to be used in setups with CS8 and CS7 - the CS8 simply omits the method call
    /// </summary>
    /// <param name="sessionID"></param>
    /// <param name="devId"></param>
    /// <param name="enableLegacyDataRateCalculation"></param>
    internal static void SetSessionDeviceLegacyDataRateCalculation(int sessionID, int devId, bool enableLegacyDataRateCalculation = true)
    {
      int result = NativeMethods.SELDAVIK_Stream_SetSessionDeviceLegacyDataRateCalculation(sessionID, devId, enableLegacyDataRateCalculation);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: Setting the domain rate failed for device {1}", result, devId));
      }
    }

        /// <summary>
        /// Initializes signal in session device group.
        /// </summary>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="devId">The device ID.</param>
        /// <param name="sigId">The index of the signal.</param>
        /// <param name="sigPath">The signal path.</param>
        /// <param name="sampleRate">The sample rate.</param>
        /// <param name="isSampleRateGroupTimeSignal">true: force the signal to be used as domain signal of the sample rate group; the first domain signal of the sample rate group determines the timestamps for all other signals of the sample rate group</param>
        internal static void InitSessionDeviceGroupSignal(int sessionID, int devId, int sigId, string sigPath, double sampleRate, bool isSampleRateGroupTimeSignal)
    {
      int result = NativeMethods.SELDAVIK_Stream_InitSessionDeviceGroupSignal(sessionID, devId, sigId, sigPath, sampleRate, isSampleRateGroupTimeSignal);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: The Sample rate group cannot be initialized for device {1}, signal {2} (is time signal: {3})", result, devId, sigPath, isSampleRateGroupTimeSignal));
      }
    }


        /// <summary>
        /// Makes sure the packet rate is supported.
        /// </summary>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="devId">The device ID.</param>
        /// <param name="packetRate">The domain rate.</param>
        internal static void ChooseSessionDevicePacketRate(int sessionID, int devId, double packetRate)
    {
      int result = NativeMethods.SELDAVIK_Stream_ChooseSessionDevicePacketRate(sessionID, devId, packetRate);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: The packet rate {1} is not supported for device {2}", result, packetRate, devId));
      }
    }

    /// <summary>
    /// Starts a streaming session to a DAQ device.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <param name="trigType">Type of the trig.</param>
    /// <param name="timeout">The timeout.</param>
    internal static void StartSessionDevice(int sessionID, int devId, int trigType, uint timeout = 0)
    {
      int result = NativeMethods.SELDAVIK_Stream_StartSessionDevice(sessionID, devId, trigType, timeout);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}. The streaming session cannot be started for device {1}", result, devId));
      }
    }

    /// <summary>
    /// Stops a streaming session.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="devId">The device id.</param>
    /// <returns>result</returns>
    internal static bool StopSessionDevice(int sessionId, int devId)
    {
      int result = NativeMethods.SELDAVIK_Stream_StopSessionDevice(sessionId, devId);
      LogResult(result);

      if (result != SUCCESS)
      {
        Trace.TraceError(string.Format("SELDAVIK_Stream_StopSessionDevice for device {1} failed with error code {0}", result, devId));
      }

      return result == SUCCESS;
    }

    /// <summary>
    /// Gets the signal paths list.
    /// </summary>
    /// <param name="signalList">The signal list.</param>
    /// <param name="maxSignals">The max signals.</param>
    /// <param name="numValuesRead">The num values read.</param>
    /// <exception cref="Seldavik.Api.Common.Exceptions.StreamingInitializationFailedException">Streaming error code {0}: SELDAVIK_Stream_ReadSignalsList</exception>
    internal static void ReadSignalsList(NativeMethods.SELDAVIK_Stream_Signal[] signalList, ref UIntPtr maxSignals, out UIntPtr numValuesRead)
    {
      int result = NativeMethods.SELDAVIK_Stream_ReadSignalsList(signalList, ref maxSignals, out numValuesRead);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: SELDAVIK_Stream_ReadSignalsList", result));
      }
    }

    /// <summary>
    /// Gets the signal path list.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <param name="signalPathList">The signal list.</param>
    /// <param name="maxSignalPaths">The max signals.</param>
    /// <param name="numValuesRead">The num values read.</param>
    /// <exception cref="Seldavik.Api.Common.Exceptions.StreamingInitializationFailedException">Streaming error code {0}: GetSignalPathList for device {1}</exception>
    internal static void ReadSessionDeviceSignalPathsList(int sessionID, int devId, NativeMethods.SELDAVIK_Stream_Path[] signalPathList, ref UIntPtr maxSignalPaths, out UIntPtr numValuesRead)
    {
      int result = NativeMethods.SELDAVIK_Stream_ReadSessionDeviceSignalPathsList(sessionID, devId, signalPathList, ref maxSignalPaths, out numValuesRead);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInitializationFailedException(string.Format("Streaming error code {0}: GetSignalPathList for device {1}", result, devId));
      }
    }

    /// <summary>
    /// Reads the measurements of a signal that arrived since the last read.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <param name="sigId">The index of the signal.</param>
    /// <param name="values">The values.</param>
    /// <param name="requestedNumValues">The number of values requested.</param>
    /// <param name="numValuesRead">The number of values read.</param>
    /// <exception cref="Seldavik.Api.Common.Exceptions.StreamingInvalidDataException">Streaming error code {0}: The measurements cannot be read for device {1}, signal {2}</exception>
    internal static void ReadSessionDeviceSignalMeasurements(int sessionID, int devId, int sigId, double[] values, uint requestedNumValues, out uint numValuesRead)
    {
      int result = NativeMethods.SELDAVIK_Stream_ReadSessionDeviceSignalMeasurements(sessionID, devId, sigId, values, requestedNumValues, out numValuesRead);
      LogResult(result);

      if (result != SUCCESS)
      {
        throw new StreamingInvalidDataException(string.Format("Streaming error code {0}: The measurements cannot be read for device {1}, signal {2}", result, devId, sigId));
      }
    }

    /// <summary>
    /// Returns the last streaming errors text.
    /// </summary>
    /// <param name="sessionID">The session ID.</param>
    /// <param name="devId">The device ID.</param>
    /// <returns></returns>
    /// <exception cref="Seldavik.Api.Common.Exceptions.StreamingInvalidDataException">Streaming error code {0}: The last error text for streaming errors cannot be retrieved for device {1}</exception>
    internal static string GetLastErrorText(int sessionID, int devId)
    {
      NativeMethods.SELDAVIK_Stream_Error error;
      int result = NativeMethods.SELDAVIK_Stream_ReadSessionDeviceErrorInfo(sessionID, devId, out error);

      if (result != SUCCESS)
      {
        throw new StreamingInvalidDataException(string.Format("Streaming error code {0}: The last error text for streaming errors cannot be retrieved for device {1}", result, devId));
      }

      return error.Message;
    }

    #endregion Streaming support methods (STR.DLL)
  }
}
