/*
 * Checks CertificadoUtils against certificates built with the Certificados helper and loaded into
 * SBX509's TElX509Certificate. A throwaway CA is added to the current user's Root store so that
 * chains can be verified. It is removed in a finally block, so a failed assertion doesn't leave it
 * trusted. Each bad certificate breaks one rule and is checked for its message; a further test
 * loads a PFX and covers the errors for a wrong password and for no selection.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using Org.BouncyCastle.Asn1.X509;
using SBX509;
using Xunit;

namespace AssinaSeldeTiaTests
{
    public class CertificadoTests
    {
        private static TElX509Certificate Carrega(Org.BouncyCastle.X509.X509Certificate bc)
        {
            // The BouncyCastle certificate goes across as its DER encoding.
            var cert = new TElX509Certificate(null);
            using (var dados = new MemoryStream(bc.GetEncoded()))
                cert.LoadFromStream(dados, 0);
            return cert;
        }

        private static string Valida(TElX509Certificate cert, bool esperado)
        {
            var msg = new StringBuilder();
            // The message builder collects every inconsistency found; it is returned so that
            // callers can look for one rule's text.
            Assert.Equal(esperado, CertificadoUtils.ValidaCertificado(cert, ref msg));
            return msg.ToString();
        }

        [Fact]
        public void ValidaCertificado_RegrasDoAssinante()
        {
            var parAc = Certificados.NovoPar();
            var ac = Certificados.Gera("AC Teste Confiavel", parAc, ca: true);
            var raiz = new X509Certificate2(ac.GetEncoded());
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(raiz);
            try
            {
                // One key pair serves every end-entity certificate, since only the extensions and
                // dates differ between cases.
                var par = Certificados.NovoPar();
                Valida(Carrega(Certificados.Gera("Bom", par, ac, parAc.Private)), true);
                Assert.Contains("não é de entidade final", Valida(Carrega(Certificados.Gera("AC Filha", par, ac, parAc.Private, ca: true)), false));
                // DigitalSignature alone lacks NonRepudiation, and that is enough to fail.
                Assert.Contains("não possui finalidade de Assinatura Digital e/ou Não-Repúdio",
                    Valida(Carrega(Certificados.Gera("SoDigital", par, ac, parAc.Private, usoChave: KeyUsage.DigitalSignature)), false));
                Assert.Contains("não possui pontos de distribuição", Valida(Carrega(Certificados.Gera("SemCrl", par, ac, parAc.Private, comCrl: false)), false));
                // Valid from 30 days ago to yesterday, so the certificate is already expired.
                Assert.Contains("Certificado expirado", Valida(Carrega(Certificados.Gera("Vencido", par, ac, parAc.Private, diasInicio: -30, diasFim: -1)), false));
                // With no issuer the certificate signs itself; the message names the certificate
                // by its CN.
                string auto = Valida(Carrega(Certificados.Gera("Auto", par)), false);
                Assert.Contains("'Auto' possui inconformidades", auto);
                Assert.Contains("certificado é auto-assinado", auto);
            }
            finally
            {
                store.Remove(raiz);
                store.Close();
            }
        }

        [Fact]
        public void CarregaCertificado_PfxEListaDoRepositorio()
        {
            string pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            try
            {
                Org.BouncyCastle.X509.X509Certificate ac;
                string pfx = Certificados.PfxAssinante(pasta, out ac);
                var cert = CertificadoUtils.CarregaCertificado(true, null, pfx, "senha123");
                Assert.Equal("Assinante Teste", cert.SubjectName.CommonName);
                Assert.True(cert.PrivateKeyExists);

                // A wrong password surfaces as a plain Exception carrying ErroLoadFromFileAuto's
                // text for the load's error code.
                var errada = Assert.Throws<Exception>(() => CertificadoUtils.CarregaCertificado(true, null, pfx, "errada"));
                Assert.Equal(CertificadoUtils.ErroLoadFromFileAuto(0x1F13), errada.Message);

                var lista = new ListView();
                // Asking for a certificate from the repository with nothing selected in the list
                // throws.
                Assert.Equal("Selecione um certificado !", Assert.Throws<Exception>(() => CertificadoUtils.CarregaCertificado(false, lista, "", "")).Message);
            }
            finally
            {
                Directory.Delete(pasta, true);
            }
        }
    }
}
