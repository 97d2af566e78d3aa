namespace WELDEZO
{
    /// <summary>
    /// Sensor type of a physical channel in a channel set (column SensorType); eEdfOff is a channel
    /// with no sensor attached.
    /// </summary>
    public enum CscSensorType
    {
        eEdfOff = 0
    }
}
