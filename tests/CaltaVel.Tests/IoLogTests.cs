using System;
using System.IO;
using Dorvitec.Io;
using Xunit;

namespace CaltaVel.Tests
{
    public class IoLogTests
    {
        private const string Stamp = @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d : \[App\] ";

        private static Exception Thrown()
        {
            try
            {
                throw new InvalidOperationException("坏了");
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        [Fact]
        public void WriteLogAppendsMessageThenExceptionLine()
        {
            GlobalResource.IoLogFileIsDate = false;
            string file = Path.GetTempFileName();
            IoLog.WriteLog(file, "App", "你好");
            IoLog.WriteLog(file, "App", Thrown());
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Matches(Stamp + "你好$", lines[0]);
            Assert.Matches(Stamp + "异常产生.* 消息:坏了 方法:Thrown ", lines[1]);
        }

        [Fact]
        public void DateLogAppendsToTodaysFileInsideFolder()
        {
            GlobalResource.IoLogFileIsDate = true;
            string dir = Directory.CreateTempSubdirectory().FullName;
            IoLog.WriteLog(dir, "App", "你好");
            IoLog.WriteLog(dir, "App", Thrown());
            string file = Path.Combine(dir, DateTime.Today.ToString("yyyyMMdd") + ".log");
            Assert.Equal(new[] { file }, Directory.GetFiles(dir));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Matches(Stamp + "你好$", lines[0]);
            Assert.Matches(Stamp + "异常产生.* 消息:坏了 ", lines[1]);
        }
    }
}
