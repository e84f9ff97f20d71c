namespace Dorvitec.Io
{
    /// <summary>
    /// Settings read by IoLog. LogToDB and LogCnString are read only once, when IoLog is first
    /// used, so set them before any logging call. IoLogFileIsDate is checked on every WriteLog
    /// call.
    /// </summary>
    public class GlobalResource
    {
        /// <summary>
        /// 是否记录日志文件名是日期。【记录日志文件必须指定日志文件名】
        /// </summary>
        public static bool IoLogFileIsDate = false;
        /// <summary>
        /// 日志文件名。【记录日志文件必须指定日志文件名】
        /// </summary>
        public static string IoLogFile = "";
        /// <summary>
        /// 是否记录Web日志操作
        /// </summary>
        public static bool IoLogWebService = false;
        /// <summary>
        /// 是否记录业务层日志
        /// </summary>
        public static bool IoLogBusiness = false;
        /// <summary>
        /// 是否记录业务层方法日志
        /// </summary>
        public static bool IoLogBusinessMethod = false;
        /// <summary>
        /// 是否记录数据库日志操作
        /// </summary>
        public static bool IoLogDB = false;
        /// <summary>
        /// 日志处理类型。true为数据库日志记录方式，false为文本日志记录方式。
        /// </summary>
        public static bool LogToDB = false;
        /// <summary>
        /// 数据库日志记录方式的连接字符串。【使用LogToDB=true时需设置】
        /// </summary>
        public static string LogCnString = "";
    }
}
