using System;
using System.Security.Cryptography.X509Certificates;

namespace AssinaSeldeTia
{
    /// <summary>
    /// Holds the subject key identifier as the upper-cased single-line text that
    /// AsnEncodedData.Format produces.
    /// </summary>
    public class X509SKIExtension
    {

        #region Private Members

        // Abaixo estão as variraveis usadas no objeto, caso a extensão mude, por exemplo.
        private bool _Critical;
        private System.Security.Cryptography.Oid _Oid;
        private byte[] _RawData;

        //acrescente aqui a parte da extensão que deseja
        private string _SKI;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Creates a new instance of the SKIExtension class
        /// from a given X509Extension.
        /// </summary>
        public X509SKIExtension(X509Extension extension)
        {
            if (extension.Oid.Value.Trim() != "2.5.29.14")
            {
                throw new Exception("Extensão não é de Identificação da chave da Entidade (OID=2.5.29.14)");
            }
            _Oid = extension.Oid;
            _Critical = extension.Critical;
            _RawData = extension.RawData;
            _SKI = null;
            // Oid and RawData are taken from the extension itself, so SKI is formatted the same
            // way as the source certificate's data.
            System.Security.Cryptography.AsnEncodedData myAsn = new System.Security.Cryptography.AsnEncodedData(extension.Oid, extension.RawData);
            //pega a parte da extensão  que deseja
            // Upper-casing gives identifiers a single letter case, so two identifiers can be
            // matched by plain string equality.
            _SKI = myAsn.Format(false).Trim().ToUpper();
        }

        #endregion Constructor

        #region Properties

        public bool Critical
        {
            get { return _Critical; }
            set { _Critical = value; }
        }

        public System.Security.Cryptography.Oid Oid
        {
            get { return _Oid; }
            set { _Oid = value; }
        }

        public byte[] RawData
        {
            get { return _RawData; }
            set { _RawData = value; }
        }
        public string SKI
        {
            get { return _SKI; }
            set { _SKI = value; }
        }


        #endregion Properties



    }
}
