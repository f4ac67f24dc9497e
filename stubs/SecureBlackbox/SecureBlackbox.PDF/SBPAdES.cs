// Stand-in for SecureBlackbox.PDF (SBPAdES): the PAdES signing handler (CAdES detached CMS, RFC 3161 signature time stamp) and revocation info, written from its callers in this repository.
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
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
        internal readonly List<byte[]> RespostasOCSP = new List<byte[]>();
        public SBCustomCertStorage.TElMemoryCertStorage Certificates { get; } = new SBCustomCertStorage.TElMemoryCertStorage();
        public int OCSPResponseCount => RespostasOCSP.Count;
        public byte[] get_OCSPResponses(int index) => RespostasOCSP[index];
    }

    /// <summary>
    /// Raises OnCertValidatorPrepared with a new validator before signing (nothing else is
    /// validated; the validation and revocation switches are kept as settings) and, with a
    /// TSPClient, adds its token over the signature value as id-aa-signatureTimeStampToken.
    /// </summary>
    public class TElPDFAdvancedPublicKeySecurityHandler : SBPDFSecurity.TElPDFPublicKeySecurityHandler
    {
        public bool DeepValidation { get; set; }
        public TSBPAdESSignatureType PAdESSignatureType { get; set; }
        public bool AutoCollectRevocationInfo { get; set; }
        public bool IgnoreChainValidationErrors { get; set; }
        public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
        public event TSBPDFCertValidatorPreparedEvent OnCertValidatorPrepared;

        internal override string SubFilter => "/ETSI.CAdES.detached";

        internal override byte[] Assina(byte[] dados, DateTime hora)
        {
            var cert = Certificado();
            var validador = new TElX509CertificateValidator();
            OnCertValidatorPrepared?.Invoke(this, ref validador, cert);
            var cms = GeraCms(dados, hora, cert);
            if (TSPClient != null)
            {
                var si = cms.GetSignerInfos().GetSigners()[0];
                byte[] token = TSPClient.RequestTimestampToken(si.GetSignature());
                var naoAssinados = new Org.BouncyCastle.Asn1.Cms.AttributeTable(new Asn1EncodableVector(new Org.BouncyCastle.Asn1.Cms.Attribute(
                    PkcsObjectIdentifiers.IdAASignatureTimeStampToken, new DerSet(Asn1Object.FromByteArray(token)))));
                cms = CmsSignedData.ReplaceSigners(cms, new SignerInformationStore(SignerInformation.ReplaceUnsignedAttributes(si, naoAssinados)));
            }
            return cms.GetEncoded("DER");
        }
    }
}
