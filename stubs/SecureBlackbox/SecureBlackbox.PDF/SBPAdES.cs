// Stand-in for SecureBlackbox.PDF (SBPAdES): the PAdES signing handler and revocation info, written from its callers in this repository.
using System;
using SBCertValidator;
using SBX509;

namespace SBPAdES
{
    public static class __Global
    {
        public static void Initialize() { }
    }

    public enum TSBPAdESSignatureType { pastBasic, pastEnhanced, pastDocumentTimestamp }

    public delegate void TSBPDFCertValidatorPreparedEvent(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert);

    public class TElPDFPublicKeyRevocationInfo
    {
        public SBCustomCertStorage.TElMemoryCertStorage Certificates { get; } = new SBCustomCertStorage.TElMemoryCertStorage();
        public int OCSPResponseCount => throw new NotImplementedException();
        public byte[] get_OCSPResponses(int index) => throw new NotImplementedException();
    }

    public class TElPDFAdvancedPublicKeySecurityHandler : SBPDFSecurity.TElPDFPublicKeySecurityHandler
    {
        public bool DeepValidation { get; set; }
        public TSBPAdESSignatureType PAdESSignatureType { get; set; }
        public bool AutoCollectRevocationInfo { get; set; }
        public bool IgnoreChainValidationErrors { get; set; }
        public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
        public event TSBPDFCertValidatorPreparedEvent OnCertValidatorPrepared;
    }
}
