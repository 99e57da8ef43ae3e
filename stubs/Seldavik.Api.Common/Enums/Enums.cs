// Stand-in for the vendor's Common API (Seldavik.Api.Common.Enums): the enumerations its callers use.
namespace Seldavik.Api.Common.Enums
{
    /// <summary>How a measurement hands out values: LastCompleteRecord gives, per fetch, the values since the last fetch.</summary>
    public enum DataAcquisitionMode
    {
        LastCompleteRecord,
    }

    /// <summary>Sync signals have equidistant samples at their sample rate; async signals carry a time per sample.</summary>
    public enum SynchronMode
    {
        Sync,
        Async,
    }

    public enum MeasurementValueState
    {
        Valid,
        Invalid,
    }

    /// <summary>Whether a device's data rate is set per signal (the legacy way) or per packet.</summary>
    public enum DataRateDomainType
    {
        dataRateDomainSignal,
        dataRateDomainPacket,
    }
}
