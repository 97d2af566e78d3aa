namespace NormeZo.DeviceInput
{
    /// <summary>
    /// Calibration steps in the order they are declared, from None to Finished.
    /// </summary>
    public enum CalibrationState
    {
        None,
        Start,
        Origin,
        HumanOrigin,
        TopLeft,
        BottomRight,
        Finished
    }
}
