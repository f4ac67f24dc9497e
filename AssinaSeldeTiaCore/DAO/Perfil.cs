/*
 * Reads and writes rows of the perfil table in SQLite, carrying each row as a PerfilInfo with an
 * id and a name. Every query is a fixed SQL string with @id or @nome bound as a parameter, run
 * through SQLiteHelper on its CONN_STRING. The single-row lookups build a new PerfilInfo for each
 * row the reader returns, so the last matching row wins and no match leaves null. ExistePerfil
 * builds on ObterPerfilPeloNome. Excluir deletes the profile's configs through Config before it
 * deletes the profile row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace AssinaSeldeTiaCore.DAO {
    public class PerfilInfo {

        private int _id;
        private string _nome = "";

        public PerfilInfo() {

        }

        public PerfilInfo(int id, string nome) {
            _id = id;
            _nome = nome;
        }

        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        public string Nome {
            get { return _nome; }
            set { _nome = value; }
        }

    }
    public class Perfil {

        private const string SELECT_PERFIL           = "SELECT id, nome FROM perfil";
        private const string SELECT_PERFIL_ID        = "SELECT id, nome FROM perfil WHERE id=@id";
        private const string SELECT_PERFIL_NOME      = "SELECT id, nome FROM perfil WHERE nome=@nome";
        /// <summary>
        /// Runs two statements in one command: the insert, then a read of the AUTOINCREMENT counter
        /// that sqlite_sequence keeps for the table named PERFIL. Incluir returns that value as the
        /// new id.
        /// </summary>
        private const string INSERT_PERFIL           = "INSERT INTO perfil(nome) values (@nome);SELECT seq FROM sqlite_sequence WHERE name='PERFIL'";
        private const string UPDATE_PERFIL           = "UPDATE perfil SET nome=@nome WHERE id=@id";
        private const string DELETE_PERFIL           = "DELETE FROM perfil WHERE id=@id";


        protected const string PARM_ID               = "@id";
        protected const string PARM_NOME             = "@nome";

        /// <summary>
        /// Takes the scalar from INSERT_PERFIL, turns it into text and parses it as an int. The
        /// bare throw passes any failure on with its stack trace intact.
        /// </summary>
        public int Incluir(PerfilInfo perfil) {

            SQLiteParameter[] cmdParm = {
                new SQLiteParameter(PARM_NOME, DbType.String)
                
            };
            cmdParm[0].Value = perfil.Nome;
            
            try {
                return int.Parse(SQLiteHelper.ExecuteScalar(SQLiteHelper.CONN_STRING, CommandType.Text, INSERT_PERFIL, cmdParm).ToString());
            }
            catch {
                throw;
            }
 
        }

        /// <summary>
        /// The id argument goes only to Config.Excluir, alongside perfil.Id. DELETE_PERFIL picks
        /// the row to remove by perfil.Id alone, and it runs only after the config deletion
        /// returns.
        /// </summary>
        public void Excluir(int id, PerfilInfo perfil) {

            SQLiteParameter[] cmdParm = {
                new SQLiteParameter(PARM_ID, DbType.Int32)
            };
            cmdParm[0].Value = perfil.Id;


            try {
                //exlui os configs
                Config config = new Config();
                config.Excluir(id, perfil.Id);

                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, DELETE_PERFIL, cmdParm);
    
            }
            catch {
                throw;
            }
        }


        public PerfilInfo ObterPerfilPeloID(int id) {

            // Stays null when no row has the id, and the caller gets that null back as the result.
            PerfilInfo perfil = null;

            SQLiteParameter[] cmdParm = {
                new SQLiteParameter(PARM_ID, DbType.Int32)
            };

            cmdParm[0].Value = id;

            try {

                using (SQLiteDataReader reader = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_PERFIL_ID, cmdParm)) {

                    while (reader.Read()) {

                        perfil = new PerfilInfo();
                        perfil.Id = int.Parse(reader["id"].ToString());
                        // Names are trimmed on read, so a stored name with leading or trailing
                        // spaces comes back without them.
                        perfil.Nome = reader["nome"].ToString().Trim();

                    }
                    reader.Close();

                }

                return perfil;

            }
            catch (Exception ex) {
                throw ex;
            }

        }

        /// <summary>
        /// Returns an empty list, never null, when the table has no rows. Rows come in whatever
        /// order SQLite yields them, since the query has no ORDER BY.
        /// </summary>
        public List<PerfilInfo> ObterListaDePerfil() {

            List<PerfilInfo> perfils = new List<PerfilInfo>();
            PerfilInfo perfil = null;

            try {

                // Passes no parameters because SELECT_PERFIL has no WHERE clause.
                using (SQLiteDataReader reader = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_PERFIL, null)) {

                    while (reader.Read()) {

                        perfil = new PerfilInfo();
                        perfil.Id = int.Parse(reader["id"].ToString());
                        perfil.Nome = reader["nome"].ToString().Trim();

                        perfils.Add(perfil);
                    }

                    reader.Close();

                }

                return perfils;
            }
            catch (Exception ex) {
                throw ex;
            }


        }

        /// <summary>
        /// Static twin of ObterPerfilPeloID that returns only the name. When no row has the id,
        /// perfil stays null, so reading perfil.Nome throws a NullReferenceException, which the
        /// catch rethrows.
        /// </summary>
        public static string GetNome(int id) {

            PerfilInfo perfil = null;
            SQLiteParameter[] cmdParm = {
                new SQLiteParameter(PARM_ID, DbType.Int32)
            };

            cmdParm[0].Value = id;

            try {

                using (SQLiteDataReader reader = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_PERFIL_ID, cmdParm)) {

                    while (reader.Read()) {

                        perfil = new PerfilInfo();
                        perfil.Id = int.Parse(reader["id"].ToString());
                        perfil.Nome = reader["nome"].ToString().Trim();

                    }
                    reader.Close();

                }

                return perfil.Nome;

            }
            catch (Exception ex) {
                throw ex;
            }

        }

        public PerfilInfo ObterPerfilPeloNome(string nome) {

            PerfilInfo perfil = null;

            SQLiteParameter[] cmdParm = {
                new SQLiteParameter(PARM_NOME, DbType.String)
            };
            // The WHERE clause compares against the stored text, so trimming applies only to the
            // returned name, not to the match.
            cmdParm[0].Value = nome;

            try {

                using (SQLiteDataReader reader = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_PERFIL_NOME, cmdParm)) {

                    while (reader.Read()) {

                        perfil = new PerfilInfo();
                        perfil.Id = int.Parse(reader["id"].ToString());
                        perfil.Nome = reader["nome"].ToString().Trim();

                    }
                    reader.Close();

                }

                return perfil;

            }
            catch (Exception ex) {
                throw ex;
            }

        }

        /// <summary>
        /// Returns true when ObterPerfilPeloNome finds at least one row with that name. Any
        /// exception from the lookup is rethrown.
        /// </summary>
        public bool ExistePerfil(string nome) {

            try {
                if (ObterPerfilPeloNome(nome) == null) {
                    return false;
                }
                else {
                    return true;
                }
            }
            catch (Exception ex) {
                throw ex;
            }

        }

    }
}
