// Stand-in for SQL Server, which can't be had here: a DbProviderFactory whose connections are SQLite's
// (Microsoft.Data.Sqlite), in process. Its commands turn the T-SQL forms that codAccKindNameRepository
// writes into SQLite's and hand all else on unchanged; SQLite does the real work.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// 代替 SQL Server 的 DbProviderFactory，以 DbProviderFactories.RegisterFactory("System.Data.SqlClient", ...) 註冊
    /// </summary>
    public class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }
    }

    /// <summary>
    /// SQLite 連線，建立的命令會轉換 T-SQL
    /// </summary>
    public class StandInConnection : SqliteConnection
    {
        public override SqliteCommand CreateCommand()
        {
            return new StandInCommand { Connection = this };
        }
    }

    /// <summary>
    /// 把 T-SQL 的 TOP 100 PERCENT、DELETE A FROM、UPDATE A SET ... FROM 轉為 SQLite 的寫法
    /// </summary>
    public class StandInCommand : SqliteCommand
    {
        /// <summary>
        /// Unlike SqlCommand, which keeps the text as set, the getter here returns the rewritten
        /// text.
        /// </summary>
        public override string CommandText
        {
            get
            {
                return base.CommandText;
            }
            set
            {
                value = Regex.Replace(value, @"SELECT\s+TOP\s+100\s+PERCENT\b", "SELECT");
                value = Regex.Replace(value, @"DELETE\s+(\w+)\s+FROM\s+(\w+)\s+\1\b", "DELETE FROM $2 AS $1");
                base.CommandText = Regex.Replace(value, @"UPDATE\s+(\w+)\s+(SET\s.*?)\s+FROM\s+(\w+)\s+\1\b", "UPDATE $3 AS $1 $2", RegexOptions.Singleline);
            }
        }
    }
}
