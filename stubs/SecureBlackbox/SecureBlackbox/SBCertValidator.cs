// Stand-in for SecureBlackbox (SBCertValidator, SBOCSPClient, SBHTTPCRL, SBHTTPOCSPClient, SBHTTPCertRetriever): chain checks against trusted and known certificates over BouncyCastle; revocation switches kept as settings, written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using SBCustomCertStorage;
using SBX509;

namespace SBCertValidator
{
    public enum TSBCertificateValidity { cvOk, cvSelfSigned, cvInvalid, cvStorageError, cvChainUnvalidated }

    public class TElX509CertificateValidator : SBUtils.TSBComponentBase
    {
        readonly List<TElX509Certificate> _confiaveis = new List<TElX509Certificate>();
        readonly List<TElX509Certificate> _conhecidos = new List<TElX509Certificate>();
        internal readonly List<SBCRLStorage.TElCustomCRLStorage> CRLs = new List<SBCRLStorage.TElCustomCRLStorage>();
        internal readonly List<SBOCSPClient.TElOCSPResponse> RespostasOCSP = new List<SBOCSPClient.TElOCSPResponse>();

        /// <summary>
        /// This stub only stores CheckCRL and CheckOCSP. Valida never reads them or the gathered
        /// CRLs and OCSP responses, so no revocation check runs, unlike SecureBlackbox, which
        /// consults CRLs and OCSP when these are on.
        /// </summary>
        public bool CheckCRL { get; set; } = true;
        public bool CheckOCSP { get; set; } = true;
        public bool ForceCompleteChainValidationForTrusted { get; set; } = true;

        public void AddTrustedCertificates(TElCustomCertStorage storage) => Adiciona(_confiaveis, storage);
        public void AddKnownCertificates(TElCustomCertStorage storage) => Adiciona(_conhecidos, storage);
        public void AddKnownCRLs(SBCRLStorage.TElCustomCRLStorage storage) => CRLs.Add(storage);
        public void AddKnownOCSPResponses(SBOCSPClient.TElOCSPResponse response) => RespostasOCSP.Add(response);

        public void InitializeWinStorages()
        {
            foreach (var local in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                _confiaveis.AddRange(SBWinCertStorage.TElWinCertStorage.Le(new[] { "ROOT" }, local));
                _conhecidos.AddRange(SBWinCertStorage.TElWinCertStorage.Le(new[] { "CA", "MY" }, local));
            }
        }

        static void Adiciona(List<TElX509Certificate> lista, TElCustomCertStorage storage)
        {
            if (storage == null) return;
            for (int i = 0; i < storage.Count; i++) lista.Add(storage.get_Certificates(i));
        }

        public void Validate(TElX509Certificate certificate, ref TSBCertificateValidity validity, ref int reason) =>
            (validity, reason) = Valida(certificate?.BcCertificate, 0);

        (TSBCertificateValidity, int) Valida(Org.BouncyCastle.X509.X509Certificate cert, int nivel)
        {
            if (cert == null || nivel > 10) return (TSBCertificateValidity.cvInvalid, 0);
            bool autoAssinado = cert.SubjectDN.Equivalent(cert.IssuerDN) && Verifica(cert, cert);
            if (cert.SubjectDN.Equivalent(cert.IssuerDN) && !autoAssinado && Emissores(cert).All(e => e.Equals(cert)))
                return (TSBCertificateValidity.cvInvalid, 16);
            var agora = DateTime.UtcNow;
            if (agora > cert.NotAfter.ToUniversalTime()) return (TSBCertificateValidity.cvInvalid, 8);
            if (agora < cert.NotBefore.ToUniversalTime()) return (TSBCertificateValidity.cvInvalid, 4);
            bool confiavel = _confiaveis.Any(c => cert.Equals(c.BcCertificate));
            if (confiavel && (!ForceCompleteChainValidationForTrusted || autoAssinado)) return (TSBCertificateValidity.cvOk, 0);
            if (autoAssinado) return (TSBCertificateValidity.cvSelfSigned, 1);
            var candidatos = Emissores(cert).Where(e => !e.Equals(cert)).ToList();
            if (candidatos.Count == 0) return (TSBCertificateValidity.cvInvalid, 32);
            var emissor = candidatos.FirstOrDefault(e => Verifica(cert, e));
            if (emissor == null) return (TSBCertificateValidity.cvInvalid, 16);
            if (_confiaveis.Any(c => emissor.Equals(c.BcCertificate)) && !ForceCompleteChainValidationForTrusted)
                return (TSBCertificateValidity.cvOk, 0);
            var (validade, motivo) = Valida(emissor, nivel + 1);
            return validade == TSBCertificateValidity.cvOk ? (validade, 0) : (TSBCertificateValidity.cvChainUnvalidated, motivo);
        }

        IEnumerable<Org.BouncyCastle.X509.X509Certificate> Emissores(Org.BouncyCastle.X509.X509Certificate cert) =>
            _confiaveis.Concat(_conhecidos).Select(c => c.BcCertificate).Where(c => c != null && c.SubjectDN.Equivalent(cert.IssuerDN));

        static bool Verifica(Org.BouncyCastle.X509.X509Certificate cert, Org.BouncyCastle.X509.X509Certificate emissor)
        {
            try { cert.Verify(emissor.GetPublicKey()); return true; }
            catch { return false; }
        }
    }
}

namespace SBOCSPClient
{
    public class TElOCSPResponse
    {
        internal byte[] Dados { get; private set; }

        /// <summary>
        /// This stub only copies the bytes and returns 0, without parsing the response as
        /// SecureBlackbox does.
        /// </summary>
        public int Load(byte[] buffer, int start, int count)
        {
            Dados = new byte[count];
            Array.Copy(buffer, start, Dados, 0, count);
            return 0;
        }
    }
}

namespace SBHTTPCRL
{
    /// <summary>
    /// This stub's body is empty, so nothing is registered, whereas SecureBlackbox registers the
    /// HTTP retriever its validator uses to fetch CRLs.
    /// </summary>
    public static class __Global { public static void RegisterHTTPCRLRetrieverFactory() { } }
}

namespace SBHTTPOCSPClient
{
    public static class __Global { public static void RegisterHTTPOCSPClientFactory() { } }
}

namespace SBHTTPCertRetriever
{
    public static class __Global { public static void RegisterHTTPCertificateRetrieverFactory() { } }
}
