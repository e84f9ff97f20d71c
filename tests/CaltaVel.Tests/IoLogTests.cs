/*
 * Tests IoLog in three modes: single-file, dated-file and database logging. Each test picks its
 * mode through static GlobalResource flags that it sets before it writes. The static constructor
 * rebuilds log.mdb from log.sql before IoLog is first used, so the database tests insert into a
 * fresh Log table. Sql runs any statement against that file and returns the first two columns of
 * each row, joined by a space. WriteMessageAndException writes a message line and then an
 * exception line, and AssertTwoLines checks both against Stamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Dorvitec.Io;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CaltaVel.Tests
{
    public class IoLogTests
    {
        /// <summary>
        /// Matches a line start made of a date with a four-digit year, a time to the second, " : "
        /// and "[App] ". App is the source that the file tests pass.
        /// </summary>
        private const string Stamp = @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d : \[App\] ";
        private static readonly string Db = Path.Combine(AppContext.BaseDirectory, "log.mdb");

        //IoLog 的静态构造函数每个进程只运行一次：先由 log.sql 建好 log.mdb，再首次使用 IoLog
        static IoLogTests()
        {
            // Sql opens with SQLite's default mode, which creates a missing file, so deleting
            // first and then running log.sql gives each test run an empty schema.
            File.Delete(Db);
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "log.sql")));
            GlobalResource.LogToDB = true;
            RuntimeHelpers.RunClassConstructor(typeof(IoLog).TypeHandle);
        }

        private static List<string> Sql(string sql)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + Db))
            {
                cn.Open();
                SqliteCommand com = cn.CreateCommand();
                com.CommandText = sql;
                SqliteDataReader r = com.ExecuteReader();
                while (r.Read())
                {
                    // A query read here must return at least two columns. Statements with no
                    // result set, such as the ALTER statements below, give an empty list.
                    rows.Add(r.GetString(0) + " " + r.GetString(1));
                }
                r.Close();
            }
            return rows;
        }

        //经 WriteLog 记一条信息，再记一个抛出并捕获的异常
        private static void WriteMessageAndException(string fileName, string source)
        {
            IoLog.WriteLog(fileName, source, "你好");
            try
            {
                throw new InvalidOperationException("坏了");
            }
            catch (Exception ex)
            {
                IoLog.WriteLog(fileName, source, ex);
            }
        }

        private static void AssertTwoLines(string file)
        {
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Matches(Stamp + "你好$", lines[0]);
            // The second line must hold the exception message after 消息: and the name of the
            // throwing method after 方法:.
            Assert.Matches(Stamp + "异常产生.* 消息:坏了 方法:WriteMessageAndException ", lines[1]);
        }

        [Fact]
        public void WriteLogAppendsMessageThenExceptionLine()
        {
            GlobalResource.LogToDB = false;
            GlobalResource.IoLogFileIsDate = false;
            // GetTempFileName leaves an empty file behind, so two lines prove that WriteLog
            // appends to an existing file.
            string file = Path.GetTempFileName();
            WriteMessageAndException(file, "App");
            AssertTwoLines(file);
        }

        //多个线程同时写同一日志文件，不丢行
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConcurrentWritesToOneFileKeepEveryLine(bool isDate)
        {
            GlobalResource.LogToDB = false;
            GlobalResource.IoLogFileIsDate = isDate;
            string dir = Directory.CreateTempSubdirectory().FullName;
            // In date mode WriteLog is handed the folder, and the line count is read from today's
            // yyyyMMdd.log inside it.
            string file = isDate ? Path.Combine(dir, DateTime.Today.ToString("yyyyMMdd") + ".log") : Path.Combine(dir, "app.log");
            Thread[] threads = new Thread[4];
            for (int i = 0; i < threads.Length; i++)
            {
                threads[i] = new Thread(() => { for (int n = 0; n < 500; n++) IoLog.WriteLog(isDate ? dir : file, "App", "你好"); });
                threads[i].Start();
            }
            foreach (Thread t in threads)
            {
                t.Join();
            }
            // 4 threads each write 500 lines, so 2000 lines means none were lost or merged.
            Assert.Equal(2000, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void DateLogAppendsToTodaysFileInsideFolder()
        {
            GlobalResource.LogToDB = false;
            GlobalResource.IoLogFileIsDate = true;
            string dir = Directory.CreateTempSubdirectory().FullName;
            WriteMessageAndException(dir, "App");
            string file = Path.Combine(dir, DateTime.Today.ToString("yyyyMMdd") + ".log");
            // The folder must hold only today's file and nothing else.
            Assert.Equal(new[] { file }, Directory.GetFiles(dir));
            AssertTwoLines(file);
        }

        [Fact]
        public void DbLogInsertsMessageAndExceptionRows()
        {
            GlobalResource.LogToDB = true;
            // The file name is empty because the row goes to the database. Rows are picked out by
            // source, since every test shares the same Log table.
            WriteMessageAndException("", "Db");
            List<string> rows = Sql("SELECT Source, Message FROM Log WHERE Source = 'Db' ORDER BY rowid");
            Assert.Equal(2, rows.Count);
            Assert.Equal("Db 你好", rows[0]);
            Assert.Contains(" 消息:坏了 方法:WriteMessageAndException ", rows[1]);
        }

        [Fact]
        public void DbLogWinsOverDailyLog()
        {
            GlobalResource.LogToDB = true;
            string dir = Directory.CreateTempSubdirectory().FullName;
            // With LogToDB true, WriteLog2 must add a row and leave the folder empty.
            IoLog.WriteLog2(dir, "Daily", "你好");
            Assert.Empty(Directory.GetFiles(dir));
            Assert.Equal(new[] { "Daily 你好" }, Sql("SELECT Source, Message FROM Log WHERE Source = 'Daily'"));
        }

        [Fact]
        public void FailedInsertIsSwallowed()
        {
            GlobalResource.LogToDB = true;
            // Renaming Log makes the insert fail. The test passes only if WriteLogToDB does not
            // throw, and finally restores the table for later database tests.
            Sql("ALTER TABLE Log RENAME TO Old");
            try
            {
                IoLog.WriteLogToDB("Lost", "你好");
            }
            finally
            {
                Sql("ALTER TABLE Old RENAME TO Log");
            }
        }
    }
}
