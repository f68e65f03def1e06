// Stand-in for the DynamicUpdate data-access library, which can't be had here: the members that
// the site calls, running its SQL Server statements on MariaDB through MySqlConnector.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace DynamicUpdate
{
    public abstract class DynamicUpdate
    {
        public static string ConnStr;

        public abstract DataSet GetData(string tableName, string sql, params object[] args);

        public abstract int ExecSQL(string sql, params object[] args);

        public abstract int[] ExecSQL(string[] sqls, object[][] args);
    }

    /// <summary>
    /// "?" marks positional parameters. Of T-SQL, "delete table where" and "exec proc args" are
    /// rewritten to their MariaDB forms; everything else is sent as it is.
    /// </summary>
    public class DynamicUpdateSQLServer : DynamicUpdate
    {
        static readonly Regex DeleteWithoutFrom = new Regex(@"^\s*delete\s+(?!from\s)", RegexOptions.IgnoreCase);
        static readonly Regex Exec = new Regex(@"^\s*exec\s+(\w+)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static string ToMariaDb(string sql)
        {
            sql = DeleteWithoutFrom.Replace(sql, "delete from ");
            return Exec.Replace(sql, "call $1($2)");
        }

        static MySqlCommand Command(MySqlConnection conn, string sql, object[] args)
        {
            var cmd = new MySqlCommand(ToMariaDb(sql), conn);
            foreach (var arg in args ?? new object[0])
            {
                cmd.Parameters.Add(new MySqlParameter { Value = arg ?? DBNull.Value });
            }
            return cmd;
        }

        public override DataSet GetData(string tableName, string sql, params object[] args)
        {
            var ds = new DataSet();
            using (var conn = new MySqlConnection(ConnStr))
            using (var adapter = new MySqlDataAdapter(Command(conn, sql, args)))
            {
                adapter.Fill(ds, tableName);
            }
            return ds;
        }

        public override int ExecSQL(string sql, params object[] args)
        {
            using (var conn = new MySqlConnection(ConnStr))
            {
                conn.Open();
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }

        public override int[] ExecSQL(string[] sqls, object[][] args)
        {
            var counts = new int[sqls.Length];
            using (var conn = new MySqlConnection(ConnStr))
            {
                conn.Open();
                using (var tx = conn.BeginTransaction())
                {
                    for (int i = 0; i < sqls.Length; i++)
                    {
                        var cmd = Command(conn, sqls[i], args[i]);
                        cmd.Transaction = tx;
                        counts[i] = cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
            return counts;
        }
    }
}
