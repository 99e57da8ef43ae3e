/*
 * Describes one real-time function: its parameter names, types and descriptions, how many
 * parameters are required, and its result type. CreateRTFunction builds the channel for parsed
 * operands and reports any problem through errorInfo. Both enums are flag sets with power-of-two
 * members, so several types can be combined in one value.
 */
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.ParseStackItems;

namespace Perception.RTFormulaDatabase.Functions
{
	/// <summary>
	/// Describes a real-time function
	/// </summary>
	public interface IRTFunctionInfo
	{
		string Name { get; }

		string Description { get; }

		RTFunctionInputParameterType[] ParameterTypes { get; }

		RTFunctionOutputParameterType ResultValueType { get; }

		string[] ParameterDescriptions { get; }

		/// <summary>
		/// Parameters at an index of this count or more are optional, and the description builder
		/// brackets them.
		/// </summary>
		int MinimumParameterCount { get; }

		/// <summary>
		/// Creates the function channel
		/// </summary>
		RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo);

		string Category { get; }

		string Example { get; }

		string[] ParameterNames { get; }
	}

	/// <summary>
	/// Types of input parameters
	/// </summary>
	[System.Flags]
	public enum RTFunctionInputParameterType
	{
		/// <summary>
		/// Unknown is the empty flag set; a combined value such as Scalar | SyncSamples equals 17.
		/// </summary>
		Unknown = 0,
		Scalar = 1,
		SyncAnalogInput = 2,
		TcAngle = 4,
		SyncEventInput = 8,
		SyncSamples = 16,
		AsyncSamples = 32,
		Cycles = 64,
		FilteredSyncAnalogInput = 128,
	}

	/// <summary>
	/// Types of output parameters
	/// </summary>
	[System.Flags]
	public enum RTFunctionOutputParameterType
	{
		Unknown = 0,
		SyncSamples = 1,
		AsyncSamples = 2,
		Scalar = 4,
		Cycles = 8,
		FilteredSyncAnalogSamples = 16,
		Spectrum = 32,
	}
}
