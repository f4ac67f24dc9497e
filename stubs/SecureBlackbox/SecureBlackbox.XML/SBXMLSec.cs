// Stand-in for SecureBlackbox.XML (SBXMLSec, SBXMLSig, SBXMLAdESIntf, SBPGPKeys): XML-DSig enveloped signer (System.Security SignedXml, RSA-SHA256, C14N), key infos, XAdES properties and PGP keys (BouncyCastle), written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using SBXMLCore;

namespace SBXMLSec
{
    public class TElRSAKeyMaterial : SBCrypto.TElKeyMaterial
    {
        internal RsaPrivateCrtKeyParameters Chave { get; private set; }
        public override bool PublicKey => Chave != null;
        public override bool SecretKey => Chave != null;

        public void LoadSecret(Stream stream, int count)
        {
            var ms = new MemoryStream();
            if (count > 0) { var b = new byte[count]; ms.Write(b, 0, stream.Read(b, 0, count)); }
            else stream.CopyTo(ms);
            byte[] dados = ms.ToArray();
            string texto = Encoding.ASCII.GetString(dados);
            object obj = null;
            if (texto.Contains("-----BEGIN"))
            {
                var leitor = new PemReader(new StringReader(texto), new Senha(Passphrase));
                for (object o; obj == null && (o = leitor.ReadObject()) != null;)
                    obj = o is AsymmetricCipherKeyPair par ? par.Private : o as RsaPrivateCrtKeyParameters;
            }
            else
            {
                try { obj = PrivateKeyFactory.CreateKey(dados); }
                catch { obj = new RsaPrivateCrtKeyParameters(RsaPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(dados))); }
            }
            Chave = obj as RsaPrivateCrtKeyParameters ?? throw new Exception("O arquivo não contém uma chave RSA privada.");
        }

        class Senha : IPasswordFinder
        {
            readonly string _senha;
            public Senha(string senha) => _senha = senha ?? "";
            public char[] GetPassword() => _senha.ToCharArray();
        }
    }

    public abstract class TElXMLKeyInfoData : SBUtils.TSBComponentBase
    {
        internal abstract AsymmetricKeyParameter ChavePrivada();
        internal abstract void PreencheKeyInfo(KeyInfo info);

        internal static RSA Rsa(AsymmetricKeyParameter chave)
        {
            var rsa = RSA.Create();
            rsa.ImportParameters(DotNetUtilities.ToRSAParameters(chave as RsaPrivateCrtKeyParameters ?? throw new Exception("A chave não é RSA.")));
            return rsa;
        }
    }

    public class TElXMLKeyInfoRSAData : TElXMLKeyInfoData
    {
        /// <summary>
        /// ownKey is ignored in this stub; in SecureBlackbox it says whether the object owns, and
        /// frees, its key material.
        /// </summary>
        public TElXMLKeyInfoRSAData(bool ownKey) { }
        public TElRSAKeyMaterial RSAKeyMaterial { get; } = new TElRSAKeyMaterial();
        internal override AsymmetricKeyParameter ChavePrivada() => RSAKeyMaterial.Chave;
        internal override void PreencheKeyInfo(KeyInfo info) => info.AddClause(new RSAKeyValue(Rsa(RSAKeyMaterial.Chave)));
    }

    public class TElXMLKeyInfoX509Data : TElXMLKeyInfoData
    {
        /// <summary>
        /// ownCertificate is ignored in this stub; in SecureBlackbox it says whether the object
        /// owns, and frees, the certificate.
        /// </summary>
        public TElXMLKeyInfoX509Data(bool ownCertificate) { }
        public SBX509.TElX509Certificate Certificate { get; set; }
        public bool IncludeKeyValue { get; set; }
        /// <summary>
        /// IncludeDataParams is stored but never read here, so the X509Data clause carries only the
        /// certificate. In SecureBlackbox these flags choose which X509Data items are written.
        /// </summary>
        public int IncludeDataParams { get; set; }

        internal override AsymmetricKeyParameter ChavePrivada() =>
            Certificate?.BcPrivateKey ?? throw new Exception("O certificado não tem chave privada.");

        internal override void PreencheKeyInfo(KeyInfo info)
        {
            info.AddClause(new KeyInfoX509Data(new X509Certificate2(Certificate.BcCertificate.GetEncoded())));
            if (IncludeKeyValue) info.AddClause(new RSAKeyValue(Rsa(ChavePrivada())));
        }
    }

    public class TElXMLKeyInfoPGPData : TElXMLKeyInfoData
    {
        public TElXMLKeyInfoPGPData(bool ownKey) { }
        public SBPGPKeys.TElPGPCustomSecretKey SecretKey { get; set; }
        internal override AsymmetricKeyParameter ChavePrivada() => SecretKey.ChavePrivada();

        internal override void PreencheKeyInfo(KeyInfo info)
        {
            var doc = new XmlDocument();
            var pgp = doc.CreateElement("PGPData", SignedXml.XmlDsigNamespaceUrl);
            pgp.AppendChild(doc.CreateElement("PGPKeyID", SignedXml.XmlDsigNamespaceUrl)).InnerText =
                Convert.ToBase64String(BitConverter.GetBytes(SecretKey.Chave.KeyId).Reverse().ToArray());
            pgp.AppendChild(doc.CreateElement("PGPKeyPacket", SignedXml.XmlDsigNamespaceUrl)).InnerText =
                Convert.ToBase64String(SecretKey.Chave.PublicKey.PublicKeyPacket.GetEncoded());
            info.AddClause(new KeyInfoNode(pgp));
        }
    }

    public class TElXMLReference
    {
        public TElXMLDOMNode URINode { get; set; }
        public string URI { get; set; } = "";
        public SBXMLTransform.TElXMLTransformChain TransformChain { get; } = new SBXMLTransform.TElXMLTransformChain();
    }

    public class TElXMLReferenceList : List<TElXMLReference> { }
}

namespace SBXMLSig
{
    public class TElXMLSignature
    {
        public string SignaturePrefix { get; set; } = "ds";
    }

    public class TElXMLSigner : SBUtils.TSBComponentBase
    {
        SBXMLAdESIntf.TElXAdESSigner _xades;
        Assinatura _assinatura;
        XmlElement _contexto, _xml;
        internal readonly string Id = "Signature-" + Guid.NewGuid().ToString("N");

        public int SignatureType { get; set; }
        public int CanonicalizationMethod { get; set; }
        public int SignatureMethodType { get; set; }
        public int SignatureMethod { get; set; }
        public int MACMethod { get; set; }
        public SBXMLSec.TElXMLReferenceList References { get; set; }
        public string KeyName { get; set; } = "";
        public bool IncludeKey { get; set; }
        public SBXMLSec.TElXMLKeyInfoData KeyData { get; set; }
        public SBXMLAdESIntf.TElXAdESSigner XAdESProcessor { get => _xades; set { _xades = value; if (value != null) value.Assinador = this; } }
        public TElXMLSignature Signature { get; } = new TElXMLSignature();

        public void UpdateReferencesDigest()
        {
            var no = References[0].URINode.No;
            _contexto = no as XmlElement ?? ((XmlDocument)no).DocumentElement;
            _assinatura = new Assinatura(_contexto) { SigningKey = SBXMLSec.TElXMLKeyInfoData.Rsa(KeyData.ChavePrivada()) };
            _assinatura.Signature.Id = Id;
            // SignatureType, CanonicalizationMethod, SignatureMethodType, SignatureMethod and
            // MACMethod are never read in this stub, which always signs with RSA-SHA256 over
            // inclusive C14N. SecureBlackbox uses these settings to choose the signing and
            // canonicalization algorithms.
            _assinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            _assinatura.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            foreach (var r in References)
            {
                var referencia = new Reference(r.URI) { DigestMethod = SignedXml.XmlDsigSHA256Url };
                // Every transform other than the enveloped-signature transform is dropped silently
                // here, so the reference digest covers the untransformed node. SecureBlackbox
                // applies each transform in the chain.
                foreach (var t in r.TransformChain)
                    if (t is SBXMLTransform.TElXMLEnvelopedSignatureTransform) referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                _assinatura.AddReference(referencia);
            }
            if (IncludeKey)
            {
                _assinatura.KeyInfo = new KeyInfo();
                if (KeyName != "") _assinatura.KeyInfo.AddClause(new KeyInfoName(KeyName));
                KeyData.PreencheKeyInfo(_assinatura.KeyInfo);
            }
            var propriedades = _xades?.Propriedades;
            if (propriedades == null) return;
            _assinatura.Extra = propriedades.OwnerDocument;
            _assinatura.AddObject(new DataObject { Data = propriedades.OwnerDocument.ChildNodes });
            var xades = new Reference("#" + Id + "-SignedProperties") { Type = "http://uri.etsi.org/01903#SignedProperties", DigestMethod = SignedXml.XmlDsigSHA256Url };
            xades.AddTransform(new XmlDsigExcC14NTransform());
            _assinatura.AddReference(xades);
        }

        public void GenerateSignature()
        {
            if (_assinatura == null) UpdateReferencesDigest();
            _assinatura.ComputeSignature();
            _xml = _assinatura.GetXml();
            _xades?.Carimba(_xml, _contexto);
        }

        public void Save(ref TElXMLDOMNode node)
        {
            // The default prefix is "ds", so Save throws unless the caller sets the prefix to "".
            // SecureBlackbox instead writes the signature elements with that prefix.
            if (Signature.SignaturePrefix != "") throw new NotSupportedException("Prefixo de assinatura não suportado: " + Signature.SignaturePrefix);
            var alvo = node.No as XmlElement ?? ((XmlDocument)node.No).DocumentElement;
            alvo.AppendChild(alvo.OwnerDocument.ImportNode(_xml, true));
        }

        internal static byte[] Canonico(XmlElement elemento, XmlElement contexto)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(elemento.OuterXml);
            for (var e = contexto; e != null; e = e.ParentNode as XmlElement)
                foreach (XmlAttribute a in e.Attributes)
                    if ((a.Prefix == "xmlns" || a.Name == "xmlns") && !doc.DocumentElement.HasAttribute(a.Name)) doc.DocumentElement.SetAttribute(a.Name, a.Value);
            var c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(doc);
            return ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
        }

        class Assinatura : SignedXml
        {
            internal XmlDocument Extra;
            public Assinatura(XmlElement contexto) : base(contexto) { }
            // The caller's Ids are numbers, which SignedXml refuses as not being NCNames.
            public override XmlElement GetIdElement(XmlDocument document, string idValue) => Busca(document, idValue) ?? Busca(Extra, idValue);
            static XmlElement Busca(XmlDocument doc, string id) =>
                doc?.SelectNodes("//*[@Id]").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("Id") == id);
        }
    }
}

namespace SBXMLAdESIntf
{
    public class TElXAdESSigPolicyId
    {
        public int IdentifierQualifier { get; set; }
    }

    public class TElXAdESPolicyId
    {
        public TElXAdESSigPolicyId SigPolicyId { get; } = new TElXAdESSigPolicyId();
    }

    public class TElXAdESSigner : SBUtils.TSBComponentBase
    {
        const string Ns = "http://uri.etsi.org/01903/v1.3.2#";
        internal SBXMLSig.TElXMLSigner Assinador;
        internal XmlElement Propriedades;

        /// <summary>
        /// XAdESVersion and PolicyId are never read in this stub. Generate always uses the v1.3.2
        /// namespace and writes no policy identifier, while SecureBlackbox emits the form and
        /// policy these settings select.
        /// </summary>
        public int XAdESVersion { get; set; }
        public TElXAdESPolicyId PolicyId { get; } = new TElXAdESPolicyId();
        public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
        public bool IgnoreTimestampFailure { get; set; } = true;
        public SBCustomCertStorage.TElCustomCertStorage SigningCertificates { get; set; }
        public DateTime SigningTime { get; set; }

        static XmlElement Novo(XmlNode pai, string nome, string texto = null, string ns = Ns)
        {
            var e = (pai as XmlDocument ?? pai.OwnerDocument).CreateElement(nome, ns);
            if (texto != null) e.InnerText = texto;
            pai.AppendChild(e);
            return e;
        }

        public void Generate()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            Propriedades = Novo(doc, "QualifyingProperties");
            Propriedades.SetAttribute("Target", "#" + Assinador.Id);
            var assinadas = Novo(Propriedades, "SignedProperties");
            assinadas.SetAttribute("Id", Assinador.Id + "-SignedProperties");
            var ssp = Novo(assinadas, "SignedSignatureProperties");
            Novo(ssp, "SigningTime", XmlConvert.ToString(SigningTime, XmlDateTimeSerializationMode.Local));
            var cert = SigningCertificates?.Count > 0 ? SigningCertificates.get_Certificates(0) : null;
            if (cert?.BcCertificate == null) return;
            var c = Novo(Novo(ssp, "SigningCertificate"), "Cert");
            var digest = Novo(c, "CertDigest");
            Novo(digest, "DigestMethod", null, SignedXml.XmlDsigNamespaceUrl).SetAttribute("Algorithm", SignedXml.XmlDsigSHA256Url);
            Novo(digest, "DigestValue", Convert.ToBase64String(DigestUtilities.CalculateDigest("SHA-256", cert.BcCertificate.GetEncoded())), SignedXml.XmlDsigNamespaceUrl);
            var serie = Novo(c, "IssuerSerial");
            Novo(serie, "X509IssuerName", cert.BcCertificate.IssuerDN.ToString(true, X509Name.RFC2253Symbols), SignedXml.XmlDsigNamespaceUrl);
            Novo(serie, "X509SerialNumber", cert.BcCertificate.SerialNumber.ToString(), SignedXml.XmlDsigNamespaceUrl);
        }

        internal void Carimba(XmlElement assinatura, XmlElement contexto)
        {
            if (TSPClient == null || Propriedades == null) return;
            byte[] token;
            try
            {
                var valor = (XmlElement)assinatura.GetElementsByTagName("SignatureValue", SignedXml.XmlDsigNamespaceUrl)[0];
                token = TSPClient.RequestTimestampToken(SBXMLSig.TElXMLSigner.Canonico(valor, contexto));
            }
            catch when (IgnoreTimestampFailure) { return; }
            var qp = assinatura.GetElementsByTagName("QualifyingProperties", Ns)[0];
            var carimbo = Novo(Novo(Novo(qp, "UnsignedProperties"), "UnsignedSignatureProperties"), "SignatureTimeStamp");
            carimbo.SetAttribute("Id", Assinador.Id + "-SignatureTimeStamp");
            Novo(carimbo, "CanonicalizationMethod", null, SignedXml.XmlDsigNamespaceUrl).SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
            Novo(carimbo, "EncapsulatedTimeStamp", Convert.ToBase64String(token));
        }
    }
}

namespace SBPGPKeys
{
    public class TElPGPCustomSecretKey : SBUtils.TSBComponentBase
    {
        public string Passphrase { get; set; } = "";
        internal Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKey Chave { get; set; }
        internal AsymmetricKeyParameter ChavePrivada() => Chave.ExtractPrivateKey((Passphrase ?? "").ToCharArray()).Key;
    }

    public class TElPGPSecretKey : TElPGPCustomSecretKey
    {
        public void LoadFromStream(Stream stream) =>
            Chave = new Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKeyRingBundle(Org.BouncyCastle.Bcpg.OpenPgp.PgpUtilities.GetDecoderStream(stream))
                .GetKeyRings().SelectMany(r => r.GetSecretKeys()).FirstOrDefault(k => k.IsSigningKey)
                ?? throw new Exception("O arquivo não contém uma chave PGP secreta.");
    }
}
