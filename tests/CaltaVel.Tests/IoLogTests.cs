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
            string file = Path.GetTempFileName();
            IoLog.WriteLog(file, "App", "你好");
            IoLog.WriteLog(file, "App", Thrown());
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Matches(Stamp + "你好$", lines[0]);
            Assert.Matches(Stamp + "异常产生.* 消息:坏了 方法:Thrown ", lines[1]);
        }
    }
}
