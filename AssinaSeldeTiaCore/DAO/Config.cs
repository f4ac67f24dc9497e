/*
 * Stores and loads one configuration row per pair of id and id_perfil in the SQLite config table.
 * The row covers the path, proxy, ctempo, ass_, certificate and font columns. Incluir and Alterar
 * copy the 41 mapped fields of a ConfigInfo into a named parameter array and run INSERT or UPDATE.
 * Excluir deletes by the two keys, and the static GetConfig reads the row back into a new
 * ConfigInfo. All four pass their SQL and parameters to SQLiteHelper with
 * SQLiteHelper.CONN_STRING, and the class keeps no state between calls. A key pair has to be
 * written by Incluir before Alterar can change it, because an UPDATE on a missing row changes
 * nothing.
 */
using System;
using System.Data.SQLite;
using AssinaSeldeTiaCore.Util;

namespace AssinaSeldeTiaCore.DAO
{
    /// <summary>
    /// The write methods are instance methods and GetConfig is static, so reading needs no Config
    /// object. A row is identified only by the pair (id, id_perfil), never by id alone.
    /// </summary>
    public class Config
    {

        #region "COMANDOS SQL"
        /// <summary>
        /// Lists 41 columns that GetConfig later reads by name. A column dropped from this list
        /// makes the matching dr[...] lookup fail at run time, not at compile time.
        /// </summary>
        private const string SELECT_CONFIG = @"SELECT id, id_perfil, path_origem, path_destino, path_copia, usar_proxy, proxy_url, proxy_porta, proxy_autenticacao, proxy_aut_integrada_win,proxy_usuario, proxy_senha, usa_ctempo, ctempo_ssl, ctempo_url, ctempo_porta, ctempo_autenticado, ctempo_usuario, ctempo_senha,ass_visivel, ass_pagina, ass_motivo, ass_local, ass_personalizada, ass_posx, ass_posy, ass_largura, ass_altura, certificar_doc, tipo_arquivo, seleciona_certificado, tipo_certificado, nome_certificado, ass_fonte1, ass_fonte2, ass_fonte3, ass_fonte4, ass_custom, ass_custom_fields, cert_ignorechainerror, cert_autocolectinformation FROM config WHERE id=@id AND id_perfil=@id_perfil";
        /// <summary>
        /// The column list and the VALUES list pair up by position, so the nth column receives the
        /// nth placeholder and both lists must be edited together. Each placeholder name must also
        /// equal one of the PARM_ constants below.
        /// </summary>
        private const string INSERT_CONFIG = @"INSERT INTO config (id, id_perfil, path_origem, path_destino, path_copia, usar_proxy, proxy_url, proxy_porta, proxy_autenticacao, proxy_aut_integrada_win,proxy_usuario, proxy_senha, usa_ctempo, ctempo_ssl, ctempo_url, ctempo_porta, ctempo_autenticado, ctempo_usuario, ctempo_senha,ass_visivel, ass_pagina, ass_motivo, ass_local, ass_personalizada, ass_posx, ass_posy, ass_largura, ass_altura, certificar_doc, tipo_arquivo, seleciona_certificado, tipo_certificado, nome_certificado,ass_fonte1, ass_fonte2, ass_fonte3, ass_fonte4, ass_custom, ass_custom_fields, cert_ignorechainerror, cert_autocolectinformation) VALUES (@id, @id_perfil, @path_origem, @path_destino, @path_copia, @usar_proxy, @proxy_url, @proxy_porta, @proxy_autenticacao, @proxy_aut_integrada_win, @proxy_usuario, @proxy_senha, @usa_ctempo, @ctempo_ssl, @ctempo_url, @ctempo_porta, @ctempo_autenticado, @ctempo_usuario, @ctempo_senha,@ass_visivel, @ass_pagina, @ass_motivo, @ass_local, @ass_personalizada, @ass_posx, @ass_posy, @ass_largura, @ass_altura, @certificar_doc, @tipo_arquivo, @seleciona_certificado, @tipo_certificado, @nome_certificado,@ass_fonte1, @ass_fonte2, @ass_fonte3, @ass_fonte4, @ass_custom, @ass_custom_fields, @cert_ignorechainerror, @cert_autocolectinformation)";
        /// <summary>
        /// Sets every column except id and id_perfil, which appear only in the WHERE clause.
        /// Alterar therefore can never move a row to another key; that takes Excluir followed by
        /// Incluir. If no row has the key pair, the UPDATE changes zero rows and raises no error.
        /// </summary>
        private const string UPDATE_CONFIG = @"UPDATE config SET path_origem=@path_origem, path_destino=@path_destino, path_copia=@path_copia, usar_proxy=@usar_proxy, proxy_url=@proxy_url, proxy_porta=@proxy_porta, proxy_autenticacao=@proxy_autenticacao, proxy_aut_integrada_win=@proxy_aut_integrada_win, proxy_usuario=@proxy_usuario, proxy_senha=@proxy_senha, usa_ctempo=@usa_ctempo, ctempo_ssl=@ctempo_ssl, ctempo_url=@ctempo_url, ctempo_porta=@ctempo_porta, ctempo_autenticado=@ctempo_autenticado, ctempo_usuario=@ctempo_usuario, ctempo_senha=@ctempo_senha, ass_visivel=@ass_visivel, ass_pagina=@ass_pagina, ass_motivo=@ass_motivo, ass_local=@ass_local, ass_personalizada=@ass_personalizada, ass_posx=@ass_posx, ass_posy=@ass_posy, ass_largura=@ass_largura, ass_altura=@ass_altura, certificar_doc=@certificar_doc, tipo_arquivo=@tipo_arquivo, seleciona_certificado=@seleciona_certificado, tipo_certificado=@tipo_certificado, nome_certificado=@nome_certificado, ass_fonte1=@ass_fonte1, ass_fonte2=@ass_fonte2, ass_fonte3=@ass_fonte3, ass_fonte4=@ass_fonte4, ass_custom=@ass_custom, ass_custom_fields=@ass_custom_fields, cert_ignorechainerror=@cert_ignorechainerror, cert_autocolectinformation=@cert_autocolectinformation WHERE id=@id AND id_perfil=@id_perfil";
        /// <summary>
        /// Removes only the row that matches both keys, so rows with the same id under another
        /// id_perfil are left in place.
        /// </summary>
        private const string DELETE_CONFIG = @"DELETE FROM config WHERE id=@id AND id_perfil=@id_perfil";
        #endregion

        #region "PARAMETROS SQL"
        /// <summary>
        /// Each constant must equal a placeholder in the SQL text above, including the leading @.
        /// Every method that binds a given column reuses the same constant, so renaming one changes
        /// the binding in all of those methods at once.
        /// </summary>
        protected const String PARM_ID = "@id";
        protected const String PARM_ID_PERFIL = "@id_perfil";
        protected const String PARM_PATH_ORIGEM = "@path_origem";
        protected const String PARM_PATH_DESTINO = "@path_destino";
        protected const String PARM_PATH_COPIA = "@path_copia";
        protected const String PARM_USAR_PROXY = "@usar_proxy";
        protected const String PARM_PROXY_URL = "@proxy_url";
        protected const String PARM_PROXY_PORTA = "@proxy_porta";
        protected const String PARM_PROXY_AUTENTICACAO = "@proxy_autenticacao";
        protected const String PARM_PROXY_AUT_INTEGRADA_WIN = "@proxy_aut_integrada_win";
        /// <summary>
        /// PARM_USUARIO and PARM_SENHA have no PROXY_ prefix but bind proxy_usuario and
        /// proxy_senha. The ctempo credentials have their own constants below.
        /// </summary>
        protected const String PARM_USUARIO = "@proxy_usuario";
        protected const String PARM_SENHA = "@proxy_senha";
        protected const String PARM_USA_CTEMPO = "@usa_ctempo";
        protected const String PARM_CTEMPO_SSL = "@ctempo_ssl";
        protected const String PARM_CTEMPO_URL = "@ctempo_url";
        protected const String PARM_CTEMPO_PORTA = "@ctempo_porta";
        protected const String PARM_CTEMPO_AUTENTICADO = "@ctempo_autenticado";
        protected const String PARM_CTEMPO_USUARIO = "@ctempo_usuario";
        protected const String PARM_CTEMPO_SENHA = "@ctempo_senha";
        protected const String PARM_ASS_VISIVEL = "@ass_visivel";
        protected const String PARM_ASS_PAGINA = "@ass_pagina";
        protected const String PARM_ASS_MOTIVO = "@ass_motivo";
        protected const String PARM_ASS_LOCAL = "@ass_local";
        protected const String PARM_ASS_PERSONALIZADA = "@ass_personalizada";
        protected const String PARM_ASS_POSX = "@ass_posx";
        protected const String PARM_ASS_POSY = "@ass_posy";
        protected const String PARM_ASS_LARGURA = "@ass_largura";
        protected const String PARM_ASS_ALTURA = "@ass_altura";
        protected const String PARM_CERTIFICAR_DOC = "@certificar_doc";
        protected const String PARM_TIPO_ARQUIVO = "@tipo_arquivo";
        protected const String PARM_SELECIONA_CERTIFICADO = "@seleciona_certificado";
        protected const String PARM_TIPO_CERTIFICADO = "@tipo_certificado";
        protected const String PARM_NOME_CERTIFICADO = "@nome_certificado";
        protected const String PARM_ASS_FONTE1 = "@ass_fonte1";
        protected const String PARM_ASS_FONTE2 = "@ass_fonte2";
        protected const String PARM_ASS_FONTE3 = "@ass_fonte3";
        protected const String PARM_ASS_FONTE4 = "@ass_fonte4";
        protected const String PARM_ASS_CUSTOM = "@ass_custom";
        protected const String PARM_ASS_CUSTOM_FIELDS = "@ass_custom_fields";
        protected const String PARM_CERT_IGNORECHAINERROR = "@cert_ignorechainerror";
        protected const String PARM_CERT_AUTOCOLECTINFORMATION = "@cert_autocolectinformation";
        #endregion

        /// <summary>
        /// Inserts a new row built from context. PathOrigem, PathDestino, PathCopia, AssCustom and
        /// AssCustomFields must be non-null, because Trim is called on each. A null one throws
        /// NullReferenceException before any SQL runs. Every other string is passed as given,
        /// without trimming.
        /// </summary>
        public void Incluir(ConfigInfo context)
        {
            SQLiteParameter[] parms = null;

            // Declared in the same order as the INSERT column list. The Value assignments below
            // index into this array, so adding a parameter in the middle shifts every later index
            // and must be mirrored there.
            parms = new SQLiteParameter[]
                {
                        new SQLiteParameter(PARM_ID, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ID_PERFIL, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_PATH_ORIGEM, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PATH_DESTINO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PATH_COPIA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_USAR_PROXY, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_PROXY_URL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PROXY_PORTA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_PROXY_AUTENTICACAO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_PROXY_AUT_INTEGRADA_WIN, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_USUARIO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_SENHA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_USA_CTEMPO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_SSL, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_URL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CTEMPO_PORTA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_CTEMPO_AUTENTICADO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_USUARIO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CTEMPO_SENHA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_VISIVEL, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_ASS_PAGINA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_MOTIVO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_LOCAL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_PERSONALIZADA, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_ASS_POSX, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_POSY, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_LARGURA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_ALTURA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_CERTIFICAR_DOC, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_TIPO_ARQUIVO, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_SELECIONA_CERTIFICADO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_TIPO_CERTIFICADO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_NOME_CERTIFICADO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_FONTE1, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE2, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE3, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE4, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_CUSTOM, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_CUSTOM_FIELDS, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CERT_IGNORECHAINERROR, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CERT_AUTOCOLECTINFORMATION, System.Data.DbType.Boolean)
                };

            // Id and IdPerfil form the key that Alterar, Excluir and GetConfig look rows up by.
            parms[0].Value = context.Id;
            parms[1].Value = context.IdPerfil;
            // Paths are trimmed here and again on read in GetConfig, so surrounding spaces never
            // survive a round trip. For example, "  in " is stored as "in".
            parms[2].Value = context.PathOrigem.Trim();
            parms[3].Value = context.PathDestino.Trim();
            parms[4].Value = context.PathCopia.Trim();
            parms[5].Value = context.UsarProxy;
            // Proxy and ctempo URL, port and credential values are stored exactly as given, with
            // no trimming or range check on the ports.
            parms[6].Value = context.ProxyUrl;
            parms[7].Value = context.ProxyPorta;
            parms[8].Value = context.ProxyAutenticacao;
            parms[9].Value = context.AutenticacaoIntegradaWindows;
            parms[10].Value = context.ProxyUsuario;
            parms[11].Value = context.ProxySenha;
            parms[12].Value = context.UsaCarimboTempo;
            parms[13].Value = context.CarimboTempoSsl;
            parms[14].Value = context.CarimboTempoUrl;
            parms[15].Value = context.CarimboTempoPorta;
            parms[16].Value = context.CarimboTempoAutenticado;
            parms[17].Value = context.CarimboTempoUsuario;
            parms[18].Value = context.CarimboTempoSenha;
            parms[19].Value = context.AssinaturaVisivel;
            parms[20].Value = context.AssinaturaPagina;
            parms[21].Value = context.AssinaturaMotivo;
            parms[22].Value = context.AssinaturaLocal;
            parms[23].Value = context.AssinaturaPersonalizada;
            parms[24].Value = context.AssinaturaPosX;
            parms[25].Value = context.AssinaturaPosY;
            parms[26].Value = context.AssinaturaLargura;
            parms[27].Value = context.AssinaturaAltura;
            parms[28].Value = context.AssinaturaCertificada;
            parms[29].Value = context.TipoArquivo;
            parms[30].Value = context.SelecionaCertificado;
            parms[31].Value = context.TipoCertificado;
            parms[32].Value = context.NomeCertificado;
            // The four font parameters are numbered, not named: ass_fonte1 holds AssFonteTitulo, 2
            // holds AssFonteTimeStamp, 3 holds AssFonteSubtitulo and 4 holds AssFonteTexto.
            // Alterar and GetConfig use the same pairing, so all three must change together.
            parms[33].Value = context.AssFonteTitulo;
            parms[34].Value = context.AssFonteTimeStamp;
            parms[35].Value = context.AssFonteSubtitulo;
            parms[36].Value = context.AssFonteTexto;
            // AssCustom and AssCustomFields are trimmed like the paths, and GetConfig trims them
            // again on read.
            parms[37].Value = context.AssCustom.Trim();
            parms[38].Value = context.AssCustomFields.Trim();
            parms[39].Value = context.CertIgnoreChainError;
            parms[40].Value = context.CertAutoColectInformation;

            try
            {
                // Runs the INSERT through SQLiteHelper on CONN_STRING. Its return value is not
                // used, so the method returns normally whenever the helper does not throw.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, INSERT_CONFIG, parms);
            }
            catch
            {
                // A bare throw rethrows the caught exception unchanged, keeping its stack trace,
                // so callers see exactly what SQLiteHelper raised; this catch adds no handling.
                throw;
            }
        }

        /// <summary>
        /// Updates the row whose id and id_perfil match context. The same five strings as in
        /// Incluir are trimmed, so the same non-null precondition holds.
        /// </summary>
        public void Alterar(ConfigInfo context)
        {
            SQLiteParameter[] parms = null;

            // The order differs from Incluir: the 39 SET values come first and the key pair comes
            // last. id_perfil sits at index 39 and id at 40, the reverse of their order in the
            // WHERE clause. The indices below are therefore not interchangeable with those in
            // Incluir.
            parms = new SQLiteParameter[]
                {
                        new SQLiteParameter(PARM_PATH_ORIGEM, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PATH_DESTINO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PATH_COPIA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_USAR_PROXY, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_PROXY_URL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_PROXY_PORTA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_PROXY_AUTENTICACAO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_PROXY_AUT_INTEGRADA_WIN, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_USUARIO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_SENHA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_USA_CTEMPO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_SSL, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_URL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CTEMPO_PORTA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_CTEMPO_AUTENTICADO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CTEMPO_USUARIO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CTEMPO_SENHA, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_VISIVEL, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_ASS_PAGINA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_MOTIVO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_LOCAL, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_PERSONALIZADA, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_ASS_POSX, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_POSY, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_LARGURA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ASS_ALTURA, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_CERTIFICAR_DOC, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_TIPO_ARQUIVO, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_SELECIONA_CERTIFICADO, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_TIPO_CERTIFICADO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_NOME_CERTIFICADO, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_FONTE1, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE2, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE3, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_FONTE4, System.Data.DbType.Double),
                        new SQLiteParameter(PARM_ASS_CUSTOM, System.Data.DbType.String),
                        new SQLiteParameter(PARM_ASS_CUSTOM_FIELDS, System.Data.DbType.String),
                        new SQLiteParameter(PARM_CERT_IGNORECHAINERROR, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_CERT_AUTOCOLECTINFORMATION, System.Data.DbType.Boolean),
                        new SQLiteParameter(PARM_ID_PERFIL, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ID, System.Data.DbType.Int32)
                };

            // Index 0 here is path_origem, whereas index 0 in Incluir is id, because of the
            // reordered array above.
            parms[0].Value = context.PathOrigem.Trim();
            parms[1].Value = context.PathDestino.Trim();
            parms[2].Value = context.PathCopia.Trim();
            parms[3].Value = context.UsarProxy;
            parms[4].Value = context.ProxyUrl;
            parms[5].Value = context.ProxyPorta;
            parms[6].Value = context.ProxyAutenticacao;
            parms[7].Value = context.AutenticacaoIntegradaWindows;
            parms[8].Value = context.ProxyUsuario;
            parms[9].Value = context.ProxySenha;
            parms[10].Value = context.UsaCarimboTempo;
            parms[11].Value = context.CarimboTempoSsl;
            parms[12].Value = context.CarimboTempoUrl;
            parms[13].Value = context.CarimboTempoPorta;
            parms[14].Value = context.CarimboTempoAutenticado;
            parms[15].Value = context.CarimboTempoUsuario;
            parms[16].Value = context.CarimboTempoSenha;
            parms[17].Value = context.AssinaturaVisivel;
            parms[18].Value = context.AssinaturaPagina;
            parms[19].Value = context.AssinaturaMotivo;
            parms[20].Value = context.AssinaturaLocal;
            parms[21].Value = context.AssinaturaPersonalizada;
            parms[22].Value = context.AssinaturaPosX;
            parms[23].Value = context.AssinaturaPosY;
            parms[24].Value = context.AssinaturaLargura;
            parms[25].Value = context.AssinaturaAltura;
            parms[26].Value = context.AssinaturaCertificada;
            parms[27].Value = context.TipoArquivo;
            parms[28].Value = context.SelecionaCertificado;
            parms[29].Value = context.TipoCertificado;
            parms[30].Value = context.NomeCertificado;
            parms[31].Value = context.AssFonteTitulo;
            parms[32].Value = context.AssFonteTimeStamp;
            parms[33].Value = context.AssFonteSubtitulo;
            parms[34].Value = context.AssFonteTexto;
            parms[35].Value = context.AssCustom.Trim();
            parms[36].Value = context.AssCustomFields.Trim();
            parms[37].Value = context.CertIgnoreChainError;
            parms[38].Value = context.CertAutoColectInformation;
            // Index 39 is id_perfil and 40 is id, which follows the array above rather than the
            // WHERE clause.
            parms[39].Value = context.IdPerfil;
            parms[40].Value = context.Id;

            try
            {
                // An UPDATE that matches no row still completes, so a missing configuration is not
                // reported by this method.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, UPDATE_CONFIG, parms);
            }
            catch
            {
                // The same plain rethrow as in Incluir: the exception reaches the caller
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Deletes by the key pair passed as two ints rather than as a ConfigInfo.
        /// </summary>
        public void Excluir(int id, int id_perfil)
        {
            SQLiteParameter[] parms = null;

            parms = new SQLiteParameter[]
                        {
                             new SQLiteParameter(PARM_ID, System.Data.DbType.Int32),
                             new SQLiteParameter(PARM_ID_PERFIL, System.Data.DbType.Int32)
                        };
            parms[0].Value = id;
            parms[1].Value = id_perfil;

            try
            {
                // Deleting a key pair that does not exist affects zero rows and throws nothing.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, DELETE_CONFIG, parms);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a new ConfigInfo filled from the row with this id and idperfil, or null when no
        /// such row exists, so callers have to check for null before using the result.
        /// </summary>
        public static ConfigInfo GetConfig(int id, int idperfil)
        {
            // Stays null unless the loop below reads at least one row; that null is the not-found
            // result.
            ConfigInfo context = null;

            SQLiteParameter[] parms = new SQLiteParameter[]
                {
                        new SQLiteParameter(PARM_ID, System.Data.DbType.Int32),
                        new SQLiteParameter(PARM_ID_PERFIL, System.Data.DbType.Int32)
                };
            // Only the key pair is bound; the SELECT returns every other column itself.
            parms[0].Value = id;
            parms[1].Value = idperfil;

            try
            {
                // The using block disposes the reader even if a conversion inside the loop throws.
                using (SQLiteDataReader dr = SQLiteHelper.ExecuteReader(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, SELECT_CONFIG, parms))
                {

                    // Each row read replaces context with a fresh object. If more than one row
                    // matched, only the last one read is returned.
                    while (dr.Read())
                    {
                        context = new ConfigInfo();
                        // Columns are looked up by name, so the order of the SELECT list does not
                        // matter here, only that each name is present in it.
                        context.Id = Conversor.ConverterParaInteiro(dr["id"]);
                        context.IdPerfil = Conversor.ConverterParaInteiro(dr["id_perfil"]);
                        context.PathOrigem = Conversor.ConverterParaString(dr["path_origem"]).Trim();
                        context.PathDestino = Conversor.ConverterParaString(dr["path_destino"]).Trim();
                        context.PathCopia = Conversor.ConverterParaString(dr["path_copia"]).Trim();
                        // Some boolean columns go through ToString before conversion and others
                        // are passed as the raw object. For a NULL column, ToString yields an
                        // empty string while the raw form is DBNull.Value, so the two shapes reach
                        // ConverterParaBoolean differently.
                        context.UsarProxy = Conversor.ConverterParaBoolean(dr["usar_proxy"].ToString());
                        context.ProxyUrl = Conversor.ConverterParaString(dr["proxy_url"]);
                        context.ProxyPorta = Conversor.ConverterParaInteiro(dr["proxy_porta"]);
                        context.ProxyAutenticacao = Conversor.ConverterParaBoolean(dr["proxy_autenticacao"].ToString());
                        context.AutenticacaoIntegradaWindows = Conversor.ConverterParaBoolean(dr["proxy_aut_integrada_win"].ToString());
                        context.ProxyUsuario = Conversor.ConverterParaString(dr["proxy_usuario"]);
                        context.ProxySenha = Conversor.ConverterParaString(dr["proxy_senha"]);
                        context.UsaCarimboTempo = Conversor.ConverterParaBoolean(dr["usa_ctempo"].ToString());
                        context.CarimboTempoSsl = Conversor.ConverterParaBoolean(dr["ctempo_ssl"].ToString());
                        context.CarimboTempoUrl = Conversor.ConverterParaString(dr["ctempo_url"]);
                        context.CarimboTempoPorta = Conversor.ConverterParaInteiro(dr["ctempo_porta"]);
                        // Passes the raw object, unlike ctempo_ssl just above; ass_visivel,
                        // seleciona_certificado and the two cert_ flags below do the same.
                        context.CarimboTempoAutenticado = Conversor.ConverterParaBoolean(dr["ctempo_autenticado"]);
                        context.CarimboTempoUsuario = Conversor.ConverterParaString(dr["ctempo_usuario"]);
                        context.CarimboTempoSenha = Conversor.ConverterParaString(dr["ctempo_senha"]);
                        context.AssinaturaVisivel = Conversor.ConverterParaBoolean(dr["ass_visivel"]);
                        context.AssinaturaPagina = Conversor.ConverterParaInteiro(dr["ass_pagina"]);
                        context.AssinaturaMotivo = Conversor.ConverterParaString(dr["ass_motivo"]);
                        context.AssinaturaLocal = Conversor.ConverterParaString(dr["ass_local"]);
                        context.AssinaturaPersonalizada = Conversor.ConverterParaBoolean(dr["ass_personalizada"].ToString());
                        context.AssinaturaPosX = Conversor.ConverterParaInteiro(dr["ass_posx"]);
                        context.AssinaturaPosY = Conversor.ConverterParaInteiro(dr["ass_posy"]);
                        context.AssinaturaLargura = Conversor.ConverterParaInteiro(dr["ass_largura"]);
                        context.AssinaturaAltura = Conversor.ConverterParaInteiro(dr["ass_altura"]);
                        context.AssinaturaCertificada = Conversor.ConverterParaBoolean(dr["certificar_doc"].ToString());
                        context.TipoArquivo = Conversor.ConverterParaInteiro(dr["tipo_arquivo"]);
                        context.SelecionaCertificado = Conversor.ConverterParaBoolean(dr["seleciona_certificado"]);
                        context.TipoCertificado = Conversor.ConverterParaString(dr["tipo_certificado"]);
                        context.NomeCertificado = Conversor.ConverterParaString(dr["nome_certificado"]);
                        // The font sizes bypass Conversor: a NULL column becomes 0, and anything
                        // else goes through ToString and double.Parse under the current culture.
                        // For example, a stored 12 becomes "12" and then 12.0. Text that is not a
                        // number throws FormatException, which leaves through the catch below, and
                        // no ConfigInfo is returned.
                        context.AssFonteTitulo = (dr["ass_fonte1"] == DBNull.Value) ? 0 : double.Parse(dr["ass_fonte1"].ToString());
                        context.AssFonteTimeStamp = (dr["ass_fonte2"] == DBNull.Value) ? 0 : double.Parse(dr["ass_fonte2"].ToString());
                        context.AssFonteSubtitulo = (dr["ass_fonte3"] == DBNull.Value) ? 0 : double.Parse(dr["ass_fonte3"].ToString());
                        context.AssFonteTexto = (dr["ass_fonte4"] == DBNull.Value) ? 0 : double.Parse(dr["ass_fonte4"].ToString());
                        // Trimmed to match the write side, which also trims AssCustom and
                        // AssCustomFields.
                        context.AssCustom = Conversor.ConverterParaString(dr["ass_custom"]).Trim();
                        context.AssCustomFields = Conversor.ConverterParaString(dr["ass_custom_fields"]).Trim();
                        context.CertIgnoreChainError = Conversor.ConverterParaBoolean(dr["cert_ignorechainerror"]);
                        context.CertAutoColectInformation = Conversor.ConverterParaBoolean(dr["cert_autocolectinformation"]);
                    }
                    // Closes the reader explicitly before the using block ends; the Dispose at the
                    // end of the block would close it as well.
                    dr.Close();
                }

                // Reached only after the reader is closed. A null here means no row matched the
                // key pair.
                return context;
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object to the caller, with its stack trace
                // restarting at this line instead of where the failure occurred.
                throw ex;
            }
        }        

    }
}
