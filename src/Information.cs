/*
 * Holds the fixed English texts shown when startup fails, along with two enums for install state
 * and registry view selection. The failure texts share one title and are numbered by stage: 201
 * for the .NET Core environment, 301 to 305 for the built-in database steps from unzip to start,
 * 401 and 402 for the service, and 501 for a start timeout. Number 501 has two texts, one for the
 * built-in database and one for a configured database, where the text asks about user permissions
 * and access. No state or logic lives here.
 */
namespace GrapeCity.Bootstrapper {
    public static class Information {
        public const string StartFailed_Title = "Start program failed";

        public const string StartFailed_1 = "Wyn Enterprise start failed";

        /// <summary>
        /// .net core环境变量配置失败
        /// </summary>
        public const string StartFailed_201 = "The .net core environment variable is not set";

        /// <summary>
        /// 数据库解压失败
        /// </summary>
        public const string StartFailed_301 = "The built-in database unzip failed";

        /// <summary>
        /// 创建同目录密码文件失败
        /// </summary>
        public const string StartFailed_302 = "Create the built-in database password file failed";

        /// <summary>
        /// 数据库数据文件初始化失败
        /// </summary>
        public const string StartFailed_303 = "The built-in database initialize failed";

        /// <summary>
        /// 数据库安装windows服务失败
        /// </summary>
        public const string StartFailed_304 = "The built-in database register service failed";

        /// <summary>
        /// 启动数据库服务失败
        /// </summary>
        public const string StartFailed_305 = "The built-in database start failed";

        /// <summary>
        /// 设置服务用户失败
        /// </summary>
        public const string StartFailed_401 = "Config service's account failed";

        /// <summary>
        /// 启动服务失败
        /// </summary>
        public const string StartFailed_402 = "Wyn Enterprise service start failed. Please start the [WynService] service manually";

        /// <summary>
        /// 启动服务超时，内置数据
        /// </summary>
        public const string StartFailed_501_BuiltIn = "Wyn Enterprise start timeout";

        /// <summary>
        /// 启动服务超时，自定义数据库
        /// </summary>
        public const string StartFailed_501_Custom = "Please confirm that the configured database user has sufficient permissions, and smooth access to the database";
    }

    public enum InstallStateEnum {
        Applied,
        Applying,
        DetectedAbsent,
        DetectedNewer,
        DetectedPresent,
        Initializing,
        Failed
    }

    /// <summary>
    /// The values match the Win32 registry access flags that choose the 64-bit or 32-bit registry
    /// view, and None keeps the default view of the calling process.
    /// </summary>
    internal enum RegWow64Options {
        None = 0,
        KEY_WOW64_64KEY = 0x100,
        KEY_WOW64_32KEY = 0x200
    }
}
