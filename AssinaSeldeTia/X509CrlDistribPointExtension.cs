using System;
using System.Security.Cryptography.X509Certificates;

namespace AssinaSeldeTia
{
    public class X509CrlDistribPointExtension
    {

        #region Private Members

        private bool _Critical;
        private string _CrlDistribPoint;
        private System.Security.Cryptography.Oid _Oid;
        private byte[] _RawData;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Creates a new instance of the X509CrlDistribPointExtension class
        /// from a given X509Extension.
        /// </summary>
        public X509CrlDistribPointExtension(X509Extension extension)
        {
            if (extension.Oid.Value.Trim() != "2.5.29.31")
            {
                throw new Exception("Extensão não é de Pontos de distribuição da lista de certificados revogados (OID=2.5.29.31)");
            }
            _Oid = extension.Oid;
            _Critical = extension.Critical;
            _RawData = extension.RawData;
            _CrlDistribPoint = null;
            System.Security.Cryptography.AsnEncodedData myAsn = new System.Security.Cryptography.AsnEncodedData(extension.Oid, extension.RawData);
            // Format(false) gives the extension as single-line text; the search runs on an
            // upper-cased copy, so "url=" matches too, and the comma search starts at the URL, or
            // at 0 when none was found.
            int ini = myAsn.Format(false).Trim().ToUpper().IndexOf("URL=");
            int fim = myAsn.Format(false).Trim().ToUpper().IndexOf(",", Math.Max(ini, 0));
            if (ini >= 0)
            {
                // Only the first URL is kept: for "URL=abc, URL=def" the text between index ini+4
                // and the comma gives "abc"; with no comma after it, everything to the end is
                // taken.
                if (fim > ini)
                {
                    _CrlDistribPoint = myAsn.Format(false).Trim().Substring(ini + 4, fim - (ini + 4));
                }
                else
                {
                    _CrlDistribPoint = myAsn.Format(false).Trim().Substring(ini + 4);
                }
            }
            else
            {
                throw new Exception("Extensão não possui Pontos de distribuição da lista de certificados revogados");
            }
        }

        #endregion Constructor

        #region Properties

        public bool Critical
        {
            get { return _Critical; }
            set { _Critical = value; }
        }

        public string CrlDistribPoint
        {
            get { return _CrlDistribPoint; }
            set { _CrlDistribPoint = value; }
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

        #endregion Properties
    }
}
