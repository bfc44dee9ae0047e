/*
 * Enumerates three license states; None, being zero, is the default value.
 */
namespace GrapeCity.Forguncy.Licenses
{
    internal enum LicenseState
    {
        None,
        Trial,
        Product,
    }
}
