/*
 * Plain data holder for one log row, moved between the Log DAO and its callers. Log.Incluir reads
 * Id, IdPerfil, Certificado, Arquivo, Tipo and Erro from it. Log.ObterListaDeLogs fills every
 * property except Tipo. The string fields start as empty strings rather than null, so an object
 * built with the parameterless constructor never hands null to the SQL parameters.
 */
using System;

namespace AssinaSeldeTiaCore.DAO
{
    public class LogInfo
    {
        #region Propriedades Privadas

        /// <summary>
        /// Filled only when a row is read back from the table. Log.Incluir never sends it.
        /// </summary>
        private int _sequencia;
        private int _id;
        private int _id_perfil;
        /// <summary>
        /// Log.Incluir does not use this value. It writes DateTime.Today instead.
        /// </summary>
        private DateTime _data;
        private string _certificado = string.Empty;
        private string _arquivo = string.Empty;
        private string _tipo = string.Empty;
        private string _erro = string.Empty;
        #endregion Propriedades Privadas

        #region Construtores

        public LogInfo()
        {
        }

        /// <summary>
        /// Sets all eight fields as given. Passing null strings here overrides the empty-string
        /// defaults.
        /// </summary>
        public LogInfo(int sequencia, int id, int id_perfil, DateTime data, string certificado, string arquivo, string tipo, string erro)
        {
            this._sequencia    = sequencia;
            this._id           = id;
            this._id_perfil    = id_perfil;
            this._data         = data;
            this._certificado  = certificado;
            this._arquivo      = arquivo;
            this._tipo         = tipo;
            this._erro         = erro;
        }

        #endregion Construtores

        #region Propriedades Publicas

        public int Sequencia
        {
            get
            {
                return _sequencia;
            }
            set
            {
                _sequencia = value;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int IdPerfil
        {
            get
            {
                return _id_perfil;
            }
            set
            {
                _id_perfil = value;
            }
        }

        public DateTime Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public string Certificado
        {
            get
            {
                return _certificado;
            }
            set
            {
                _certificado = value;
            }
        }

        public string Arquivo
        {
            get
            {
                return _arquivo;
            }
            set
            {
                _arquivo = value;
            }
        }

        public string Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                _tipo = value;
            }
        }

        public string Erro
        {
            get
            {
                return _erro;
            }
            set
            {
                _erro = value;
            }
        }


        #endregion Propriedades Publicas    
    }
}
