/*
 * Makes test certificates: NovoPar creates 2048-bit RSA pairs, and Gera builds v3 certificates
 * signed with SHA256withRSA by the issuer's key or by their own. SalvaPfx stores a certificate
 * with its private key and chain in a password-protected PKCS#12 file. PfxAssinante strings these
 * together into a CA and a signer. One shared SecureRandom feeds the key generation, the serial
 * numbers and the PFX encryption.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// Test certificates made with BouncyCastle: a CA and end-entity certificates with the
    /// extensions that CertificadoUtils checks, saved as PFX files.
    /// </summary>
    public static class Certificados
    {
        private static readonly SecureRandom Aleatorio = new SecureRandom();

        public static AsymmetricCipherKeyPair NovoPar()
        {
            var gerador = new RsaKeyPairGenerator();
            gerador.Init(new KeyGenerationParameters(Aleatorio, 2048));
            return gerador.GenerateKeyPair();
        }

        /// <summary>
        /// Without an issuer the certificate is self-signed. usoChave uses the KeyUsage bits;
        /// responsavel goes into an otherName 2.16.76.1.3.2 of the subject alternative name.
        /// </summary>
        public static X509Certificate Gera(string cn, AsymmetricCipherKeyPair par, X509Certificate emissor = null, AsymmetricKeyParameter chaveEmissor = null,
            bool ca = false, int usoChave = KeyUsage.DigitalSignature | KeyUsage.NonRepudiation, bool comCrl = true,
            int diasInicio = -1, int diasFim = 365, string responsavel = null)
        {
            var sujeito = new X509Name("CN=" + cn + ",O=SeldeTia Teste,C=BR");
            var gerador = new X509V3CertificateGenerator();
            // A random 64-bit probable prime gives each certificate its own serial number.
            gerador.SetSerialNumber(BigInteger.ProbablePrime(64, Aleatorio));
            gerador.SetSubjectDN(sujeito);
            // With no issuer, the issuer name equals the subject, and the final signature uses the
            // certificate's own key.
            gerador.SetIssuerDN(emissor == null ? sujeito : emissor.SubjectDN);
            // The default start of one day back makes a certificate valid as soon as it is
            // created.
            gerador.SetNotBefore(DateTime.UtcNow.AddDays(diasInicio));
            gerador.SetNotAfter(DateTime.UtcNow.AddDays(diasFim));
            gerador.SetPublicKey(par.Public);
            // BasicConstraints is critical, so a CA certificate and an end-entity certificate are
            // told apart by its flag.
            gerador.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            // A CA always gets KeyCertSign and CrlSign, and usoChave is ignored for it.
            gerador.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(ca ? KeyUsage.KeyCertSign | KeyUsage.CrlSign : usoChave));
            gerador.AddExtension(X509Extensions.SubjectKeyIdentifier, false, X509ExtensionUtilities.CreateSubjectKeyIdentifier(par.Public));
            // The distribution point is present by default because the signer checks reject a
            // certificate without one.
            if (comCrl)
                gerador.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(
                    new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, "http://crl.teste.example/ac.crl"))), null, null) }));
            if (responsavel != null)
                gerador.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.OtherName,
                    new DerSequence(new DerObjectIdentifier("2.16.76.1.3.2"), new DerTaggedObject(true, 0, new DerOctetString(System.Text.Encoding.ASCII.GetBytes(responsavel)))))));
            return gerador.Generate(new Asn1SignatureFactory("SHA256WithRSA", chaveEmissor ?? par.Private));
        }

        public static string SalvaPfx(string caminho, X509Certificate cert, AsymmetricKeyParameter chave, string senha, params X509Certificate[] cadeia)
        {
            var store = new Pkcs12StoreBuilder().Build();
            // The signer's certificate comes first, followed by the chain in the order given.
            var entradas = new X509CertificateEntry[cadeia.Length + 1];
            entradas[0] = new X509CertificateEntry(cert);
            for (int i = 0; i < cadeia.Length; i++)
                entradas[i + 1] = new X509CertificateEntry(cadeia[i]);
            // The key and its chain go under one alias, so the PFX holds exactly one key entry.
            store.SetKeyEntry("assinante", new AsymmetricKeyEntry(chave), entradas);
            using (var arquivo = File.Create(caminho))
                store.Save(arquivo, senha.ToCharArray(), Aleatorio);
            return caminho;
        }

        /// <summary>
        /// A CA and a signer under it ("Assinante Teste", otherName "FULANO DE TAL") saved as
        /// assinante.pfx (password "senha123") in the folder.
        /// </summary>
        public static string PfxAssinante(string pasta, out X509Certificate ac)
        {
            var parAc = NovoPar();
            ac = Gera("AC Teste", parAc, ca: true);
            var par = NovoPar();
            var cert = Gera("Assinante Teste", par, ac, parAc.Private, responsavel: "FULANO DE TAL");
            return SalvaPfx(Path.Combine(pasta, "assinante.pfx"), cert, par.Private, "senha123", ac);
        }
    }
}
