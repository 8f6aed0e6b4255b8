/*
 * Locates and prepares the site's SQLite database. getConnectionString picks the database file,
 * and CreateDatabase uses that same string to build the schema on first run.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;
using Mono.Data.Sqlite;

namespace ValbeDex.Models
{
    public static class Utilities
    {
        /// <summary>The SQLite connection string of the site (Web.config "ValbeDex"; VALBEDEX_DB names another database file).</summary>
        public static string getConnectionString()
        {
            string file = Environment.GetEnvironmentVariable("VALBEDEX_DB");
            // A non-empty VALBEDEX_DB overrides Web.config and is used as the file path as given,
            // with no App_Data substitution.
            if (!string.IsNullOrEmpty(file))
                return "Data Source=" + file + ";Version=3;";
            string conn = ConfigurationManager.ConnectionStrings["ValbeDex"].ConnectionString;
            // |DataDirectory| is replaced by the physical App_Data folder of the site.
            return conn.Replace("|DataDirectory|", HostingEnvironment.MapPath("~/App_Data"));
        }

        /// <summary>Creates the database from App_Data/schema.sql when its file does not exist yet.</summary>
        public static void CreateDatabase()
        {
            // The builder parses Data Source from the same string, so the existence check looks at
            // the file the connection will open.
            var builder = new SqliteConnectionStringBuilder(getConnectionString());
            if (File.Exists(builder.DataSource))
                return;
            using (var conn = new SqliteConnection(getConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Opening the connection creates the empty file, and the whole of schema.sql
                    // then runs as one command text.
                    cmd.CommandText = File.ReadAllText(HostingEnvironment.MapPath("~/App_Data/schema.sql"));
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
