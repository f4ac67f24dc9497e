// Stand-in for SecureBlackbox (SBX509, SBX509Ext): X.509 certificates from PFX/PEM/DER files and their extensions over BouncyCastle, written from its callers in this repository.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBUtils;
using SBX509Ext;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace SBX509
{
    public class TElX509CertificateName
    {
        public string CommonName { get; set; } = "";
        public string Country { get; set; } = "";
        public string EMailAddress { get; set; } = "";
        public string Organization { get; set; } = "";
        public string OrganizationUnit { get; set; } = "";

        internal TElX509CertificateName() { }

        internal TElX509CertificateName(X509Name name)
        {
            string Get(DerObjectIdentifier oid) => string.Join(", ", name.GetValueList(oid));
            CommonName = Get(X509Name.CN);
            Country = Get(X509Name.C);
            EMailAddress = Get(X509Name.EmailAddress);
            Organization = Get(X509Name.O);
            OrganizationUnit = Get(X509Name.OU);
        }
    }

    public class TElX509Certificate : TSBComponentBase
    {
        internal BcCert BcCertificate { get; private set; }
        internal AsymmetricKeyParameter BcPrivateKey { get; private set; }

        public TElX509Certificate() { }
        public TElX509Certificate(TSBComponentBase owner) { }
        internal TElX509Certificate(BcCert cert, AsymmetricKeyParameter key) => Carrega(cert, key);

        public TElX509CertificateName SubjectName { get; private set; } = new TElX509CertificateName();
        public TElCertificateExtensions Extensions { get; private set; } = new TElCertificateExtensions(null);
        public byte[] SerialNumber => BcCertificate?.SerialNumber.ToByteArrayUnsigned();
        public DateTime ValidFrom => BcCertificate?.NotBefore ?? DateTime.MinValue;
        public DateTime ValidTo => BcCertificate?.NotAfter ?? DateTime.MinValue;
        public int Version => BcCertificate?.Version ?? 0;
        public bool PrivateKeyExists => BcPrivateKey != null;

        void Carrega(BcCert cert, AsymmetricKeyParameter key)
        {
            BcCertificate = cert;
            BcPrivateKey = key;
            SubjectName = new TElX509CertificateName(cert.SubjectDN);
            Extensions = new TElCertificateExtensions(cert);
        }

        public int LoadFromFileAuto(string path, string password)
        {
            byte[] dados;
            try { dados = File.ReadAllBytes(path); }
            catch { return 0x0319; }
            using (var ms = new MemoryStream(dados))
            {
                int formato = DetectCertFileFormat(ms);
                ms.Position = 0;
                try
                {
                    if (formato == 1) LoadFromStream(ms, 0);
                    else if (formato == 2) LoadFromStreamPEM(ms, password, 0);
                    else if (formato == 3) LoadFromStreamPFX(ms, password, 0);
                    else return 0x0319;
                    return 0;
                }
                catch (SenhaInvalidaException) { return 0x1F13; }
                catch { return 0x0319; }
            }
        }

        public void LoadFromStream(Stream stream, int count)
        {
            var cert = new X509CertificateParser().ReadCertificate(stream) ?? throw new Exception("O arquivo não contém um certificado.");
            Carrega(cert, null);
        }

        public void LoadFromStreamPEM(Stream stream, string password, int count)
        {
            BcCert cert = null;
            AsymmetricKeyParameter key = null;
            string texto = new StreamReader(stream, Encoding.ASCII).ReadToEnd();
            var leitor = new PemReader(new StringReader(texto), new Senha(password));
            object obj;
            try
            {
                while ((obj = leitor.ReadObject()) != null)
                {
                    if (obj is BcCert c) cert ??= c;
                    else if (obj is AsymmetricCipherKeyPair par) key ??= par.Private;
                    else if (obj is AsymmetricKeyParameter k && k.IsPrivate) key ??= k;
                }
            }
            catch when (texto.Contains("ENCRYPTED"))
            {
                throw new SenhaInvalidaException();
            }
            Carrega(cert ?? throw new Exception("O arquivo PEM não contém um certificado."), key);
        }

        public void LoadFromStreamPFX(Stream stream, string password, int count)
        {
            var store = new Pkcs12StoreBuilder().Build();
            try { store.Load(stream, (password ?? "").ToCharArray()); }
            catch (IOException ex) when (ex.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0) { throw new SenhaInvalidaException(); }
            var aliases = store.Aliases.Cast<string>().ToList();
            var alias = aliases.FirstOrDefault(store.IsKeyEntry) ?? aliases.FirstOrDefault(a => store.GetCertificate(a) != null)
                ?? throw new Exception("O arquivo PFX não contém um certificado.");
            Carrega(store.GetCertificate(alias).Certificate, store.IsKeyEntry(alias) ? store.GetKey(alias).Key : null);
        }

        public static int DetectCertFileFormat(Stream stream)
        {
            var inicio = new byte[4096];
            int lidos = stream.Read(inicio, 0, inicio.Length);
            if (lidos < 2) return 0;
            if (Encoding.ASCII.GetString(inicio, 0, lidos).Contains("-----BEGIN")) return 2;
            if (inicio[0] != 0x30) return 0;
            try
            {
                stream.Position = 0;
                var seq = (Asn1Sequence)new Asn1InputStream(stream).ReadObject();
                if (seq[0] is DerInteger versao && versao.HasValue(3) && seq[1] is Asn1Sequence) return 3;
                if (seq[0] is Asn1Sequence) return 1;
            }
            catch { }
            return 0;
        }

        class Senha : IPasswordFinder
        {
            readonly string _senha;
            public Senha(string senha) => _senha = senha ?? "";
            public char[] GetPassword() => _senha.ToCharArray();
        }
    }

    class SenhaInvalidaException : Exception
    {
        public SenhaInvalidaException() : base("Senha inválida foi especificada. Certificado não pode decifrar.") { }
    }
}

namespace SBX509Ext
{
    public enum TSBGeneralName { gnRFC822Name, gnDNSName, gnDirectoryName, gnEdiPartyName, gnUniformResourceIdentifier, gnIPAddress, gnRegisteredID, gnOtherName, gnUnknown }

    public class TElKeyUsageExtension
    {
        public bool DigitalSignature { get; internal set; }
        public bool NonRepudiation { get; internal set; }
    }

    public class TElBasicConstraintsExtension
    {
        public bool CA { get; internal set; }
    }

    public class TElCRLDistributionPointsExtension
    {
        public int Count { get; internal set; }
    }

    public class TElOtherName
    {
        public byte[] OID { get; internal set; }
        public byte[] Value { get; internal set; }
    }

    public class TElGeneralName
    {
        public TSBGeneralName NameType { get; internal set; } = TSBGeneralName.gnUnknown;
        public TElOtherName OtherName { get; } = new TElOtherName();
    }

    public class TElGeneralNames
    {
        internal readonly System.Collections.Generic.List<TElGeneralName> Itens = new System.Collections.Generic.List<TElGeneralName>();
        public int Count => Itens.Count;
        public TElGeneralName get_Names(int index) => Itens[index];
    }

    public class TElAlternativeNameExtension
    {
        public TElGeneralNames Content { get; } = new TElGeneralNames();
    }

    public class TElCertificateExtensions
    {
        public TElKeyUsageExtension KeyUsage { get; } = new TElKeyUsageExtension();
        public TElBasicConstraintsExtension BasicConstraints { get; } = new TElBasicConstraintsExtension();
        public TElCRLDistributionPointsExtension CRLDistributionPoints { get; } = new TElCRLDistributionPointsExtension();
        public TElAlternativeNameExtension SubjectAlternativeName { get; } = new TElAlternativeNameExtension();

        internal TElCertificateExtensions(X509Certificate cert)
        {
            if (cert == null) return;
            var uso = cert.GetKeyUsage();
            if (uso != null) { KeyUsage.DigitalSignature = uso[0]; KeyUsage.NonRepudiation = uso[1]; }
            BasicConstraints.CA = cert.GetBasicConstraints() >= 0;
            var crl = cert.GetExtensionValue(X509Extensions.CrlDistributionPoints);
            if (crl != null) CRLDistributionPoints.Count = CrlDistPoint.GetInstance(Asn1Object.FromByteArray(crl.GetOctets())).GetDistributionPoints().Length;
            var san = cert.GetExtensionValue(X509Extensions.SubjectAlternativeName);
            if (san == null) return;
            foreach (var gn in GeneralNames.GetInstance(Asn1Object.FromByteArray(san.GetOctets())).GetNames())
            {
                int tipo = Array.IndexOf(Tipos, gn.TagNo);
                var nome = new TElGeneralName { NameType = tipo < 0 ? TSBGeneralName.gnUnknown : (TSBGeneralName)tipo };
                if (gn.TagNo == GeneralName.OtherName)
                {
                    var seq = Asn1Sequence.GetInstance(gn.Name);
                    var oid = DerObjectIdentifier.GetInstance(seq[0]).GetEncoded();
                    nome.OtherName.OID = oid.Skip(oid[1] < 0x80 ? 2 : 2 + (oid[1] & 0x7F)).ToArray();
                    var valor = Asn1TaggedObject.GetInstance(seq[1]).GetExplicitBaseObject().ToAsn1Object();
                    nome.OtherName.Value = valor is Asn1OctetString os ? os.GetOctets()
                        : valor is IAsn1String s ? Encoding.UTF8.GetBytes(s.GetString()) : valor.GetEncoded();
                }
                SubjectAlternativeName.Content.Itens.Add(nome);
            }
        }

        static readonly int[] Tipos = { GeneralName.Rfc822Name, GeneralName.DnsName, GeneralName.DirectoryName, GeneralName.EdiPartyName,
            GeneralName.UniformResourceIdentifier, GeneralName.IPAddress, GeneralName.RegisteredID, GeneralName.OtherName };
    }
}
