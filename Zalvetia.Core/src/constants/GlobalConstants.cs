namespace Zalvetia.Core.constants
{
    /// <summary>
    /// 公共常量
    /// </summary>
    internal class GlobalConstants
    {
        /// <summary>
        /// 最小密码长度
        /// </summary>
        public const int PASSWORD_MIN_LENGTH = 8;
        /// <summary>
        /// 云账号最小长度
        /// </summary>
        public const int CLOUD_ACCOUNT_MIN_LENGTH = 3;
        /// <summary>
        /// 数字字母下划线
        /// </summary>
        public const string CLOUD_PASSWORD_REG = "[0-9a-zA-Z_]{1,}";
        /// <summary>
        /// 云账号正则表达式
        /// </summary>
        public const string CLOUD_ACCOUNT_REG = @"[a-zA-Z0-9_\u4e00-\u9fa5]+";
    }
}
