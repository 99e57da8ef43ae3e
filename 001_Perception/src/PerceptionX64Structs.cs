/*
 * Declares the integer code sets used by the key-handling code: status codes grouped into numbered
 * ranges, key kinds, selectors for key info and key functions, program identifiers, an error kind
 * and two bit-flag sets. None of these enums holds logic. The two enums marked Flags are combined
 * with bitwise OR and tested with AND, and PerceptionOptions also names combinations built from
 * its single bits.
 */
namespace Perception
{
    internal enum KeyStatus
    {
        Successful = 0,
        StationCountExceeded = 0x00000085,
        DefectKey = 9999,
        NoLicense = unchecked((int)0x40000000),
        /// <summary>
        /// Each code in this group is this base plus a small offset, so LicenseRpcNoServer is
        /// 0x40002000 + 4 = 0x40002004. The XML group below works the same way from 0x40003000,
        /// which keeps the two groups apart.
        /// </summary>
        LicenseRpcBase = unchecked((int)0x40002000),
        LicenseRpcCompose = LicenseRpcBase + 1,
        LicenseRpcBindFromString = LicenseRpcBase + 2,
        LicenseRpcBindingResolve = LicenseRpcBase + 3,
        LicenseRpcNoServer = LicenseRpcBase + 4,
        LicenseRpcException = LicenseRpcBase + 5,
        LicenseRpcCallFailed = LicenseRpcBase + 6,
        LicenseXmlBase = unchecked((int)0x40003000),
        LicenseXmlDoc = LicenseXmlBase + 1,
        LicenseTampered = LicenseXmlBase + 2,
        LicenseNoSignature = LicenseXmlBase + 3,
        LicenseInvalidXml = LicenseXmlBase + 4,
        LicenseInvalidSystem = LicenseXmlBase + 5
    }

    internal enum KeyType
    {
        Undefined = -1,
        Hasp_Local = 0,
        Hasp_10 = 10,
        Hasp_50 = 10,
        Hasp_Unlimited = 250,
        File = 4096,
        Integrated = 4097,
        Free = 4098,
        Offline = 4099
    }

    internal enum KeyInfo
    {
        Status = 1,
        Id = 2,
        UserId = 3,
        Expiration = 4,
        ProgramData = 5,
        UserCount = 6,
        StationCount = 7,
        EngineeringKey = 8,
        KeyID = 9,
        Registered = 10,
        Request = 11,
        FileID = 12,
        KeyType = 13
    }

    internal enum KeyError
    {
        /// <summary>
        /// Members after NoError take the next integer implicitly, so Status is 1 and Expired is 2.
        /// </summary>
        NoError = 0,
        Status,
        Expired,
    }

    internal enum Prog
    {
        Perception = 1,
        PerceptionExports = 3,
        TeamProView = 5,
        DataViewer = 7,
        DemoProgrammer = 9,
        VisionNet = 11,
        PerceptionExtended = 13,
        GEN3t = 15,
        DSPAcquisitionBoard = 17,
        EngineeringTooling = 19,
        Calibration = 21
    }

    internal enum KeyFunc
    {
        Init = 1,
        Exit = 2,
        Data = 3,
        Network = 4,
        UpdateKey = 5,
        ShutDown = 6,
        WriteData = 7,
        ReadData = 8
    }

    [System.FlagsAttribute()]
    internal enum KeyExpiration
    {
        /// <summary>
        /// Several flags can be set at once; for example, Maintenance | Demo is 0x05. None is zero,
        /// so HasFlag(None) is true for every value.
        /// </summary>
        None = 0x00,
        Maintenance = 0x01,
        BetaExpired = 0x02,
        Demo = 0x04,
        BetaRequired = 0x08,
        PrivateExpired = 0x10
    }

    [System.FlagsAttribute()]
    internal enum PerceptionOptions
    {
        MultiWorkbook = 0x0001,
        SingleMainframe = 0x0002,
        MultiMainframe = 0x0004,
        Analysis = 0x0008,
        Reporting = 0x0010,
        BasicFFT = 0x0020,
        RemoteControl = 0x0040,
        VideoPlayback = 0x0080,
        CSIRuntime = 0x0100,
        STL = 0x0200,
        Info = 0x0400,
        HighPowerHighVoltage = 0x0800,
        Demo = 0x4000,
        Beta = 0x8000,
        Team = 0x10000,
        Sequencer = 0x20000,
        HighVoltageImpulseAnalysis = 0x40000,
        X64 = 0x80000,
        SensorDatabase = 0x100000,
        CsiDemo = 0x400000,
        eDrive = 0x800000,
        Privalix = 0x1000000,

        // Combined options
        Options = MultiWorkbook | MultiMainframe |
                  Analysis | Reporting | BasicFFT |
                  RemoteControl | VideoPlayback |
                  Info | SensorDatabase,

        // These option values don't include any package specific options as these should not be able to be removed
        PackageFreeViewer = 0x0,

        PackageViewerEnterprise = MultiWorkbook | Analysis | Reporting | BasicFFT | VideoPlayback | Info | X64,

        /// <summary>
        /// Works out to 0x0002 | 0x80000 = 0x80002.
        /// </summary>
        PackageStandard = SingleMainframe | X64,

        PackageAdvanced = MultiWorkbook | SingleMainframe | Analysis | Reporting | VideoPlayback | Info | X64,

        /// <summary>
        /// PackageAdvanced is 0x8049B, and adding MultiMainframe (0x0004) and BasicFFT (0x0020)
        /// gives 0x804BF, so any change to PackageAdvanced also changes this value.
        /// </summary>
        PackageEnterprise = PackageAdvanced | MultiMainframe | BasicFFT
    }
}
