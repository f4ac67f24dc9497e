/*
 * Reads and maintains user rows in the SQLite login table and checks credentials against a remote
 * service. The CRUD methods bind @-named SQLiteParameter arrays and go through SQLiteHelper with
 * CONN_STRING. Reads build LoginInfo objects with trimmed string columns. ExcluirUsuario also
 * clears the user's log and config rows, then removes any perfil row that no config row still
 * references. AutenticaUsuario is static: it takes a LoginInfo by ref and, on success, writes the
 * returned cripto value back into it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace AssinaSeldeTiaCore.DAO
{
    public class Login
    {
        #region Queries

        private const string SELECT_LOGIN = "SELECT id, chave, senha, nome FROM login";
        private const string SELECT_LOGIN_CHAVE = "SELECT id, chave, senha, nome FROM login WHERE chave=@chave";
        private const string SELECT_LOGIN_ID = "SELECT id, chave, senha, nome FROM login WHERE id=@id";
               
        private const string INSERT_LOGIN = "INSERT INTO login(chave, senha, nome) values (@chave, @senha, @nome)";

        private const string UPDATE_LOGIN = "UPDATE login SET senha=@senha, nome=@nome WHERE id=@id";
        private const string UPDATE_LOGIN_SENHA = "UPDATE login SET senha=@senha WHERE id=@id";

        private const string DELETE_LOGIN = "DELETE FROM login WHERE id=@id";
        private const string DELETE_LOG = "DELETE FROM log WHERE id=@id";
        private const string DELETE_CONFIG = "DELETE FROM config WHERE id=@id";
        /// <summary>
        /// Deletes by absence rather than by id. Every perfil whose id no config row refers to is
        /// removed, so running it after config rows are deleted sweeps up the profiles they left
        /// orphaned.
        /// </summary>
        private const string DELETE_PERFIL = "DELETE FROM perfil WHERE id NOT IN (SELECT id_perfil FROM config)";

        #endregion Queries

        #region Parameters

        protected const string PARM_ID = "@id";
        protected const string PARM_CHAVE = "@chave";
        protected const string PARM_SENHA = "@senha";
        protected const string PARM_NOME = "@nome";

        #endregion Parameters

        //INCLUIR
        public void Incluir(AssinaSeldeTiaCore.DAO.LoginInfo login)
        {
            SQLiteParameter[] parms = null;

            parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_CHAVE, DbType.String),
                    new SQLiteParameter(PARM_SENHA, DbType.String),
                    new SQLiteParameter(PARM_NOME, DbType.String)
                                                  };

            parms[0].Value = login.Chave;
            parms[1].Value = login.Senha;
            parms[2].Value = login.Nome;

            try
            {
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, INSERT_LOGIN, parms);
            }
            catch
            {
                throw;
            }
        }

        //EXCLUIR
        public void ExcluirUsuario(LoginInfo login)
        {
            SQLiteParameter[] parms = null;

            parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_ID, DbType.Int32)
                                          };

            // The same single @id parameter array is reused by the three id-based deletes below.
            parms[0].Value = login.Id;

            try
            {
                // Order matters: log, login and config rows are removed for the id first.
                // DELETE_PERFIL comes last so that it sees the config table without this user's
                // rows.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, DELETE_LOG, parms);
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, DELETE_LOGIN, parms);
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, DELETE_CONFIG, parms);
                // Passes null parameters because the statement has no placeholders.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, DELETE_PERFIL, null);
            }
            catch
            {
                throw;
            }
        }

        //OBTER LOGIN PELO CHAVE
        public LoginInfo ObterLoginPeloChave(string chave)
        {
            // Stays null when no row matches, so callers must check for null.
            AssinaSeldeTiaCore.DAO.LoginInfo login = null;

            SQLiteParameter[] parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_CHAVE, DbType.String)
                                                          };

            parms[0].Value = chave;

            try
            {
                using (SQLiteDataReader dr = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_LOGIN_CHAVE, parms))
                {
                    // Each row overwrites login, so if several rows share the chave, the last one
                    // read is returned.
                    while (dr.Read())
                    {
                        login = new LoginInfo();
                        // Goes through the string form of the column, so a non-numeric or null id
                        // makes int.Parse throw, which reaches the caller.
                        login.Id = int.Parse(dr["id"].ToString());
                        login.Chave = dr["chave"].ToString().Trim();
                        login.Senha = dr["senha"].ToString().Trim();
                        login.Nome = dr["nome"].ToString().Trim();
                    }

                    dr.Close();
                }
                return login;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //OBTER LOGIN PELO ID
        public LoginInfo ObterLoginPeloID(int id)
        {
            // Same pattern as the lookup by chave: null when no row, the last row wins.
            AssinaSeldeTiaCore.DAO.LoginInfo login = null;

            SQLiteParameter[] parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_ID, DbType.Int32)
                                                          };

            parms[0].Value = id;

            try
            {
                using (SQLiteDataReader dr = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_LOGIN_ID, parms))
                {
                    while (dr.Read())
                    {
                        login = new LoginInfo();
                        login.Id = int.Parse(dr["id"].ToString());
                        login.Chave = dr["chave"].ToString().Trim();
                        login.Senha = dr["senha"].ToString().Trim();
                        login.Nome = dr["nome"].ToString().Trim();
                    }

                    dr.Close();
                }
                return login;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //OBTER LIST DE LOGIN
        public List<LoginInfo> ObterListaDeLogin()
        {
            // Returns an empty list, not null, when the table has no rows.
            List<AssinaSeldeTiaCore.DAO.LoginInfo> listaDeLogins = new List<LoginInfo>();
            AssinaSeldeTiaCore.DAO.LoginInfo login = null;

            try
            {
                using (SQLiteDataReader dr = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_LOGIN, null))
                {
                    while (dr.Read())
                    {
                        login = new LoginInfo();
                        login.Id = int.Parse(dr["id"].ToString());
                        login.Chave = dr["chave"].ToString().Trim();
                        login.Senha = dr["senha"].ToString().Trim();
                        login.Nome = dr["nome"].ToString().Trim();

                        listaDeLogins.Add(login);
                    }

                    dr.Close();
                }
                return listaDeLogins;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //INTEGRAÇÃO
        public static bool AutenticaUsuario(ref LoginInfo context, bool bExibeMensagem = true)
        {
            // Only Chave and Senha are sent. Id and IdPerfil pick the service instance through
            // ServicoWS.GetInstance.
            string chave = "";
            string senha = "";
            string cripto = "";
            string mensagem = "";

            try
            {
                chave = context.Chave;
                senha = context.Senha;
                ServicoWS servico = new ServicoWS();
                // A false result means the service rejected the credentials. Its message is passed
                // through Util.SuporteXML.trataErro before being shown.
                if (!servico.GetInstance(context.Id, context.IdPerfil).AutenticacaoV2(chave, senha, ref cripto, ref mensagem))
                {
                    if (bExibeMensagem)
                    {
                        // Shown only when bExibeMensagem is true, so callers without a UI pass
                        // false and rely on the return value alone.
                        MessageBox.Show(Util.SuporteXML.trataErro(mensagem) + ". Entre em contato com a SeldeTia.", "Atenção", MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning);
                    }
                    return false;
                }
                // context.Cripto changes only on success, so a failed call leaves the previous
                // value in place.
                context.Cripto = cripto;
                return true;
            }
            catch (Exception errors)
            {
                // Any exception, from creating the service to the remote call, is turned into
                // false here and is never rethrown.
                if (bExibeMensagem)
                {
                    MessageBox.Show(errors.Message + ". Entre em contato com a SeldeTia.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
        }

        //ALTERAR
        public void AlterarSenha(LoginInfo loginInfo)
        {            
            SQLiteParameter[] parms = null;

            parms = new SQLiteParameter[]{                    
                    new SQLiteParameter(PARM_SENHA, DbType.String),
                    new SQLiteParameter(PARM_ID, DbType.Int32)
                                          };
            
            // Only senha is changed, matched by Id. Chave and nome stay as stored.
            parms[0].Value = loginInfo.Senha;
            parms[1].Value = loginInfo.Id;

            try
            {
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, UPDATE_LOGIN_SENHA, parms);
            }
            catch
            {
                throw;
            }
        }

    }
}
