namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Represents the method that will handle a view change.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A ViewChangeEventArgs that contains the event data.</param>
    public delegate void ViewChangedEventHandler(object sender, ViewChangeEventArgs e);
}
