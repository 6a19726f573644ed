// Stand-in for the EF6 MySQL provider (MySql.Data.EntityFramework, not served on NuGet): EF's SQL Server generator writes the SQL, rewritten here for MariaDB.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// All SQL and DDL come from EF's SQL Server provider and are then rewritten for MariaDB. This
    /// differs from the MySql.Data provider, which generates MySQL statements itself.
    /// </summary>
    public class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        private const string Token = "2008";

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is fixed and the manifest is SQL Server's. The MySql.Data provider instead
            // derives its manifest token from the connected server's version.
            return Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(Token);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new MySqlCommand(Rewrite(sqlCommand.CommandText));
            foreach (DbParameter sqlParameter in sqlCommand.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = sqlParameter.ParameterName, DbType = sqlParameter.DbType, Direction = sqlParameter.Direction, IsNullable = sqlParameter.IsNullable, Value = sqlParameter.Value });
            }
            return CreateCommandDefinition(command);
        }

        /// <summary>
        /// A database without tables counts as missing, so EF's initializer creates the tables in it.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return Convert.ToInt64(Run(connection, "", "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = @name", DatabaseName(connection))) > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var name = DatabaseName(connection);
            Run(connection, "", "CREATE DATABASE IF NOT EXISTS `" + name.Replace("`", "``") + "`", null);
            Run(connection, name, DbCreateDatabaseScript(Token, storeItemCollection), null);
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            // Column lines read "    [Name] [type](size) not null": the type is mapped to MariaDB's.
            var script = Regex.Replace(SqlProviderServices.Instance.CreateDatabaseScript(Token, storeItemCollection), @"^(\s+\[[^\]]+\] )\[(\w+)\](?:\((\w+)(, \d+)?\))?", m =>
            {
                string type = m.Groups[2].Value.ToLowerInvariant(), size = m.Groups[3].Value;
                switch (type)
                {
                    case "nvarchar": case "varchar": type = size == "max" ? "longtext" : "varchar(" + size + ")"; break;
                    case "varbinary": type = size == "max" ? "longblob" : "varbinary(" + size + ")"; break;
                    case "datetime": case "datetime2": type = "datetime(6)"; break;
                    case "bit": type = "tinyint(1)"; break;
                    default: type += m.Groups[3].Success ? "(" + size + m.Groups[4].Value + ")" : ""; break;
                }
                return m.Groups[1].Value + type;
            }, RegexOptions.Multiline);
            return Rewrite(script);
        }

        private static string DatabaseName(DbConnection connection)
        {
            return new MySqlConnectionStringBuilder(connection.ConnectionString).Database;
        }

        /// <summary>
        /// Runs on a copy of the connection: MySqlConnector drops the password from an opened
        /// connection's string, and CloneWith keeps it.
        /// </summary>
        private static object Run(DbConnection connection, string database, string sql, string name)
        {
            var connectionString = new MySqlConnectionStringBuilder(connection.ConnectionString) { Database = database }.ConnectionString;
            using (var copy = ((MySqlConnection)connection).CloneWith(connectionString))
            using (var command = new MySqlCommand(sql, copy))
            {
                copy.Open();
                command.Parameters.AddWithValue("@name", name);
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Rewrites EF's T-SQL for MariaDB: [x] as `x` without [dbo]., backslashes in literals
        /// doubled, TOP (n) as LIMIT n, CAST(NULL AS t) as NULL, cast(1 as bit) as 1, CAST types
        /// in MariaDB's names, DELETE as DELETE FROM.
        /// </summary>
        internal static string Rewrite(string sql)
        {
            var text = new StringBuilder();
            for (var i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '\'')
                {
                    var end = LiteralEnd(sql, i);
                    text.Append(sql.Substring(i, end - i + 1).Replace("\\", "\\\\"));
                    i = end;
                }
                else if (sql[i] == '[')
                {
                    var end = sql.IndexOf(']', i);
                    text.Append('`').Append(sql, i + 1, end - i - 1).Append('`');
                    i = end;
                }
                else
                {
                    text.Append(sql[i]);
                }
            }
            sql = text.ToString().Replace("`dbo`.", "");
            sql = Regex.Replace(sql, @"CAST\(NULL AS \w+(\([^)]*\))?\)", "NULL", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"cast\(([01]) as bit\)", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bAS (\w+)(\(\w+\))?\)", CastType, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^DELETE (?!FROM )", "DELETE FROM ", RegexOptions.IgnoreCase);
            Match top;
            while ((top = Regex.Match(sql, @"\bSELECT (DISTINCT )?(TOP \(([^)]+)\) )", RegexOptions.IgnoreCase)).Success)
            {
                // LIMIT goes where this SELECT's own scope ends: the parenthesis closing it, or the end.
                var limit = top.Groups[2];
                int end = limit.Index + limit.Length, depth = 0;
                for (; end < sql.Length && depth >= 0; end++)
                {
                    if (sql[end] == '\'') end = LiteralEnd(sql, end);
                    else if (sql[end] == '(') depth++;
                    else if (sql[end] == ')') depth--;
                }
                if (depth < 0) end--;
                sql = sql.Substring(0, limit.Index) + sql.Substring(limit.Index + limit.Length, end - limit.Index - limit.Length) + " LIMIT " + top.Groups[3].Value + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>
        /// The type closing a CAST, such as "AS datetime2)", in the name MariaDB's CAST accepts.
        /// </summary>
        private static string CastType(Match cast)
        {
            switch (cast.Groups[1].Value.ToLowerInvariant())
            {
                case "datetime": case "datetime2": return "AS datetime(6))";
                case "bit": case "tinyint": case "smallint": case "int": case "bigint": return "AS signed)";
                case "nvarchar": case "varchar": case "nchar": case "char": return "AS char)";
                case "float": case "real": return "AS double)";
                default: return cast.Value;
            }
        }

        private static int LiteralEnd(string sql, int start)
        {
            for (var end = start + 1; end < sql.Length; end++)
            {
                if (sql[end] != '\'') continue;
                if (end + 1 < sql.Length && sql[end + 1] == '\'') end++;
                else return end;
            }
            return sql.Length - 1;
        }
    }
}
