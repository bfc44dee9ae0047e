/*
 * Lists three page types to open: install, uninstall or error.
 */
namespace GrapeCity.Bootstrapper
{
    public enum OpenPageType
    {
        Install,
        UnInstall,
        Error
    }
}
