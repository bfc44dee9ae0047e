/*
 * Declares the views the bootstrapper can show: top-level screens, end states, and individual
 * setup steps, all in one enum.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Message = System.Tuple<System.Type, string, object[]>;

namespace GrapeCity.Bootstrapper {
    public enum ViewTypeEnum {
        Install, Maintenance, Progress, Finish,
        Abort, Canceled,
        Check,
        Upgrade,
        UserRegistration, DatabaseOptions, DependenciesList, ChooseComponent, ChooseMode, Credential,
        ConfigurateInformation, InstallVersionSelect
    }
}
