// Stand-in for Mono.Data.Sqlite (the SQLite provider of Xamarin.Android): its SqliteConnection on Microsoft.Data.Sqlite.
namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        /// <summary>
        /// Accepts Mono's "URI=file:path" form as well as Microsoft.Data.Sqlite's own.
        /// </summary>
        public SqliteConnection(string connectionString)
            : base(connectionString.StartsWith("URI=file:") ? "Data Source=" + connectionString.Substring("URI=file:".Length) : connectionString)
        {
        }
    }
}
