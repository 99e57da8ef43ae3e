using System;
using System.IO;
using Perception.Win32;

namespace Perception
{
	/// <summary>
	/// Possible errors reading license information
	/// </summary>
	internal enum KeyError
	{
		/// <summary>
		/// No error encountered
		/// </summary>
		NoError = 0x00,

		/// <summary>
		/// General error. Get status for more information.
		/// </summary>
		Status = 0x01,

		/// <summary>
		/// The license is expired
		/// </summary>
		Expired = 0x02
	}
	
	/// <summary>
	/// Possible functions supported in the key
	/// </summary>
	internal enum KeyFunc
	{
		/// <summary>
		/// Initialize key 
		/// </summary>
		Init = 0x01,

		/// <summary>
		/// Exit key
		/// </summary>
		Exit = 0x02,

		/// <summary>
		/// Get program data 
		/// This is used internally by Perception
		/// </summary>
		Data = 0x03,

		/// <summary>
		/// Access the key over the network
		/// </summary>
		Network = 0x04,

		/// <summary>
		/// Update the key
		/// </summary>
		UpdateKey = 0x05,

		/// <summary>
		/// Shut down the key
		/// </summary>
		ShutDown = 0x06,

		/// <summary>
		/// Write data to the key
		/// </summary>
		WriteData = 0x07,

		/// <summary>
		/// Read data from the key
		/// </summary>
		ReadData = 0x08
	}

	/// <summary>
	/// Possible license restrictions
	/// </summary>
	internal enum KeyType
	{
		/// <summary>
		/// No license found
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Local Hasp key
		/// </summary>
		Hasp_Local = 0,

		/// <summary>
		/// Standalone Station Hasp key
		/// </summary>
		Hasp_10 = 10,

		/// <summary>
		/// Standalone Station Hasp key
		/// </summary>
		Hasp_50 = 10,

		/// <summary>
		/// Client-Server Hasp key
		/// </summary>
		Hasp_Unlimited = 250,

		/// <summary>
		/// File based
		/// </summary>
		File = 0x1000,

		/// <summary>
		/// Extended License passed from audit system
		/// </summary>
		Integrated = 0x1001,

		/// <summary>
		/// Free runtime key
		/// </summary>
		Free = 0x1002,

		/// <summary>
		/// Offline
		/// </summary>
		Offline = 0x1003
	}

	/// <summary>
	/// Beta expiration flags
	/// </summary>
	[Flags]
	internal enum KeyExpiration
	{
		/// <summary>
		/// No expiration
		/// </summary>
		None =		0x00,

		/// <summary>
		/// Maintenance is not up to date
		/// </summary>
		Maintenance=0x01,

		/// <summary>
		/// Beta license expired
		/// </summary>
		BetaExpired=0x02,

		/// <summary>
		/// Demo key
		/// </summary>
		Demo		=0x04,

		/// <summary>
		/// Beta license required
		/// </summary>
		BetaRequired=0x08,

		/// <summary>
		/// Private license expired
		/// </summary>
		PrivateExpired=0x10
	}

	/// <summary>
	/// Programs that can use the key
	/// </summary>
	internal enum Prog
	{
		/// <summary>
		/// Perception program
		/// </summary>
		Perception = 1,

		/// <summary>
		/// Perception plus options program like CsiRuntime and AidB export
		/// </summary>
		PerceptionExports = 3,

		/// <summary>
		/// TeamPro program
		/// </summary>
		TeamProView = 5,

		/// <summary>
		/// Perception Dataviewer
		/// </summary>
		DataViewer =	7,

		/// <summary>
		/// The Vision Skin demo programmer
		/// </summary>
		DemoProgrammer = 9,

		/// <summary>
		/// VisionNet Server
		/// </summary>
		VisionNet =		11,

		/// <summary>
		/// Perception Software Options
		/// </summary>
		PerceptionExtended = 13,
		
		/// <summary>
		/// Perception GEN3t Software
		/// </summary>
		GEN3t =		15,

		/// <summary>
		/// Perception hard- and firmware
		/// </summary>
		DSPAcquisitionBoard =	17,

		/// <summary>
		/// Perception Target Compiler and target language
		/// </summary>
		EngineeringTooling =	19,

		/// <summary>
		/// Acoustic Testplatform calibration hard- and firmware
		/// </summary>
		Calibration			=	21
	}

	/// <summary>
	/// Enumeration for all flags that can be encoded into
	/// the license.
	/// </summary>
	[Flags]
	internal enum PerceptionOptions
	{
		/// <summary>
		/// License for PERCEPTION with primary focus on automotive
		/// </summary>
		MultiWorkbook =				0X00001,

		/// <summary>
		/// License for PERCEPTION with primary focus on HPHV (High Power High Voltage)
		/// </summary>
		SingleMainframe =			0X00002,

		/// <summary>
		/// Allows up to 4 parallel mainframes
		/// </summary>
		MultiMainframe =			0X00004,

		/// <summary>
		/// Allow data analysis
		/// </summary>
		Analysis =					0X00008,

		/// <summary>
		/// Allow data reporting
		/// </summary>
		Reporting =					0X00010,

		/// <summary>
		/// Allow basic FFT analysis
		/// </summary>
		BasicFFT					=0X00020,

		/// <summary>
		/// Allow controlling PERCEPTION via external software
		/// </summary>
		RemoteControl					=0X00040,

		/// <summary>
		/// Allow playback of video in PERCEPTION
		/// </summary>
		VideoPlayback				=0X00080,

		/// <summary>
		/// Allow creating CSI-runtime packages
		/// </summary>
		CSIRuntime					=0x00100,

		/// <summary>
		/// Allow usage of valuetable maker software to generate STL-valuetables
		/// </summary>
		STL							=0x00200,

		/// <summary>
		/// Info
		/// </summary>
		Info						=0x00400,

		/// <summary>
		/// Legacy High Power High Voltage Config Dialogs
		/// </summary>
		HighPowerHighVoltage		=0x0800,

		/// <summary>
		/// Demo mode
		/// </summary>
		Demo						=0x4000,
		Beta						=0x8000,
		
		/// <summary>
		/// Activate team features
		/// </summary>
		Team						=0X10000,

		/// <summary>
		/// Activate the Sequence Editor
		/// </summary>
		Sequencer					=0X20000,

		/// <summary>
		/// Activate high voltage impulse analysis
		/// </summary>
		HighVoltageImpulseAnalysis	=0x40000,

		/// <summary>
		/// Runs on an x64 system
		/// </summary>
		X64							=0x80000,

		/// <summary>
		/// Activate the sensor database
		/// </summary>
		SensorDatabase				=0x100000,

		/// <summary>
		/// Activate features for CSI Demo
		/// </summary>
		CsiDemo						=0x400000,

		/// <summary>
		/// Activate features for eDrive Demo
		/// </summary>
		eDrive						=0x800000,

		/// <summary>
		/// Activate features for Privalix
		/// </summary>
		Privalix					=0x1000000,

		/// <summary>
		/// All options
		/// </summary>
		Options						=0x1004FD,

		/// <summary>
		/// We have a special packages that cannot be expressed through flags.
		/// Thus, we define a package to have no options. 
		/// PackageFreeViewer has no relation to option value 0!
		/// </summary>
		PackageFreeViewer			=0x00000,

		/// <summary>
		/// Viewer enterprise package options
		/// </summary>
		PackageViewerEnterprise		=0x804B9,

		/// <summary>
		/// Standard package options
		/// </summary>
		PackageStandard				=0x80002,

		/// <summary>
		/// Advanced package options
		/// </summary>
		PackageAdvanced				=0x8049B,

		/// <summary>
		/// Enterprise package options
		/// </summary>
		PackageEnterprise			=0x804BF,
	}

	/// <summary>
	/// Information about the key
	/// </summary>
	internal enum KeyInfo
	{
		/// <summary>
		/// Current status of key
		/// </summary>
		Status =		0x01,

		/// <summary>
		/// Hasp Id. Sometimes also called Serial Number
		/// </summary>
		Id =			0x02,

		/// <summary>
		/// The Id of the user this security key was generated for
		/// </summary>
		UserId =		0x03,

		/// <summary>
		/// Get expiration code
		/// </summary>
		Expiration =	0x04,

		/// <summary>
		/// Get program ids that may be used with this license
		/// </summary>
		ProgramData =	0x05,

		/// <summary>
		/// Get number of users supported with this key
		/// </summary>
		UserCount =		0x06,

		/// <summary>
		/// Get number of clients that used this key
		/// </summary>
		StationCount =	0x07,
		
		/// <summary>
		/// Which Engineering Tools are allowed to run for this key
		/// </summary>
		EngineeringKey = 0x08,

		/// <summary>
		/// Security key id
		/// </summary>
		KeyID = 0x09,

		/// <summary>
		/// Mark if the security key is regsitered at the authorization server
		/// </summary>
		Registered = 0x0A,

		/// <summary>
		/// Special licensing requests
		/// </summary>
		Request = 0x0B,

		/// <summary>
		/// Mark the file which actually provides a valid key
		/// </summary>
		FileID=0x0C,

		/// <summary>
		/// The type of the key
		/// </summary>
		KeyType = 0x0D
	}

	/// <summary>
	/// License status
	/// </summary>
	internal enum KeyStatus
	{
		/// <summary>
		/// Operation was successful
		/// </summary>
		Successful =					0x00,

		/// <summary>
		/// Station Count Exceeded For Use
		/// </summary>
		StationCountExceeded =			0x00000085,

		/// <summary>
		/// Defect Key, License File or other Substance
		/// </summary>
		DefectKey = 0x0000270F,

		/// <summary>
		/// No RPC Key, No License File or Other Substance
		/// </summary>
		NoLicense = 0x40000000,

		// ---------------------------------------------------------------
		// RPC error codes
		// ---------------------------------------------------------------

		/// <summary>
		/// RPC Base error
		/// </summary>
		LicenseRpcBase =		0x40002000,

		/// <summary>
		/// RPC compose error
		/// </summary>
		LicenseRpcCompose =		0x40002001,

		/// <summary>
		/// Called if RpcBindingFromStringBinding fails, undocumented.
		/// </summary>
		LicenseRpcBindFromString =0x40002002,

		/// <summary>
		/// RCP auto binding failed
		/// </summary>
		LicenseRpcBindingResolve =0x40002003,

		/// <summary>
		/// No RPC server found
		/// </summary>
		LicenseRpcNoServer =	0x40002004,

		/// <summary>
		/// Internal RPC error
		/// </summary>
		LicenseRpcException =	0x40002005,

		/// <summary>
		/// RPC call failed
		/// </summary>
		LicenseRpcCallFailed =	0x40002006,

		// ---------------------------------------------------------------
		// XML error codes
		// ---------------------------------------------------------------

		/// <summary>
		/// XML base error code
		/// </summary>
		LicenseXmlBase =					0x40003000, 

		/// <summary>
		/// Error in XML docoment
		/// </summary>
		LicenseXmlDoc =						0x40003001,

		/// <summary>
		/// The signature field was unequal to the digest, 
		/// indicating the file has been modified
		/// </summary>
		LicenseTampered =					0x40003002,

		/// <summary>
		/// No signature or ivalid signature field
		/// </summary>
		LicenseNoSignature =				0x40003003,

		/// <summary>
		/// The XML structure is unknown
		/// </summary>
		LicenseInvalidXml =					0x40003004,

		/// <summary>
		/// The XML structure is vallid, but license does not apply to current PC
		/// </summary>
		LicenseInvalidSystem =				0x40003005,
	}
}
