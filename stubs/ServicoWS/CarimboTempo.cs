// Stand-in for the signing company's web service (SOAP) — sign-in, version, document counts — plus URL
// shortening and this part: an RFC 3161 time-stamp authority (BouncyCastle) whose key and certificate are
// made on first start and kept in a PFX in the data folder.
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;

namespace ServicoWS
{
    class CarimboTempo
    {
        const string Senha = "servicows";
        readonly AsymmetricKeyParameter chave;
        readonly X509Certificate certificado;

        public CarimboTempo(string pfx)
        {
            Pkcs12Store loja = new Pkcs12StoreBuilder().Build();
            if (File.Exists(pfx))
            {
                using (FileStream fs = File.OpenRead(pfx))
                    loja.Load(fs, Senha.ToCharArray());
                chave = loja.GetKey("tsa").Key;
                certificado = loja.GetCertificate("tsa").Certificate;
                return;
            }

            SecureRandom aleatorio = new SecureRandom();
            RsaKeyPairGenerator gerador = new RsaKeyPairGenerator();
            gerador.Init(new KeyGenerationParameters(aleatorio, 2048));
            AsymmetricCipherKeyPair par = gerador.GenerateKeyPair();
            X509Name nome = new X509Name("CN=ServicoWS TSA, O=AssinaSeldeTia");
            X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
            cg.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            cg.SetIssuerDN(nome);
            cg.SetSubjectDN(nome);
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddYears(10));
            cg.SetPublicKey(par.Public);
            cg.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
            chave = par.Private;
            certificado = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", chave, aleatorio));

            loja.SetKeyEntry("tsa", new AsymmetricKeyEntry(chave), new[] { new X509CertificateEntry(certificado) });
            using (FileStream fs = File.Create(pfx))
                loja.Save(fs, Senha.ToCharArray(), aleatorio);
        }

        public byte[] Responde(byte[] consulta)
        {
            TimeStampRequest req;
            try { req = new TimeStampRequest(consulta); }
            catch (Exception) { return null; }
            TimeStampTokenGenerator gt = new TimeStampTokenGenerator(chave, certificado, TspAlgorithms.Sha256, "1.2.3.4.1");
            gt.SetCertificates(CollectionUtilities.CreateStore(new[] { certificado }));
            TimeStampResponseGenerator gr = new TimeStampResponseGenerator(gt, TspAlgorithms.Allowed);
            return gr.Generate(req, BigInteger.ValueOf(DateTime.UtcNow.Ticks), DateTime.UtcNow).GetEncoded();
        }
    }
}
