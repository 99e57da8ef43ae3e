/*
 * Declares the P/Invoke entry points of the SELDAVIK_Streaming_Common library, together with the
 * sequential, ANSI-marshalled structs passed to them. Calls are keyed by a session id and, for
 * device operations, a device id. Most entry points return an int status code, while the group
 * minimum measurements call returns a count. StreamingManager builds the service, path and signal
 * structs declared here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Seldavik.Api.Common.Core.DllInterfacing;

namespace Seldavik.Custom.Privalix.StreamingInterfacing
{
    [ExcludeFromCodeCoverage]
    internal abstract class NativeMethods
    {
        #region Constants

        /// <summary>
        /// Fixed character capacity of the inline service type buffer; ByValTStr reserves this many
        /// characters, including the terminator.
        /// </summary>
        private const int SERV_TYPE_LEN = 16;

        /// <summary>
        /// Inline buffer size of the message text in SELDAVIK_Stream_Error.
        /// </summary>
        private const int ERR_MSG_LEN = 128;

        /// <summary>
        /// Inline buffer size for both signal path and unit text; a longer string is truncated when
        /// marshalled.
        /// </summary>
        private const int SIGNAL_PATH_LEN = 128;

        /// <summary>
        /// No extension is given, so the loader appends the platform default when it resolves the
        /// library on first call.
        /// </summary>
        private const string STREAMING_DLL_NAME = "SELDAVIK_Streaming_Common";

        #endregion

        #region External Native Methods

        /// <summary>
        /// Each import binds to the exact exported name through EntryPoint, and the Int32 session
        /// id selects the session the call acts on.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_InitSession")]
        internal static extern Int32 SELDAVIK_Stream_InitSession([In]Int32 sessionID);

        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ExitSession")]
        internal static extern int SELDAVIK_Stream_ExitSession([In]Int32 sessionID);

        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_Exit")]
        internal static extern int SELDAVIK_Stream_Exit();
                
        /// <summary>
        /// services is marked [In, Out] so native code may write back into the array, and
        /// countServices passes its length as a pointer-sized value. CharSet.Ansi marshals
        /// ipAddress as a narrow string.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ConnectSessionDevice", CharSet=CharSet.Ansi)]
        internal static extern int SELDAVIK_Stream_ConnectSessionDevice([In]Int32 sessionID, [In]Int32 devId, [In]string ipAddress, [In, Out]SELDAVIK_Stream_Service[] services, [In]UIntPtr countServices, [In]UInt32 timeout = 0);

        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_DisconnectSessionDevice")]
        internal static extern int SELDAVIK_Stream_DisconnectSessionDevice([In]Int32 sessionID, [In]Int32 devId);

        /// <summary>
        /// StreamingManager passes trigger type 0 and its caller's timeout, which defaults to 0.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_StartSessionDevice")]
        internal static extern int SELDAVIK_Stream_StartSessionDevice([In]Int32 sessionID, [In]Int32 devId, [In]Int32 trigType, [In]UInt32 timeout = 0);

        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_StopSessionDevice")]
        internal static extern int SELDAVIK_Stream_StopSessionDevice([In]Int32 sessionID, [In]Int32 devId);

        /// <summary>
        /// Returns the state as a plain int: StreamingManager treats 0 as initialized and 2 as
        /// running.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_GetSessionDeviceState")]
        internal static extern int SELDAVIK_Stream_GetSessionDeviceState([In]Int32 sessionID, [In]Int32 devId);

        /// <summary>
        /// The message is read back from a 128-character inline buffer.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ReadSessionDeviceErrorInfo")]
        internal static extern int SELDAVIK_Stream_ReadSessionDeviceErrorInfo([In]Int32 sessionID, [In]Int32 devId, out SELDAVIK_Stream_Error errorInfo);

        /// <summary>
        /// StreamingManager passes its fetching interval divided by 1000 as packetRate.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ChooseSessionDevicePacketRate")]
        internal static extern int SELDAVIK_Stream_ChooseSessionDevicePacketRate([In]Int32 sessionID, [In]Int32 devId, [In]double packetRate);

        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_EnableSessionSynchronizeAsynchronous")]
        internal static extern int SELDAVIK_Stream_EnableSessionSynchronizeAsynchronous([In]Int32 sessionID);

        /// <summary>
        /// The flag defaults to true, and StreamingManager passes true only for devices in the
        /// signal data rate domain.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_SetSessionDeviceLegacyDataRateCalculation")]
        internal static extern int SELDAVIK_Stream_SetSessionDeviceLegacyDataRateCalculation([In]Int32 sessionID, [In]Int32 devId, [In]bool enableLegacyDataRateCalculation = true);

        /// <summary>
        /// No CharSet is given here, so sigPath uses the default ANSI string marshalling.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_InitSessionDeviceGroupSignal")]
        internal static extern int SELDAVIK_Stream_InitSessionDeviceGroupSignal([In]Int32 sessionID, [In]Int32 devId, [In]Int32 sigId, [In]string sigPath, [In]double sampleRate, [In]bool isSampleRateGroupTimeSignal);

        /// <summary>
        /// Returns a UInt32 count directly rather than a status code.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_GetSessionDeviceGroupMinMeasurements")]
        internal static extern UInt32 SELDAVIK_Stream_GetSessionDeviceGroupMinMeasurements([In]Int32 sessionID, [In]Int32 devId, [In]double sampleRate);

        /// <summary>
        /// values is [Out] only, and numValuesRead reports how many entries were written.
        /// StreamingManager caps requestedNumValues at values.Length and 200000.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ReadSessionDeviceSignalMeasurements")]
        internal static extern int SELDAVIK_Stream_ReadSessionDeviceSignalMeasurements([In]Int32 sessionID, [In]Int32 devId, [In]Int32 sigId, [Out]double[] values, [In]UInt32 requestedNumValues, out UInt32 numValuesRead, [In]UInt32 startOffset = 0);
       
        /// <summary>
        /// StreamingManager calls this twice: first with a null array and a zero maximum to learn
        /// the count, then with an array of exactly that size.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ReadSessionDeviceSignalPathsList")]
        internal static extern int SELDAVIK_Stream_ReadSessionDeviceSignalPathsList([In]Int32 sessionID, [In]Int32 devId, [Out]SELDAVIK_Stream_Path[] signalPathList, ref UIntPtr maxSignalPaths, out UIntPtr numValuesRead);
        
        /// <summary>
        /// Used in the same two-call pattern; after the second call StreamingManager reads the
        /// paths, actual sample rates and units.
        /// </summary>
        [DllImport(STREAMING_DLL_NAME, EntryPoint = "SELDAVIK_Stream_ReadSignalsList")]
        internal static extern int SELDAVIK_Stream_ReadSignalsList([Out]SELDAVIK_Stream_Signal[] signalList, ref UIntPtr maxSignals, out UIntPtr numValuesRead);

        #endregion

        #region Embedded Types

        /// <summary>
        /// Field order and sizes form the native contract: three Int32 ids, an inline path, two
        /// doubles, then an inline unit. Reordering the fields breaks marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct SELDAVIK_Stream_Signal
        {
            /// <summary>
            /// Sets every field in declaration order, so one expression can build an array entry.
            /// </summary>
            public SELDAVIK_Stream_Signal(int sesId, int devId, int sigId, string sigPath, double setpointSampleRateFreq, double actualSampleRateFreq, string sigUnit)
            {
                this.SesId = sesId;
                this.DevId = devId;
                this.SigId = sigId;
                this.SigPath = sigPath;
                this.SetpointSampleRateFreq = setpointSampleRateFreq;
                this.ActualSampleRateFreq = actualSampleRateFreq;
                this.SigUnit = sigUnit;
            }
            public Int32 SesId;
            public Int32 DevId;
            public Int32 SigId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SIGNAL_PATH_LEN)]
            public string SigPath;
            public double SetpointSampleRateFreq;
            public double ActualSampleRateFreq;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SIGNAL_PATH_LEN)]
            public string SigUnit;
        };

        /// <summary>
        /// One network service for ConnectSessionDevice, made of a type text in a 16-character
        /// inline buffer and a 16-bit port.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct SELDAVIK_Stream_Service
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERV_TYPE_LEN)]
            public String Type;
            /// <summary>
            /// The (ushort) cast in StreamingManager keeps only the low 16 bits of any larger port
            /// value.
            /// </summary>
            public UInt16 Port;
        };

        /// <summary>
        /// An Int32 code followed by a 128-character inline message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct SELDAVIK_Stream_Error
        {
            public Int32 Code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.ERR_MSG_LEN)]
            public String Message;
        };

        /// <summary>
        /// Wraps one inline path so that an array of paths marshals as fixed-size records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct SELDAVIK_Stream_Path
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.SIGNAL_PATH_LEN)]
            public string SigPath;
        }
        #endregion
    }
}
