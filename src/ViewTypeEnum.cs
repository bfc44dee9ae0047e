namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Represents a view type for Bootstrapper application.
    /// </summary>
    public enum ViewTypeEnum
    {
        /// <summary>
        /// Install view.
        /// </summary>
        Install,
        /// <summary>
        /// Maintenance view.
        /// </summary>
        Maintenance,
        /// <summary>
        /// Progress view.
        /// </summary>
        Progress,
        /// <summary>
        ///  Finish view.
        /// </summary>
        Finish,
        /// <summary>
        /// Abort view.
        /// </summary>
        Abort,
        /// <summary>
        /// Version select view.
        /// </summary>
        InstallVersionSelect,
        /// <summary>
        /// Upgrade view.
        /// </summary>
        Upgrade,
    }
}
