/*
 * Wraps a MySQL connection that opens itself when constructed and adds helpers that run commands
 * on it. Commands are built from SQL text, binding each argument's ToString value to @param1 and
 * @param2. Table backup and restore instead splice two values into SELECT INTO OUTFILE and LOAD
 * DATA INFILE statements: a path quoted by SqlHelpers with separators off, and a backtick-quoted
 * table name. Both statements use '^~' as the field delimiter, so a backup file can be loaded
 * back. Disposing closes the connection before the base class releases it.
 */
using CoreLab.MySql;
using System;
using System.Diagnostics;
using System.Data;
using System.IO;

namespace QuavaRia
{
    public class MySqlConnectionHelper : MySqlConnection 
    {
        public MySqlConnectionHelper (String strConnection)
        {
            // The connection string has to be set before Open is called.
            ConnectionString = strConnection;
            Open();
            Debug.Assert(State == ConnectionState.Open);
            // Debug.Assert only fires in debug builds; this check makes release builds also throw
            // unless the connection ended up open.
            if( State != ConnectionState.Open )
                throw new JalraliaException("ctr - unexpected 1 state = " + State.ToString());
        }
        // NOTE: this function is critical to remember to close anything that we might have accessed
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
            }
            // The connection is closed whether or not disposing is true.
            base.Close();
            base.Dispose(disposing);
        }
        public String ExecuteSelectAndGetColAsString (MySqlCommand cmd, int izCol) 
        {
            // Throws, reporting the current state, unless the connection is open.
            bool bRet = State == ConnectionState.Open;
            if( !bRet )
                throw new JalraliaException("ctr - unexpected 1 state = " + State.ToString());
            MySqlDataReader rs = cmd.ExecuteReader();
            String strRet = "";
            {
                // Only the first row is used. An empty result returns an empty string; otherwise
                // the method returns column izCol (zero-based) of that row as a string.
                bool b1 = rs.Read();
                bRet = !rs.HasRows;
                if( !bRet )
                {
                    strRet = rs.GetString(izCol);
                }
            }
            // Closing the reader frees the connection for its next command.
            rs.Close();
            return strRet;
        }
        // to build MySqlCommand for string 
        public MySqlCommand BuildMySqlCommand(String mySql)
        {
            MySqlCommand cmd = new MySqlCommand(mySql, this);
            cmd.CommandType = CommandType.Text;

            return cmd;
        }
        public MySqlCommand BuildMySqlCommand(String mySql, Object param1)
        {
            MySqlCommand cmd = BuildMySqlCommand(mySql);
            // The SQL text must use the placeholder @param1. A null argument throws here because
            // ToString is called on it.
            MySqlParameter p0 = cmd.Parameters.Add(new MySqlParameter("@param1", param1.ToString()));
            return cmd;
        }
        public MySqlCommand BuildMySqlCommand(String mySql, Object param1, Object param2)
        {
            MySqlCommand cmd = BuildMySqlCommand(mySql);
            MySqlParameter p0 = cmd.Parameters.Add(new MySqlParameter("@param1", param1.ToString()));
            MySqlParameter p1 = cmd.Parameters.Add(new MySqlParameter("@param2", param2.ToString()));
            return cmd;
        }
        public long GetLastInsertId()
        {
            // last_insert_id() is kept per connection, so this returns the id from the latest
            // insert run on this same connection.
            MySqlCommand cmd = new MySqlCommand("select last_insert_id()", this);

            MySqlDataReader rs = cmd.ExecuteReader();
            rs.Read();
            // Throws if the query returns no row.
            if (!rs.HasRows)
                throw new JalraliaException("idp - no id");
            long n = rs.GetInt64(0);
            rs.Close();
            return n;
        }
        public void BackupTableToFile( String strTableName, String strFilePath )
        {
            Debug.Assert(!String.IsNullOrEmpty(strTableName));
            Debug.Assert(!String.IsNullOrEmpty(strFilePath));
            Debug.Assert(!File.Exists(strFilePath));

            FileHelpers.ZapFile(strFilePath);
            
            SqlHelpers hlpSql = new SqlHelpers(false);
            String strSql     = "SELECT * INTO OUTFILE " + hlpSql.AddSQLString(strFilePath) + 
                " CHARACTER SET 'utf8' FIELDS TERMINATED BY '^~' FROM " +
                QuoteTableName(strTableName);                
            MySqlCommand cmd = new MySqlCommand(strSql, this );
            int nRet = cmd.ExecuteNonQuery();
        }
        public void LoadTableFromFile(String strTableName, String strFilePath)
        {
            Debug.Assert(!String.IsNullOrEmpty(strTableName));
            Debug.Assert(!String.IsNullOrEmpty(strFilePath));
            // The assertion and the check below refuse the load whenever Direct is set, in debug
            // and release builds alike.
            Debug.Assert(!Direct, "no transaction here ... coming soon");
            if (Direct)
                throw new JalraliaException("no transaction here ... coming soon");
            
            if (!File.Exists(strFilePath))
                throw new FileLoadException("Tried to load database table from missing file.", strFilePath);

            // nothing to load from empty files
            if (FileHelpers.GetFileSize(strFilePath) == 0L)
                return;

            // as elsewhere, use a simple SQL string and ignore the connection format
            SqlHelpers hlpSql = new SqlHelpers(false);
            // With REPLACE, a row whose unique key matches an existing row overwrites that row
            // instead of failing. The '^~' delimiter matches the one BackupTableToFile writes.
            String strSql = "LOAD DATA INFILE " + hlpSql.AddSQLString(strFilePath ) + 
                " REPLACE INTO TABLE " + QuoteTableName(strTableName) + " FIELDS TERMINATED BY '^~'";
            MySqlCommand cmd = new MySqlCommand(strSql, this);
            int nRet = cmd.ExecuteNonQuery();
        }
        public long ExecuteCmd(MySqlCommand cmd)
        {
            MySqlDataReader rs = cmd.ExecuteReader();

            long nRows = 0;
            rs.Read();
            if (rs.HasRows)
            {
                // Returns the reader's RecordCount when at least one row exists, else 0. The first
                // row is read only to test HasRows.
                nRows = rs.RecordCount;
            }
            rs.Close();
            return nRows;
        }
        // quotes each part of a (possibly qualified) table name as a MySQL identifier
        private static String QuoteTableName(String strTableName)
        {
            if (String.IsNullOrEmpty(strTableName))
                return strTableName;
            String[] parts = strTableName.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                String part = parts[i];
                // A part already wrapped in backticks is left as it is. Any other part is wrapped,
                // with its inner backticks doubled: db.my`t becomes `db`.`my``t`.
                if (part.Length >= 2 && part.StartsWith("`") && part.EndsWith("`"))
                    continue;
                parts[i] = "`" + part.Replace("`", "``") + "`";
            }
            return String.Join(".", parts);
        }
    }
}
