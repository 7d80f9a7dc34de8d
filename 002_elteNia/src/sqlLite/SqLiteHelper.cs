using System.Data.SQLite;
using System.IO;
using System.Text;

namespace elteNia.sqlLite
{
    /// <summary>
    /// One open connection to the works/cache database. Where-values of ReadTable and
    /// DeleteValuesAND arrive as SQL literals (strings quoted by the caller) and are embedded as
    /// given; values of InsertValues and UpdateValues are plain and bound as parameters, null
    /// stored as ''.
    /// </summary>
    class SqLiteHelper
    {
        private SQLiteConnection connection;

        public SqLiteHelper(string dbPath)
        {
            // Callers pass Windows paths (db\mydb.db); the native library needs this system's separator.
            connection = new SQLiteConnection("Data Source=" + dbPath.Replace('\\', Path.DirectorySeparatorChar));
            connection.Open();
        }

        public SQLiteDataReader ReadTable(string tableName, string[] items, string[] colNames, string[] operations, string[] colValues)
        {
            return ReadTable(tableName, items, colNames, operations, colValues, null);
        }

        /// <summary>
        /// SELECT items FROM tableName WHERE c1 op1 v1 AND ... [tail], e.g. tail
        /// "order by create_time desc limit 0,100".
        /// </summary>
        public SQLiteDataReader ReadTable(string tableName, string[] items, string[] colNames, string[] operations, string[] colValues, string tail)
        {
            string sql = "SELECT " + string.Join(", ", items) + " FROM " + tableName + Where(colNames, operations, colValues);
            if (tail != null)
            {
                sql += " " + tail;
            }
            return new SQLiteCommand(sql, connection).ExecuteReader();
        }

        /// <summary>
        /// Positional: one value per column, in the table's column order.
        /// </summary>
        public int InsertValues(string tableName, string[] values)
        {
            SQLiteCommand command = new SQLiteCommand(connection);
            StringBuilder sql = new StringBuilder("INSERT INTO " + tableName + " VALUES (");
            for (int i = 0; i < values.Length; i++)
            {
                sql.Append(i > 0 ? ", @p" : "@p").Append(i);
                command.Parameters.AddWithValue("@p" + i, values[i] ?? "");
            }
            command.CommandText = sql.Append(")").ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// UPDATE tableName SET c1 = v1, ... WHERE key operation value.
        /// </summary>
        public int UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string value, string operation)
        {
            SQLiteCommand command = new SQLiteCommand(connection);
            StringBuilder sql = new StringBuilder("UPDATE " + tableName + " SET ");
            for (int i = 0; i < colNames.Length; i++)
            {
                sql.Append(i > 0 ? ", " : "").Append(colNames[i]).Append(" = @p").Append(i);
                command.Parameters.AddWithValue("@p" + i, colValues[i] ?? "");
            }
            sql.Append(" WHERE ").Append(key).Append(" ").Append(operation).Append(" @p").Append(colNames.Length);
            command.Parameters.AddWithValue("@p" + colNames.Length, value ?? "");
            command.CommandText = sql.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// DELETE FROM tableName WHERE c1 op1 v1 AND ... (note: values before operations).
        /// </summary>
        public int DeleteValuesAND(string tableName, string[] colNames, string[] colValues, string[] operations)
        {
            return new SQLiteCommand("DELETE FROM " + tableName + Where(colNames, operations, colValues), connection).ExecuteNonQuery();
        }

        private static string Where(string[] colNames, string[] operations, string[] colValues)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < colNames.Length; i++)
            {
                sb.Append(i == 0 ? " WHERE " : " AND ").Append(colNames[i]).Append(" ").Append(operations[i]).Append(" ").Append(colValues[i]);
            }
            return sb.ToString();
        }
    }
}
