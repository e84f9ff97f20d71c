/*
 * Sets GlobalResource from args[0] (db, date or file) and args[1], then logs args[3] under source
 * args[2] twice: first as text, then as a caught exception.
 */
using System;
using Dorvitec.Io;

namespace Example
{
    public class Program
    {
        /// <summary>
        /// 用法：file|date|db 日志文件|日志目录|连接字符串 来源 信息
        /// </summary>
        public static void Main(string[] args)
        {
            if (args[0] == "db")
            {
                GlobalResource.LogToDB = true;
                GlobalResource.LogCnString = args[1];
            }
            else
            {
                GlobalResource.IoLogFileIsDate = args[0] == "date";
                GlobalResource.IoLogFile = args[1];
            }
            // In db mode IoLogFile keeps whatever value it already had, because only the file
            // branch assigns it.
            IoLog.WriteLog(GlobalResource.IoLogFile, args[2], args[3]);
            try
            {
                throw new Exception(args[3]);
            }
            catch (Exception ex)
            {
                IoLog.WriteLog(GlobalResource.IoLogFile, args[2], ex);
            }
        }
    }
}
