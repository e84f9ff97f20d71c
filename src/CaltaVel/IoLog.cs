/*
 * Writes log entries either as lines appended to a text file or as rows inserted through one
 * shared OleDb connection, choosing the route at each call from the static flags in
 * GlobalResource. WriteLog hands off to WriteLog2 when dated file names are on, and both text
 * paths hand off to WriteLogToDB when LogToDB is set, which funnels into InsertToDB. The static
 * constructor opens the connection once, on first use of IoLog, so LogToDB and LogCnString must be
 * set before any IoLog member is touched. Text writes share one lock so that appends from
 * different threads don't interleave.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.IO;

namespace Dorvitec.Io
{
    public class IoLog
    {
        /// <summary>
        /// Opened only by the static constructor and then reused by every insert; it stays null
        /// when LogToDB was false at type initialization.
        /// </summary>
        private static OleDbConnection cnLog;
        //写文本日志时加锁，多个线程不会同时打开同一日志文件
        private static readonly object lockLog = new object();

        /// <summary>
        /// 写文本日志文件
        /// </summary>
        /// <param name="fileName">文本日志文件名</param>
        /// <param name="source">日志来源</param>
        /// <param name="message">日志信息</param>
        public static void WriteLog(string fileName, string source, string message)
        {
            //如是数据库日志方式
            if (GlobalResource.LogToDB)
            {
                // Database mode takes precedence over both file modes, and fileName is ignored on
                // this path.
                WriteLogToDB(source, message);
                return;
            }
            //如日志文件以日期计
            if (GlobalResource.IoLogFileIsDate)
            {
                // fileName is passed on as the directory for WriteLog2, so with dated logs the
                // caller must supply a folder path here.
                WriteLog2(fileName, source, message);
                return;
            }
            //以下为普通文本日志记录
            lock (lockLog)
            {
                StreamWriter sw;
                // Append mode creates the file if it is missing and adds to its end otherwise; the
                // file is opened and closed on each call, so no handle is held between entries.
                sw = new StreamWriter(fileName, true, Encoding.UTF8);
                // Each entry is one line: a timestamp to the second, a colon, the source in square
                // brackets, then the message.
                sw.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : [" + source + "] " + message);
                sw.Close();
            }
        }

        /// <summary>
        /// 写文本日志文件
        /// </summary>
        /// <param name="fileName">文本日志文件名</param>
        /// <param name="source">日志来源</param>
        /// <param name="ex">异常</param>
        public static void WriteLog(string fileName, string source, Exception ex)
        {
            //如是数据库日志方式
            if (GlobalResource.LogToDB)
            {
                WriteLogToDB(source, ex);
                return;
            }
            //如日志文件以日期计
            if (GlobalResource.IoLogFileIsDate)
            {
                WriteLog2(fileName, source, ex);
                return;
            }
            //以下为普通文本日志记录
            lock (lockLog)
            {
                StreamWriter sw;
                sw = new StreamWriter(fileName, true, Encoding.UTF8);
                // The exception is flattened into one line in this order: source, message, method
                // name, stack trace.
                sw.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : [" + source + "] 异常产生。 来源:" + ex.Source + " 消息:" + ex.Message + " 方法:" + ex.TargetSite.Name + " 堆栈:" + ex.StackTrace);
                sw.Close();
            }
        }

        /// <summary>
        /// 写文本日志文件2，日志文件名是日期当天。
        /// </summary>
        /// <param name="dir">文本日志文件所在目录</param>
        /// <param name="source">日志来源</param>
        /// <param name="message">日志信息</param>
        public static void WriteLog2(string dir, string source, string message)
        {
            //如是数据库日志方式
            if (GlobalResource.LogToDB)
            {
                WriteLogToDB(source, message);
                return;
            }
            lock (lockLog)
            {
                StreamWriter sw;
                // The file name comes from the local date, for example dir plus separator plus
                // yyyyMMdd plus ".log", so entries roll over to a new file at midnight.
                sw = new StreamWriter(dir + Path.DirectorySeparatorChar + DateTime.Today.ToString("yyyyMMdd") + ".log", true, Encoding.UTF8);
                sw.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : [" + source + "] " + message);
                sw.Close();
            }
        }

        /// <summary>
        /// 写文本日志文件2，日志文件名是日期当天。
        /// </summary>
        /// <param name="dir">文本日志文件所在目录</param>
        /// <param name="source">日志来源</param>
        /// <param name="ex">异常</param>
        public static void WriteLog2(string dir, string source, Exception ex)
        {
            //如是数据库日志方式
            if (GlobalResource.LogToDB)
            {
                WriteLogToDB(source, ex);
                return;
            }
            lock (lockLog)
            {
                StreamWriter sw;
                sw = new StreamWriter(dir + Path.DirectorySeparatorChar + DateTime.Today.ToString("yyyyMMdd") + ".log", true, Encoding.UTF8);
                sw.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : [" + source + "] 异常产生。 来源:" + ex.Source + " 消息:" + ex.Message + " 方法:" + ex.TargetSite.Name + " 堆栈:" + ex.StackTrace);
                sw.Close();
            }
        }

        static IoLog()
        {
            if (GlobalResource.LogToDB)
            {
                // A blank connection string falls back to a Jet database file named log.mdb in the
                // application base directory.
                if (GlobalResource.LogCnString.Trim() == "")
                {
                    string bp = AppDomain.CurrentDomain.BaseDirectory.Replace('/', Path.DirectorySeparatorChar);
                    // A trailing separator is ensured so that "log.mdb" can be appended directly;
                    // for example, "C:/app" becomes "C:\app\" on Windows.
                    bp = bp.EndsWith(Path.DirectorySeparatorChar) ? bp : bp + Path.DirectorySeparatorChar;
                    GlobalResource.LogCnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + bp + "log.mdb;Persist Security Info=False";
                }
                cnLog = new OleDbConnection(GlobalResource.LogCnString);
                // This runs inside the static constructor, so a failure to open surfaces as a
                // TypeInitializationException on first use of IoLog.
                cnLog.Open();
            }
        }

        /// <summary>
        /// 写数据库日志
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="message">日志信息</param>
        public static void WriteLogToDB(string source, string message)
        {
            InsertToDB(source, message);
        }

        /// <summary>
        /// 写数据库日志
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="ex">异常</param>
        public static void WriteLogToDB(string source, Exception ex)
        {
            // This carries the same exception fields as the text form, but without the timestamp,
            // and the source goes in its own column.
            InsertToDB(source, " 来源:" + ex.Source + " 消息:" + ex.Message + " 方法:" + ex.TargetSite.Name + " 堆栈:" + ex.StackTrace);
        }

        private static void InsertToDB(string source, string message)
        {
            // When database mode was off at initialization, the entry is dropped here.
            if (cnLog != null)
            {
                try
                {
                    OleDbCommand com = new OleDbCommand();
                    // OleDb binds ? placeholders by position rather than by name, so the order of
                    // the Add calls must match the column list.
                    com.CommandText = "Insert Into Log(Source,Message) Values(?,?)";
                    com.Parameters.AddWithValue("@Source", source);
                    com.Parameters.AddWithValue("@Message", message);
                    com.Connection = cnLog;
                    // Any database error is caught and ignored below, so a failed insert loses the
                    // entry without notice.
                    com.ExecuteNonQuery();
                }
                catch
                {
                }
            }
        }
    }
}
