namespace RecordingInterface
{
    /// <summary>
    /// When a monitor subscription delivers data.
    /// </summary>
    public enum MonitorTriggerMode
    {
        eMonitorFreeRunning,
        eMonitorTriggered,
    }
}
