// 替身：代替 Windows 以外不可用的 System.Data.OleDb，只有 IoLog.cs 调用的成员。
// 工作交给 Microsoft.Data.Sqlite：数据库是连接字符串 Data Source 指定的 SQLite 文件。
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection Sqlite;

        /// <summary>
        /// Only the Data Source key is read, as the path of a SQLite file, and Provider and every
        /// other key are ignored, unlike OLE DB, which loads the named provider.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString;
            SqliteConnectionStringBuilder s = new SqliteConnectionStringBuilder();
            s.DataSource = (string)b["Data Source"];
            //文件不存在时 Open() 失败，与 OLE DB 相同
            s.Mode = SqliteOpenMode.ReadWrite;
            Sqlite = new SqliteConnection(s.ToString());
        }

        public void Open()
        {
            Sqlite.Open();
        }
    }

    public class OleDbCommand
    {
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            //参数按位置：第 n 个值填第 n 个 ?，Sqlite 只认命名参数，故为其命名
            SqliteCommand com = Connection.Sqlite.CreateCommand();
            string[] parts = CommandText.Split('?');
            com.CommandText = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                com.CommandText += "$p" + i + parts[i];
                com.Parameters.AddWithValue("$p" + i, Parameters.Values[i - 1]);
            }
            return com.ExecuteNonQuery();
        }
    }

    public class OleDbParameterCollection
    {
        internal List<object> Values = new List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }
}
