using Npgsql;
using System;
using System.Data;

namespace JALLENIX.DATAENTITIES
{
    /// <summary>
    /// Reads the settings table (ParametrosConfig.sql) from PostgreSQL. The connection string comes
    /// from the environment variable DATAENTITIES_CONNECTION; where it is unset, the local database
    /// that setup-db.sh creates is used.
    /// </summary>
    public class ParametrosConfig
    {
        public string parametroKey { get; set; }

        /// <summary>
        /// Returns the rows whose key equals parametroKey, with the columns parametroKey and
        /// parametroValue.
        /// </summary>
        public DataTable ListarFiltro()
        {
            string conexao = Environment.GetEnvironmentVariable("DATAENTITIES_CONNECTION")
                ?? "Host=127.0.0.1;Username=jallenix;Password=jallenix;Database=jallenix";

            using (var connection = new NpgsqlConnection(conexao))
            using (var command = new NpgsqlCommand(
                "SELECT parametroKey AS \"parametroKey\", parametroValue AS \"parametroValue\" " +
                "FROM ParametrosConfig WHERE parametroKey = @parametroKey", connection))
            {
                command.Parameters.AddWithValue("parametroKey", (object)parametroKey ?? DBNull.Value);
                connection.Open();

                DataTable proRetorno = new DataTable();
                using (var reader = command.ExecuteReader())
                {
                    proRetorno.Load(reader);
                }
                return proRetorno;
            }
        }
    }
}
