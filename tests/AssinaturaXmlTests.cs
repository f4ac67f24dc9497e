/*
 * These tests cover AssinaturaDigital.Assinar on a fixed SELDETIA document. They sign with a
 * loaded certificate, with a PFX or PEM key file, with a file holding no key, and with a
 * timestamp. Assina writes the document to a temporary folder, signs it, saves it and reloads it
 * with System.Xml. Verifica then checks what every successful signature must show: SL_FORMATO
 * changed to XSIGN, an Id on SL_TEXTO, an unprefixed enveloped Signature that references it with
 * RSA-SHA256 and verifies under the expected public key, and the text left intact. xUnit builds a
 * new instance for each test, so each test gets its own folder and PFX from the constructor and
 * loses them in Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using SBX509;
using SBXMLCore;
using Xunit;

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// AssinaturaDigital.Assinar on a SELDETIA document: the saved file is read back with System.Xml and
    /// its enveloped signature checked by SignedXml with the signer's public key.
    /// </summary>
    public class AssinaturaXmlTests : IDisposable
    {
        /// <summary>
        /// SL_FORMATO starts as TXT, and Verifica expects the signer to change it to XSIGN.
        /// </summary>
        private const string Documento = "<SELDETIA><SL_TIPO>RP</SL_TIPO><SL_COD_DOC>123</SL_COD_DOC><SL_FORMATO>TXT</SL_FORMATO><SL_TEXTO>laudo</SL_TEXTO></SELDETIA>";
        private const string XadesNs = "http://uri.etsi.org/01903/v1.3.2#";
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "assinaxml_" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly string _pfx;

        public AssinaturaXmlTests()
        {
            Directory.CreateDirectory(_pasta);
            // A PFX with password "senha123" is generated in the folder, and its issuing
            // certificate is discarded.
            _pfx = Certificados.PfxAssinante(_pasta, out _);
        }

        public void Dispose()
        {
            try { Directory.Delete(_pasta, true); } catch { }
        }

        /// <summary>
        /// The document is rewritten on every call, so each signing starts from the same unsigned
        /// text even when a test signs twice.
        /// </summary>
        private XmlDocument Assina(TElX509Certificate certificado, string chave = null, string senha = "", ConfigInfo config = null)
        {
            string arquivo = Path.Combine(_pasta, "laudo.xml");
            File.WriteAllText(arquivo, Documento);
            var doc = new TElXMLDOMDocument();
            doc.LoadFromFile(arquivo);
            var assinatura = new AssinaturaDigital();
            // A key file and its passphrase are set only when given, and the certificate may then
            // be null.
            if (chave != null)
            {
                assinatura.KeyFile = chave;
                assinatura.Passphrase = senha;
            }
            Assert.True(assinatura.Assinar(ref doc, "", certificado, config ?? new ConfigInfo()));
            doc.SaveToFile(arquivo);
            // PreserveWhitespace keeps the saved text exactly as written. Without it, reformatting
            // would change the signed content and break the check.
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(arquivo);
            return xml;
        }

        private static XmlElement Verifica(XmlDocument xml, AsymmetricKeyParameter chavePublica)
        {
            Assert.Equal("XSIGN", xml.SelectSingleNode("/SELDETIA/SL_FORMATO").InnerText);
            var texto = (XmlElement)xml.SelectSingleNode("/SELDETIA/SL_TEXTO");
            Assert.NotEqual("", texto.GetAttribute("Id"));
            // The Signature element must be a child of SL_TEXTO, which makes it enveloped in the
            // element it signs.
            var elemento = texto["Signature", SignedXml.XmlDsigNamespaceUrl];
            // The signature must use the default namespace, with no "ds:" prefix.
            Assert.Equal("", elemento.Prefix);
            var assinatura = new Verificador(xml);
            assinatura.LoadXml(elemento);
            // The first reference must point to SL_TEXTO through its Id.
            Assert.Equal("#" + texto.GetAttribute("Id"), ((Reference)assinatura.SignedInfo.References[0]).Uri);
            Assert.Equal(SignedXml.XmlDsigRSASHA256Url, assinatura.SignatureMethod);
            var rsa = RSA.Create();
            rsa.ImportParameters(DotNetUtilities.ToRSAParameters((RsaKeyParameters)chavePublica));
            // CheckSignature verifies both the SignedInfo signature value and the digests of every
            // reference.
            Assert.True(assinatura.CheckSignature(rsa));
            Assert.Equal("laudo", texto.FirstChild.Value);
            return elemento;
        }

        /// <summary>SignedXml refuses the numeric Id that AssinaturaDigital gives SL_TEXTO (not an NCName).</summary>
        private class Verificador : SignedXml
        {
            public Verificador(XmlDocument doc) : base(doc) { }
            /// <summary>
            /// When the base lookup finds nothing, any element whose Id attribute equals the value
            /// is accepted.
            /// </summary>
            public override XmlElement GetIdElement(XmlDocument document, string idValue) =>
                base.GetIdElement(document, idValue) ?? (XmlElement)document.SelectSingleNode("//*[@Id='" + idValue + "']");
        }

        [Fact]
        public void Assinar_ComCertificado_AssinaSlTextoComXades()
        {
            var certificado = new TElX509Certificate(null);
            Assert.Equal(0, certificado.LoadFromFileAuto(_pfx, "senha123"));

            var assinatura = Verifica(Assina(certificado), certificado.BcCertificate.GetPublicKey());

            var propriedades = assinatura.GetElementsByTagName("SignedProperties", XadesNs);
            Assert.Equal(1, propriedades.Count);
            Assert.NotEmpty(((XmlElement)propriedades[0]).GetElementsByTagName("SigningTime", XadesNs)[0].InnerText);
            // The first DigestValue inside SignedProperties is the base64 SHA-256 of the signer
            // certificate's DER.
            Assert.Equal(Convert.ToBase64String(DigestUtilities.CalculateDigest("SHA-256", certificado.BcCertificate.GetEncoded())),
                ((XmlElement)propriedades[0]).GetElementsByTagName("DigestValue", SignedXml.XmlDsigNamespaceUrl)[0].InnerText);
            // SignedInfo must also reference the SignedProperties, typed as XAdES requires.
            Assert.Contains("Type=\"http://uri.etsi.org/01903#SignedProperties\"", assinatura["SignedInfo", SignedXml.XmlDsigNamespaceUrl].OuterXml);
            Assert.Equal(1, assinatura.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl).Count);
        }

        [Fact]
        public void Assinar_SemCertificado_UsaArquivoDeChavePfxOuRsa()
        {
            var certificado = new TElX509Certificate(null);
            certificado.LoadFromFileAuto(_pfx, "senha123");
            var comPfx = Verifica(Assina(null, _pfx, "senha123"), certificado.BcCertificate.GetPublicKey());
            // Signing with a PFX key file embeds the certificate in KeyInfo.
            Assert.Equal(1, comPfx.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl).Count);

            var par = Certificados.NovoPar();
            string pem = Path.Combine(_pasta, "chave.pem");
            using (var escritor = new StreamWriter(pem))
                new PemWriter(escritor).WriteObject(par.Private);
            // A PEM RSA key has no certificate, so KeyInfo must carry an RSAKeyValue instead. The
            // passphrase stays "".
            var comRsa = Verifica(Assina(null, pem), par.Public);
            Assert.Equal(1, comRsa.GetElementsByTagName("RSAKeyValue", SignedXml.XmlDsigNamespaceUrl).Count);
        }

        [Fact]
        public void Assinar_ArquivoSemChave_Falha()
        {
            string arquivo = Path.Combine(_pasta, "vazio.key");
            File.WriteAllText(arquivo, "nenhuma chave aqui");
            // A file with no key is rejected by an exception with this exact message, not by a
            // false return.
            var ex = Assert.Throws<Exception>(() => Assina(null, arquivo));
            Assert.Equal("Chave não carregada.", ex.Message);
        }

        [Fact]
        public void Assinar_ComCarimboDeTempo_IncluiSignatureTimeStamp()
        {
            var certificado = new TElX509Certificate(null);
            certificado.LoadFromFileAuto(_pfx, "senha123");
            var config = new ConfigInfo { UsaCarimboTempo = true, CarimboTempoUrl = Ambiente.UrlServico + "tsa" };

            var assinatura = Verifica(Assina(certificado, config: config), certificado.BcCertificate.GetPublicKey());

            var carimbo = assinatura.GetElementsByTagName("EncapsulatedTimeStamp", XadesNs);
            Assert.Equal(1, carimbo.Count);
            // The token must sit under SignatureTimeStamp, which makes it a timestamp of the
            // signature.
            Assert.Equal("SignatureTimeStamp", carimbo[0].ParentNode.LocalName);
            var token = new TimeStampToken(new CmsSignedData(Convert.FromBase64String(carimbo[0].InnerText)));
            string valor = assinatura["SignatureValue", SignedXml.XmlDsigNamespaceUrl].InnerText;
            // The canonical SignatureValue element is built by hand with only the dsig default
            // namespace. It matches the canonical form because base64 text holds no characters
            // that canonicalisation escapes.
            byte[] canonico = System.Text.Encoding.UTF8.GetBytes("<SignatureValue xmlns=\"" + SignedXml.XmlDsigNamespaceUrl + "\">" + valor + "</SignatureValue>");
            // The token's imprint must be the SHA-256 of that canonical element.
            Assert.Equal(DigestUtilities.CalculateDigest("SHA-256", canonico), token.TimeStampInfo.GetMessageImprintDigest());
        }
    }
}
