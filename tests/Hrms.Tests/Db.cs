using MySql.Data.MySqlClient;
using FaceTransfer;
using Xunit;

// ConnectionClass keeps one static connection and the tests change the environment,
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hrms.Tests
{
    static class Db
    {
        // Opens a connection as the program does: Connection(), then OpenConnection().
        public static MySqlConnection Open()
        {
            ConnectionClass connectionClass = new ConnectionClass();
            MySqlConnection connection = connectionClass.Connection();
            Assert.True(connectionClass.OpenConnection());
            return connection;
        }

        // Runs SQL whose values are @p0, @p1, ...; gives the first column of the first row.
        public static object Exec(MySqlConnection connection, string sql, params object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd.ExecuteScalar();
        }
    }
}
