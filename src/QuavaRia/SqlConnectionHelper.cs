/*
 * Holds one database connection made through a DbProviderFactory and opened in the constructor,
 * which throws if the connection is not open afterward. BuildDbCommand creates text commands bound
 * to that connection with optional parameters "@p" and "@p2", and the Execute methods run such a
 * command and read only its first result row. Callers construct it, build and execute commands
 * while it is alive, then Dispose it to close the connection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Data.SqlClient;

namespace QuavaRia
{
    public class SqlConnectionHelper : IDisposable
    {
        DbConnection dbConnection = null;
        DbProviderFactory dbProviderFactory = null;
        
        /// <summary>
        /// Opens a connection with the given provider and connection string.
        /// </summary>
        public SqlConnectionHelper(DbProviderFactory dbProviderFactory, 
            string connectionString)
        {
            this.dbProviderFactory = dbProviderFactory;
            dbConnection = dbProviderFactory.CreateConnection();
            dbConnection.ConnectionString = connectionString;
            dbConnection.Open();
            checkConnection();  // This throw an exception if not connected.
        }

        /// <summary>
        /// Throws InvalidOperationException naming the provider type, connection string and state
        /// when the connection is not open; in debug builds the assert fires first.
        /// </summary>
        private void checkConnection()
        {
            Debug.Assert(dbConnection.State == ConnectionState.Open);
            if (dbConnection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException(
                    String.Format("Could not connect to DB ({0}), '{1}', Connection State '{2}'.",
                    DbProviderFactoryName, 
                    dbConnection.ConnectionString, 
                    dbConnection.State.ToString()));
            }
        }

        public DbProviderFactory DbProviderFactory
        {
            get
            {
                return dbProviderFactory;
            }
        }

        /// <summary>
        /// The runtime type name of the factory, such as SqlClientFactory for
        /// System.Data.SqlClient; it is used in error messages.
        /// </summary>
        public string DbProviderFactoryName
        {
            get
            {
                return dbProviderFactory.GetType().Name;
            }
        }

        /// <summary>
        /// Reads only the first row and returns "" when the query yields no rows, null when the
        /// column is DBNull, and otherwise the value read with GetString, so the column must hold a
        /// string. izCol is the zero-based column ordinal.
        /// </summary>
        public string ExecuteSelectAndGetColAsString(DbCommand cmd, int izCol)
        {
            checkConnection();
            DbDataReader reader = cmd.ExecuteReader();
            try
            {

                string strResult = "";
                reader.Read();
                if (reader.HasRows)
                {
                    if (reader.IsDBNull(izCol))
                    {
                        strResult = null;
                    }
                    else
                    {
                        strResult = reader.GetString(izCol);
                    }
                }

                reader.Close();
                return strResult;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Unlike the string version, a query with no rows throws InvalidProgramException; the
        /// column is read with GetInt64, so it must hold a 64-bit integer.
        /// </summary>
        public long ExecuteSelectAndGetColAsLong(DbCommand cmd, int izCol)
        {
            checkConnection();
            DbDataReader reader = cmd.ExecuteReader();
            try
            {
                bool bReadReady = reader.Read();


                if (reader.HasRows)
                {
                    long lResult = reader.GetInt64(izCol);
                    reader.Close();
                    return lResult;
                }
                else
                {
                    throw new InvalidProgramException ("Query did not find any results");
                }
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }
        }

        public DbCommand BuildDbCommand(string sql)
        {
            DbCommand dbCmd = dbProviderFactory.CreateCommand();
            dbCmd.Connection = dbConnection;
            dbCmd.CommandText = sql;
            dbCmd.CommandType = CommandType.Text;
            return dbCmd;
        }

        public DbCommand BuildDbCommand(string sql, object param1)
        {
            DbCommand dbCmd = BuildDbCommand(sql);

            int nParamCount = dbCmd.Parameters.Add(CreateParameter ("@p", param1.ToString()));

            return dbCmd;
        }

        /// <summary>
        /// With no DbType given, the provider infers the parameter type from the value.
        /// </summary>
        public DbParameter CreateParameter(string parameterName, object value)
        {
            DbParameter dbParameter = dbProviderFactory.CreateParameter();
            dbParameter.ParameterName = parameterName;
            dbParameter.Value = value;
            return dbParameter;
        }

        public DbParameter CreateParameter(string parameterName, DbType dbType, object value)
        {
            DbParameter dbParameter = dbProviderFactory.CreateParameter();
            dbParameter.ParameterName = parameterName;
            dbParameter.DbType = dbType;
            dbParameter.Value = value;
            return dbParameter;
        }

        public DbCommand BuildDbCommand(string mySql, object param1, object param2)
        {
            DbCommand dbCmd = BuildDbCommand(mySql);

            int nParamCount = dbCmd.Parameters.Add(CreateParameter ("@p", param1.ToString()));
            nParamCount = dbCmd.Parameters.Add(CreateParameter("@p2", param2.ToString()));
            
            return dbCmd;
        }

        /// <summary>
        /// Expects the command's result to include a column named ChangedRecords and parses its
        /// first-row value, as text, into a long; a command that returns no rows yields 0.
        /// </summary>
        public long ExecuteCmd(DbCommand cmd)
        {
            DbDataReader reader = cmd.ExecuteReader();
            try
            {
                long nChangedRecords = 0;
                bool bReadOk = reader.Read();
                if (reader.HasRows)
                {
                    nChangedRecords = Int64.Parse(reader["ChangedRecords"].ToString());
                }

                reader.Close();
                return nChangedRecords;
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the connection, then disposes it through IDisposable.
        /// </summary>
        public void Dispose()
        {
            dbConnection.Close();

            IDisposable disposableConnection = dbConnection as IDisposable;
            if(disposableConnection !=null)
            {
                disposableConnection.Dispose();
            }
            else
            {
                throw new ApplicationException (
                    String.Format ("{0} Does not support IDisposable.", DbProviderFactoryName)
                    );
            }
        }
        #endregion
    }

}
