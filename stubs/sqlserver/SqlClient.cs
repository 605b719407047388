// SQL Server stand-in: the System.Data.SqlClient classes that the service calls, compiled into it, where they take
// precedence over System.Data's own (warning CS0436). Each call is handed on to PostgreSQL through Npgsql; the T-SQL
// that PostgreSQL cannot take as written is rewritten first, and tsql.sql supplies the rest (isnull, getdate, ...).
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal NpgsqlConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new NpgsqlConnection(connectionString);
        }

        public ConnectionState State
        {
            get { return Connection.State; }
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(Connection.BeginTransaction(), this);
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class SqlTransaction
    {
        internal NpgsqlTransaction Transaction;

        internal SqlTransaction(NpgsqlTransaction transaction, SqlConnection connection)
        {
            Transaction = transaction;
            Connection = connection;
        }

        // The transaction's connection, null once it is committed or rolled back.
        public SqlConnection Connection { get; private set; }

        public void Commit()
        {
            Connection = null;
            Transaction.Commit();
        }

        public void Rollback()
        {
            Connection = null;
            Transaction.Rollback();
        }
    }

    public class SqlParameter
    {
        public string ParameterName;
        public object Value;

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }

    public class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            SqlParameter parameter = new SqlParameter(parameterName, value);
            Add(parameter);
            return parameter;
        }
    }

    public class SqlCommand : IDisposable
    {
        string commandText;
        SqlConnection connection;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
            CommandType = CommandType.Text;
            Parameters = new SqlParameterCollection();
        }

        public CommandType CommandType { get; set; }

        public SqlParameterCollection Parameters { get; private set; }

        /// <summary>
        /// This stub keeps the transaction, but ToNpgsql never reads it. SqlClient instead throws
        /// on execution when the command's connection has a pending local transaction that the
        /// command does not carry.
        /// </summary>
        public SqlTransaction Transaction { get; set; }

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand command = ToNpgsql())
            {
                // A procedure is a function here that answers the rows it changed.
                return CommandType == CommandType.StoredProcedure ? Convert.ToInt32(command.ExecuteScalar()) : command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
        }

        internal NpgsqlCommand ToNpgsql()
        {
            string text = commandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                List<string> arguments = new List<string>();
                foreach (SqlParameter parameter in Parameters)
                {
                    arguments.Add(parameter.ParameterName.TrimStart('@') + " => " + parameter.ParameterName);
                }
                text = "SELECT * FROM " + text + "(" + string.Join(", ", arguments) + ")";
            }
            NpgsqlCommand command = new NpgsqlCommand();
            command.Connection = connection.Connection;
            command.CommandText = Rewrite(text, command);
            return command;
        }

        // Rewrites the T-SQL that PostgreSQL cannot take, outside string literals, and gives each use of a
        // parameter a value of its own, untyped, so that PostgreSQL converts it to the column's type as SQL Server does.
        string Rewrite(string text, NpgsqlCommand command)
        {
            List<string> literals = new List<string>();
            string sql = Regex.Replace(text, "'(?:[^']|'')*'", delegate (Match m)
            {
                literals.Add(m.Value);
                return "\u0001" + (literals.Count - 1) + "\u0002";
            });
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            sql = Regex.Replace(sql, "\\bN(?=\u0001)", "");
            sql = Regex.Replace(sql, @"\(\s*NOLOCK\s*\)", "", options);
            sql = Regex.Replace(sql, @"\bVarbinary\s*\(\s*MAX\s*\)", "bytea", options);
            sql = Regex.Replace(sql, @"\bDatepart\s*\(\s*(\w+)\s*,", "date_part('$1',", options);
            sql = sql.Replace("=~", "= ~");
            sql = Regex.Replace(sql, @"\bSET\s+\w+\.(\w+)\s*=", "SET $1 =", options);
            sql = Regex.Replace(sql, @"\bUPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(\w+)\s+INNER\s+JOIN\s+\1\s+ON\s+(.*?)\s+WHERE\s+(.*?)\s*(;|$)", "UPDATE $1 SET $2 FROM $3 WHERE ($4) AND ($5)$6", options);
            Match top;
            while ((top = Regex.Match(sql, @"\bTOP\s*\(?\s*(\d+)\s*\)?", options)).Success)
            {
                int end = top.Index, depth = 0;
                for (; end < sql.Length && depth >= 0 && !(depth == 0 && sql[end] == ';'); end++)
                {
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                if (depth < 0)
                {
                    end--;
                }
                sql = sql.Substring(0, end) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
                sql = sql.Remove(top.Index, top.Length);
            }
            sql = Regex.Replace(sql, @"@(\w+)", delegate (Match m)
            {
                SqlParameter parameter = Parameters.Find(p => string.Equals(p.ParameterName.TrimStart('@'), m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    return m.Value;
                }
                string name = "p" + command.Parameters.Count;
                // SqlClient sends each parameter with a type inferred from its value. Here every
                // value goes as text of unknown type, so a DateTime becomes yyyy-MM-dd HH:mm:ss
                // and loses its fractional seconds.
                command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = ToText(parameter.Value) });
                return "@" + name;
            });
            return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        static object ToText(object value)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class SqlDataAdapter
    {
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (NpgsqlCommand command = SelectCommand.ToNpgsql())
            {
                return new NpgsqlDataAdapter(command).Fill(dataTable);
            }
        }
    }
}
