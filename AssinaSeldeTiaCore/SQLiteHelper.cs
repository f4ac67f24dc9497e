/*
 * Static SQLite helpers. PreparaComando opens a new connection and builds the command with any
 * parameters. ExecuteNonQuery, ExecuteScalar and ExecuteDataSet dispose their connection before
 * returning. ExecuteReader hands its connection to the returned reader, so the caller must close
 * or dispose the reader.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Runs commands against SLAssina.sqlite under the install path. Each call opens its own
    /// connection; ExecuteReader leaves it open until the reader is closed.
    /// </summary>
    public class SQLiteHelper
    {
        public static string CONN_STRING
        {
            // Rebuilt on every read from PegaCaminhoApp, so it follows the current install path.
            get { return "Data Source=" + Path.Combine(Configuracoes.PegaCaminhoApp(), "SLAssina.sqlite"); }
        }

        public static int ExecuteNonQuery(string connString, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connString))
            using (SQLiteCommand cmd = PreparaComando(conn, cmdType, cmdText, cmdParms))
            {
                // Returns the number of rows the statement changed.
                return cmd.ExecuteNonQuery();
            }
        }

        public static SQLiteDataReader ExecuteReader(string connString, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            SQLiteConnection conn = new SQLiteConnection(connString);
            try
            {
                // CloseConnection makes closing the reader close the connection too.
                return PreparaComando(conn, cmdType, cmdText, cmdParms).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If the command fails before a reader exists, the connection is closed here and
                // the exception rethrown.
                conn.Close();
                throw;
            }
        }

        public static object ExecuteScalar(string connString, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connString))
            using (SQLiteCommand cmd = PreparaComando(conn, cmdType, cmdText, cmdParms))
            {
                // Returns the first column of the first row, or null when there are no rows.
                return cmd.ExecuteScalar();
            }
        }

        public static DataSet ExecuteDataSet(string connString, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connString))
            using (SQLiteCommand cmd = PreparaComando(conn, cmdType, cmdText, cmdParms))
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // Fill reads every result set into tables, so the DataSet stays usable after the
                // connection closes.
                da.Fill(ds);
                return ds;
            }
        }

        private static SQLiteCommand PreparaComando(SQLiteConnection conn, CommandType cmdType, string cmdText, SQLiteParameter[] cmdParms)
        {
            // The connection is opened here, so every caller gets a command that is ready to run.
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            // A null parameter array, as well as an empty one, adds no parameters.
            if (cmdParms != null)
                cmd.Parameters.AddRange(cmdParms);
            return cmd;
        }
    }
}
