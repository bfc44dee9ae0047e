namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// 错误码
    /// </summary>
    public enum ErrorEnum
    {
        /// <summary>
        /// 用户取消操作
        /// </summary>
        UserCancelled = 1223,
    }
}
