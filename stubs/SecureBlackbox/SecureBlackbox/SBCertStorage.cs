// Stand-in for SecureBlackbox (SBCustomCertStorage, SBWinCertStorage, SBCRL, SBCRLStorage): certificate lists, the user's personal store (System.Security X509Store) and CRL lists, written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBX509;

namespace SBCustomCertStorage
{
    public abstract class TElCustomCertStorage : SBUtils.TSBComponentBase
    {
        internal abstract List<TElX509Certificate> Lista { get; }
        public int Count => Lista.Count;
        public TElX509Certificate get_Certificates(int index) => Lista[index];
        public void Add(TElX509Certificate certificate, bool copyPrivateKey) =>
            Lista.Add(copyPrivateKey || certificate.BcCertificate == null ? certificate : new TElX509Certificate(certificate.BcCertificate, null));
        public void Clear() => Lista.Clear();
    }

    public class TElMemoryCertStorage : TElCustomCertStorage
    {
        readonly List<TElX509Certificate> _lista = new List<TElX509Certificate>();
        internal override List<TElX509Certificate> Lista => _lista;
    }
}

namespace SBWinCertStorage
{
    public class TElWinCertStorage : SBCustomCertStorage.TElCustomCertStorage
    {
        List<TElX509Certificate> _lista;

        public TElWinCertStorage() => SystemStores.Changed += () => _lista = null;

        public SBStrUtils.TElStringList SystemStores { get; } = new SBStrUtils.TElStringList { "MY" };

        internal override List<TElX509Certificate> Lista => _lista ??= Le(SystemStores, StoreLocation.CurrentUser);

        internal static List<TElX509Certificate> Le(IEnumerable<string> nomes, StoreLocation local)
        {
            var lista = new List<TElX509Certificate>();
            foreach (var nome in nomes)
            {
                var store = Abre(nome, local);
                try
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    foreach (var c in store.Certificates)
                        lista.Add(new TElX509Certificate(new X509CertificateParser().ReadCertificate(c.RawData), ChavePrivada(c)));
                }
                catch (CryptographicException) { }
                finally { store.Close(); }
            }
            return lista;
        }

        static X509Store Abre(string nome, StoreLocation local)
        {
            switch (nome.ToUpperInvariant())
            {
                case "MY": return new X509Store(StoreName.My, local);
                case "ROOT": return new X509Store(StoreName.Root, local);
                case "CA": return new X509Store(StoreName.CertificateAuthority, local);
                default: return new X509Store(nome, local);
            }
        }

        static Org.BouncyCastle.Crypto.AsymmetricKeyParameter ChavePrivada(X509Certificate2 c)
        {
            try { return c.HasPrivateKey && c.PrivateKey is RSA rsa ? DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private : null; }
            catch { return null; }
        }
    }
}

namespace SBCRL
{
    public class TElCertificateRevocationList
    {
        internal X509Crl BcCrl { get; }
        internal TElCertificateRevocationList(X509Crl crl) => BcCrl = crl;
    }
}

namespace SBCRLStorage
{
    public class TElCustomCRLStorage { }

    /// <summary>
    /// Stores no CRLs in this stub, unlike SecureBlackbox, whose memory CRL storage holds the lists
    /// added to it.
    /// </summary>
    public class TElMemoryCRLStorage : TElCustomCRLStorage { }
}
