namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Setup progress states; Failed is separate from the detected states, so detection and failure
    /// are tracked apart.
    /// </summary>
    public enum InstallStateEnum
    {
        Applied,
        Applying,
        DetectedAbsent,
        DetectedNewer,
        DetectedPresent,
        Initializing,
        Failed,
    }
}
