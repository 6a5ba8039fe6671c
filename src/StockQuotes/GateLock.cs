using System.Data;
using Mono.Data.Sqlite;

namespace StockQuotes
{
    /// <summary>
    /// The program's SQLite database, a file in the program's folder. Table gp holds the watchlist
    /// codes and is created when missing; creating a GateLock opens nothing.
    /// </summary>
    internal class GateLock
    {
        private string _connectionString = "Data Source=" + AppPaths.StartupPath + "gp.db";

        /// <summary>
        /// Runs one statement with the values bound in order to @p0, @p1, ...
        /// </summary>
        public void set(string sql, params object[] values)
        {
            using (SqliteConnection connection = this.open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        public DataTable get(string sql)
        {
            DataTable table = new DataTable();
            using (SqliteConnection connection = this.open())
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(sql, connection))
                adapter.Fill(table);
            return table;
        }

        private SqliteConnection open()
        {
            SqliteConnection connection = new SqliteConnection(this._connectionString);
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("create table if not exists gp (gpcode text primary key)", connection))
                command.ExecuteNonQuery();
            return connection;
        }
    }
}
