using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Data.Sqlite;

namespace ServiceLink
{
    /// <summary>
    /// The data layer's access to the SQLite database. The arguments of a statement are named @p0, @p1, ...
    /// in their order; a row becomes an object by matching its column names to the object's property names.
    /// </summary>
    public static class Db
    {
        static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        static SqliteConnection Open()
        {
            var conn = new SqliteConnection(ValbeDex.Models.Utilities.getConnectionString());
            conn.Open();
            using (var cmd = Command(conn, "PRAGMA foreign_keys = ON; PRAGMA busy_timeout = 5000;", new object[0]))
                cmd.ExecuteNonQuery();
            return conn;
        }

        public static List<T> List<T>(string sql, params object[] args) where T : new()
        {
            var list = new List<T>();
            using (var conn = Open())
            using (var cmd = Command(conn, sql, args))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A column such as "categoryid" fills the property CategoryID. Columns
                        // with no writable property are skipped, and NULL columns leave the
                        // property at its default value.
                        PropertyInfo property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property != null && property.CanWrite && !reader.IsDBNull(i))
                            property.SetValue(item, To(reader.GetValue(i), property.PropertyType));
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>The first row, or an empty object when nothing matches.</summary>
        public static T One<T>(string sql, params object[] args) where T : new()
        {
            var list = List<T>(sql, args);
            return list.Count > 0 ? list[0] : new T();
        }

        public static int Execute(string sql, params object[] args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, args))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>Runs an INSERT and gives the new row's id.</summary>
        public static int Insert(string sql, params object[] args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql + "; SELECT last_insert_rowid();", args))
                return Convert.ToInt32(cmd.ExecuteScalar());
        }

        public static T Scalar<T>(string sql, params object[] args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, args))
            {
                object value = cmd.ExecuteScalar();
                // When there is no row or the value is NULL, the result is default(T); for numeric
                // types this is 0.
                return value == null || value is DBNull ? default(T) : (T)To(value, typeof(T));
            }
        }

        static object To(object value, Type type)
        {
            // Nullable types are unwrapped first, so an int? property is converted as an int.
            // SQLite integers arrive as long: a nonzero value becomes true for bool, text is
            // parsed as a DateTime with the current culture, and other values go through
            // ChangeType. For example, long 5 becomes int 5, while a value too large for int
            // throws.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(bool))
                return Convert.ToInt64(value) != 0;
            if (target == typeof(DateTime))
                return value is string ? DateTime.Parse((string)value) : Convert.ToDateTime(value);
            if (target == typeof(string))
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
