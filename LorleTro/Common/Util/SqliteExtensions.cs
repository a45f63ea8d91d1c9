/*
 * Every helper goes through Command, which binds a dictionary as :name parameters before the
 * command runs as a scalar, a non-query or a reader. Insert builds its column list and
 * placeholders from the same keys, and the record helpers read columns by name from the readers
 * ExecuteQuery returns, with Deserialize mapping rows lazily.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mono.Data.Sqlite;

namespace LorleTro.Common.Util
{
    /// <summary>
    /// Command helpers on the shared connection. Values always travel as parameters; table and
    /// column names come from code.
    /// </summary>
    public static class SqliteExtensions
    {
        /// <summary>
        /// Keys are given without the colon, which is added here; a null value is bound as DBNull
        /// so SQLite stores NULL.
        /// </summary>
        private static Microsoft.Data.Sqlite.SqliteCommand Command(SqliteConnection conn, string sql, Dictionary<string, object> p)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            if (p != null)
            {
                foreach (var kv in p)
                {
                    cmd.Parameters.AddWithValue(":" + kv.Key, kv.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }

        public static T ExecuteScalar<T>(this SqliteConnection conn, string sql, Dictionary<string, object> p = null)
        {
            using (var cmd = Command(conn, sql, p))
            {
                var value = cmd.ExecuteScalar();
                // Both no row and a NULL column land here, so SELECT MAX(Version) on an empty
                // table gives 0 for int and null for int?.
                if (value == null || value is DBNull)
                {
                    return default(T);
                }
                // Nullable targets convert to their underlying type, so a stored 64-bit integer
                // becomes an int for T = int or int?; a value too large for T throws.
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }

        public static int ExecuteNonQuery(this SqliteConnection conn, string sql, Dictionary<string, object> p = null)
        {
            using (var cmd = Command(conn, sql, p))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The reader owns its command; disposing the reader is enough.
        /// </summary>
        public static IDataReader ExecuteQuery(this SqliteConnection conn, string sql, Dictionary<string, object> p = null)
        {
            return Command(conn, sql, p).ExecuteReader();
        }

        public static void Insert(this SqliteConnection conn, string table, Dictionary<string, object> values)
        {
            // Example: keys Id and Status give INSERT INTO Jobs (Id, Status) VALUES (:Id,
            // :Status), so each key serves as both column name and parameter name.
            var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table,
                string.Join(", ", values.Keys), string.Join(", ", values.Keys.Select(k => ":" + k)));
            conn.ExecuteNonQuery(sql, values);
        }

        public static void DropTable(this SqliteConnection conn, string table)
        {
            conn.ExecuteNonQuery(string.Format("DROP TABLE IF EXISTS {0}", table));
        }

        /// <summary>
        /// Rows are read only while the result is enumerated, so the reader must stay open until
        /// then and can be walked once; it is not disposed here.
        /// </summary>
        public static IEnumerable<T> Deserialize<T>(this IDataReader reader, Func<IDataReader, T> read)
        {
            while (reader.Read())
            {
                yield return read(reader);
            }
        }

        public static string GetString(this IDataRecord record, string column)
        {
            int i = record.GetOrdinal(column);
            return record.IsDBNull(i) ? null : record.GetString(i);
        }

        public static int GetInt32(this IDataRecord record, string column)
        {
            return record.GetInt32(record.GetOrdinal(column));
        }

        public static long GetInt64(this IDataRecord record, string column)
        {
            return record.GetInt64(record.GetOrdinal(column));
        }

        /// <summary>
        /// Null for a null column or a name that is not a member.
        /// </summary>
        public static TEnum? GetEnum<TEnum>(this IDataRecord record, string column) where TEnum : struct
        {
            TEnum value;
            var text = record.GetString(column);
            return text != null && Enum.TryParse(text, out value) ? value : (TEnum?)null;
        }
    }
}
