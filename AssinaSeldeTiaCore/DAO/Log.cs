/*
 * Logging access for the SQLite log table, with rows carried in LogInfo objects. Incluir writes
 * one row stamped with today's date, and ObterListaDeLogs reads back the rows for one id, perfil
 * and tipo within a date range, ordered by date. Both build positional SQLiteParameter arrays
 * whose names match the @ placeholders in the query constants, and both go through SQLiteHelper
 * with its shared CONN_STRING. Errors from SQLiteHelper are passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace AssinaSeldeTiaCore.DAO
{
    public class Log
    {
        #region Queries

        /// <summary>
        /// The query filters on tipo but does not select that column, so every LogInfo it yields
        /// keeps Tipo at its default empty string. BETWEEN includes both ends, so rows dated
        /// exactly dataInicio or dataFim are returned.
        /// </summary>
        private const string SELECT_LOG_TIPO = "SELECT sequencia, id, id_perfil, data, certificado, arquivo, erro FROM log " +
                                               " WHERE id=@id and id_perfil=@id_perfil and tipo=@tipo and data between @dataInicio and @dataFim ORDER BY data";

        private const string SQL_INSERT_LOG = "INSERT INTO Log (id, id_perfil, data, certificado, arquivo, tipo, erro) VALUES (@id, @id_perfil, @data, @certificado, @arquivo, @tipo, @erro)";

        private const string SQL_DELETE_LOG = "DELETE LOG WHERE id=@id AND id_perfil=@id_perfil";

        #endregion Queries

        #region Parameters

        protected const string PARM_SEQUENCIA = "@sequencia";

        protected const string PARM_ID = "@id";
        protected const string PARM_ID_PERFIL = "@id_perfil";

        protected const string PARM_DATA = "@data";
        protected const string PARM_CERTIFICADO = "@certificado";
        protected const string PARM_ARQUIVO = "@arquivo";
        protected const string PARM_TIPO = "@tipo";
        protected const string PARM_ERRO = "@erro";

        protected const string PARM_DATA_INICIO = "@dataInicio";
        protected const string PARM_DATA_FIM = "@dataFim";

        #endregion Parameters  

        /// <summary>
        /// The array's order must match the index assignments below. Sequencia and Data on loginfo
        /// are ignored: the first is left to the table and the second is replaced by today's date.
        /// </summary>
        public void Incluir(AssinaSeldeTiaCore.DAO.LogInfo loginfo)
        {
            SQLiteParameter[] parms = null;

            parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_ID, DbType.Int32), 
                    new SQLiteParameter(PARM_ID_PERFIL, DbType.Int32),
                    new SQLiteParameter(PARM_DATA, DbType.DateTime),
                    new SQLiteParameter(PARM_CERTIFICADO, DbType.String),
                    new SQLiteParameter(PARM_ARQUIVO, DbType.String),
                    new SQLiteParameter(PARM_TIPO, DbType.String),
                    new SQLiteParameter(PARM_ERRO, DbType.String)
                };

            parms[0].Value = loginfo.Id;
            parms[1].Value = loginfo.IdPerfil;
            // DateTime.Today has no time part, so every entry written on the same day gets the
            // same value, midnight of that day.
            parms[2].Value = DateTime.Today;
            parms[3].Value = loginfo.Certificado;
            parms[4].Value = loginfo.Arquivo;
            parms[5].Value = loginfo.Tipo;
            parms[6].Value = loginfo.Erro;

            try
            {
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, SQL_INSERT_LOG, parms);
            }
            catch
            {
                throw;
            }
        }

        public void ExcluirLog(int id)
        {
        }

        /// <summary>
        /// Builds one new LogInfo per row, in ascending data order, and returns an empty list when
        /// nothing matches. Start and end are bound as DbType.Date.
        /// </summary>
        public List<AssinaSeldeTiaCore.DAO.LogInfo> ObterListaDeLogs(int id, int idperfil, string tipo, DateTime dataInicio, DateTime dataFim)
        {
            List<AssinaSeldeTiaCore.DAO.LogInfo> listaDeLogs = new List<LogInfo>();
            AssinaSeldeTiaCore.DAO.LogInfo loginfo = null;

            SQLiteParameter[] parms = new SQLiteParameter[]{
                    new SQLiteParameter(PARM_ID, DbType.Int32),
                    new SQLiteParameter(PARM_ID_PERFIL, DbType.Int32),
                    new SQLiteParameter(PARM_TIPO, DbType.String),
                    new SQLiteParameter(PARM_DATA_INICIO, DbType.Date),
                    new SQLiteParameter(PARM_DATA_FIM, DbType.Date)
                                                          };

            parms[0].Value = id;
            parms[1].Value = idperfil;
            parms[2].Value = tipo;
            parms[3].Value = dataInicio;
            parms[4].Value = dataFim;

            try
            {
                using (SQLiteDataReader dr = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, CommandType.Text, SELECT_LOG_TIPO, parms))
                {

                    while (dr.Read())
                    {
                        loginfo = new LogInfo();
                        loginfo.Sequencia = AssinaSeldeTiaCore.Util.Conversor.ConverterParaInteiro(dr["sequencia"]);
                        loginfo.Id = AssinaSeldeTiaCore.Util.Conversor.ConverterParaInteiro(dr["id"]);
                        loginfo.IdPerfil = AssinaSeldeTiaCore.Util.Conversor.ConverterParaInteiro(dr["id_perfil"]);
                        loginfo.Data = AssinaSeldeTiaCore.Util.Conversor.ConverterParaData(dr["data"].ToString());
                        loginfo.Certificado = AssinaSeldeTiaCore.Util.Conversor.ConverterParaString(dr["certificado"].ToString());
                        loginfo.Arquivo = AssinaSeldeTiaCore.Util.Conversor.ConverterParaString(dr["arquivo"].ToString());
                        loginfo.Erro = AssinaSeldeTiaCore.Util.Conversor.ConverterParaString(dr["erro"].ToString());

                        listaDeLogs.Add(loginfo);
                    }

                    // The using block also disposes the reader, so this Close only ends it a
                    // little earlier.
                    dr.Close();
                }
                return listaDeLogs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
