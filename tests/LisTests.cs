/*
 * Drives the LIS program's signing flow without going through Main. Its private static methods are
 * called by reflection, and its public static fields bExibeMensagem, configInfo and frmExecuta are
 * set directly. These fields must be set before AssinaDocumento runs. Source, destination and copy
 * folders are made inside an Ambiente, and blank PDFs or a small XML are signed with a PFX from
 * Certificados. The password dialog is answered by a timer. Results are checked on disk, in the
 * database logs, in the run log file and, where ServicoTests is used, in the service's count for
 * the key.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using AssinaSeldeTiaLIS;
using SBX509;
using Xunit;

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// AssinaSeldeTiaLis from behind its licence check: Program's private methods through
    /// reflection and the forms directly, with messages going to the log (bExibeMensagem false).
    /// </summary>
    public class LisTests
    {
        /// <summary>
        /// The program type is looked up by its full name in the assembly loaded by name.
        /// </summary>
        private static readonly Type Programa = Assembly.Load("AssinaSeldeTiaLis").GetType("AssinaSeldeTiaLIS.Program");

        private static object Chama(string metodo, params object[] args)
        {
            // Unwrapping TargetInvocationException lets Assert.Throws see the exception the
            // program itself threw.
            try { return Programa.GetMethod(metodo, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        /// <summary>
        /// GetField with no flags finds only public fields, and the null target means static, so
        /// the program's fields must be public static.
        /// </summary>
        private static void Campo(string nome, object valor) => Programa.GetField(nome).SetValue(null, valor);

        private static ConfigInfo NovaConfig(Ambiente amb, int tipoArquivo)
        {
            // Text fields get empty strings rather than null; the three folders come from amb.Sub
            // and hold the files the tests write.
            return new ConfigInfo
            {
                Id = 1, TipoArquivo = tipoArquivo, PathOrigem = amb.Sub("ORIGEM"), PathDestino = amb.Sub("DESTINO"), PathCopia = amb.Sub("COPIA"),
                AssinaturaMotivo = "", AssinaturaLocal = "", AssCustom = "N", AssCustomFields = "", TipoCertificado = "", NomeCertificado = ""
            };
        }

        private static LoginInfo NovoLogin(int idPerfil) => new LoginInfo(1, "CHAVE1", "senha", "Cliente Teste") { IdPerfil = idPerfil };

        private static ListView Carrega(string pasta)
        {
            var lista = new ListView();
            // Lists the folder into a new ListView through the program's own method, ready for
            // AssinaDocumento or the form.
            Chama("CarregaArquivosPath", pasta + Path.DirectorySeparatorChar, lista);
            return lista;
        }

        /// <summary>
        /// Runs acao answering the PFX password that frmRequestPassword asks, as a user would;
        /// returns the profile the form named.
        /// </summary>
        private static string RespondeSenha(Action acao)
        {
            string perfilPedido = null;
            // A WinForms Timer ticks only while a message loop runs, so its ticks come from the
            // loop of the modal dialog that acao opens. Setting DialogResult closes that dialog.
            // If no dialog opens, the result is null.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var pedido = Application.OpenForms.OfType<frmRequestPassword>().FirstOrDefault();
                if (pedido == null) return;
                perfilPedido = pedido.Perfil;
                pedido.tbInput.Text = "senha123";
                pedido.DialogResult = DialogResult.OK;
            };
            timer.Start();
            try { acao(); }
            finally { timer.Dispose(); }
            return perfilPedido;
        }

        /// <summary>
        /// The program writes its run messages to Log/SLAssina.log under the environment folder.
        /// </summary>
        private static string LogExecucao(Ambiente amb) => File.ReadAllText(Path.Combine(amb.Pasta, "Log", "SLAssina.log"));

        [Fact]
        public void Lis_AssinaDocumento_PfxDoPerfil_AssinaPdfsPeloFormulario()
        {
            using (var amb = new Ambiente())
            {
                Campo("bExibeMensagem", false);
                int idPerfil = new Perfil().Incluir(new PerfilInfo(0, "LAUDOS"));
                var config = NovaConfig(amb, 0);
                config.IdPerfil = idPerfil;
                config.TipoCertificado = "PFX";
                // The PFX is made in the environment folder; the CA certificate is not needed
                // here.
                config.NomeCertificado = Certificados.PfxAssinante(amb.Pasta, out _);
                foreach (var nome in new[] { "LAUDO1.pdf", "LAUDO2.pdf" })
                {
                    var pdf = new PdfSharp.Pdf.PdfDocument();
                    pdf.AddPage();
                    pdf.Save(Path.Combine(config.PathOrigem, nome));
                }
                Campo("configInfo", config);
                Campo("frmExecuta", new frmExecutaAssinaturaLIS());

                // Main signs in to the service before the run; the count goes to the key's total.
                var login = ServicoTests.Conta("LIS" + Guid.NewGuid().ToString("N").Substring(0, 6));
                login.IdPerfil = idPerfil;
                Assert.True(Login.AutenticaUsuario(ref login, false));
                // The password dialog names the profile the PFX belongs to, which here is
                // "LAUDOS".
                Assert.Equal("LAUDOS", RespondeSenha(() => Chama("AssinaDocumento", login, config, Carrega(config.PathOrigem))));

                foreach (var nome in new[] { "LAUDO1.pdf", "LAUDO2.pdf" })
                {
                    // Each file leaves the source, lands in the destination signed (a PDF
                    // signature carries /ByteRange) and also appears in the copy folder.
                    Assert.False(File.Exists(Path.Combine(config.PathOrigem, nome)));
                    Assert.Contains("/ByteRange", File.ReadAllText(Path.Combine(config.PathDestino, nome)));
                    Assert.True(File.Exists(Path.Combine(config.PathCopia, nome)));
                }
                Assert.Equal(2, new Log().ObterListaDeLogs(1, idPerfil, "SIGN", DateTime.Today, DateTime.Today).Count);
                Assert.Contains("2 Documentos Assinados com sucesso.", LogExecucao(amb));
                // No temporary *.$$$ file is left behind in the destination.
                Assert.Empty(Directory.GetFiles(config.PathDestino, "*.$$$"));
                Assert.Equal(2, ServicoTests.Total(login.Chave));
            }
        }

        [Fact]
        public void Lis_SemArgumento_AssinaOsPendentesDosPerfis()
        {
            using (var amb = new Ambiente())
            {
                Campo("bExibeMensagem", false);
                string chave = "SEM" + Guid.NewGuid().ToString("N").Substring(0, 6);
                ServicoTests.Conta(chave);
                new Login().Incluir(new LoginInfo(0, chave, "senha123", "Cliente Teste"));
                var config = NovaConfig(amb, 0);
                // A configuration's Id is the login's id, so it must be read back from the login
                // just inserted.
                config.Id = new Login().ObterLoginPeloChave(chave).Id;
                config.IdPerfil = new Perfil().Incluir(new PerfilInfo(0, "LAUDOS"));
                config.TipoCertificado = "PFX";
                config.NomeCertificado = Certificados.PfxAssinante(amb.Pasta, out _);
                new Config().Incluir(config);
                var pdf = new PdfSharp.Pdf.PdfDocument();
                pdf.AddPage();
                pdf.Save(Path.Combine(config.PathOrigem, "LAUDO1.pdf"));
                Campo("frmExecuta", new frmExecutaAssinaturaLIS());

                // Main stops at the licence check: these are its steps after it with no argument.
                var loginAtivo = new Login().ObterListaDeLogin()[0];
                Assert.True(Login.AutenticaUsuario(ref loginAtivo, false));
                foreach (PerfilInfo p in new Perfil().ObterListaDePerfil())
                {
                    loginAtivo.IdPerfil = p.Id;
                    // configInfo is refreshed for each profile before signing. AssinaDocumento
                    // gets the same value as its argument.
                    Campo("configInfo", Config.GetConfig(loginAtivo.Id, loginAtivo.IdPerfil));
                    var lista = new ListView();
                    // This constructor takes no label, unlike the one used when listing into the
                    // form.
                    new CarregaArquivos(loginAtivo, lista).Execute();
                    RespondeSenha(() => Chama("AssinaDocumento", loginAtivo, Programa.GetField("configInfo").GetValue(null), lista));
                }

                Assert.False(File.Exists(Path.Combine(config.PathOrigem, "LAUDO1.pdf")));
                Assert.Contains("/ByteRange", File.ReadAllText(Path.Combine(config.PathDestino, "LAUDO1.pdf")));
                Assert.Contains("1 Documentos Assinados com sucesso.", LogExecucao(amb));
            }
        }

        [Fact]
        public void Lis_EscolhaDoCertificado_NenhumPfxECancelar()
        {
            using (var amb = new Ambiente())
            {
                string pfx = Certificados.PfxAssinante(amb.Pasta, out var ac);
                var raiz = new X509Certificate2(ac.GetEncoded());
                var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(raiz);
                try
                {
                    var form = new frmAssinaLaudoLIS();
                    // The first action clicks OK with nothing chosen, which raises the only
                    // message box. The form stays open, so the second action can pick the PFX and
                    // confirm.
                    var caixas = Telas.Mostra(form,
                        () => Telas.Clica(form, "OK"),
                        () =>
                        {
                            Telas.Campo<RadioButton>(form, "rbArquivo").Checked = true;
                            Telas.Campo<TextBox>(form, "tbArquivo").Text = pfx;
                            Telas.Campo<TextBox>(form, "tbSenha").Text = "senha123";
                            Telas.Clica(form, "OK");
                        });
                    Assert.Equal(new[] { "Selecione um certificado !" }, caixas);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    // After OK the form exposes the chosen file, its password and the certificate
                    // loaded from it.
                    Assert.Equal(new[] { pfx, "senha123", "Assinante Teste" }, new[] { form.CertificadoPFX, form.SenhaCertificadoPFX, form.Certificado.SubjectName.CommonName });

                    var cancela = new frmAssinaLaudoLIS();
                    // Cancelling leaves Certificado null.
                    Telas.Mostra(cancela, () => Telas.Clica(cancela, "Cancelar"));
                    Assert.Equal(DialogResult.Cancel, cancela.DialogResult);
                    Assert.Null(cancela.Certificado);
                }
                finally
                {
                    store.Remove(raiz);
                    store.Close();
                }
            }
        }

        [Fact]
        public void Lis_ExecutaAssinatura_Xml_GravaAssinadoNoDestinoENaCopia()
        {
            using (var amb = new Ambiente())
            {
                Campo("bExibeMensagem", false);
                var config = NovaConfig(amb, 1);
                string pfx = Certificados.PfxAssinante(amb.Pasta, out _);
                File.WriteAllText(Path.Combine(config.PathOrigem, "LAUDO1.xml"),
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SELDETIA><SL_FORMATO>TEXTO</SL_FORMATO><SL_TEXTO>Laudo de teste</SL_TEXTO></SELDETIA>");
                var cert = new TElX509Certificate(null);
                // LoadFromFileAuto returns 0 when the PFX and password are right.
                Assert.Equal(0, cert.LoadFromFileAuto(pfx, "senha123"));

                // The form's properties are set directly, as the certificate dialog would
                // otherwise fill them.
                var form = new frmExecutaAssinaturaLIS
                {
                    ListaDocumentos = Carrega(config.PathOrigem), LoginAtivo = NovoLogin(1), Configuracao = config,
                    CertificadoPFX = pfx, SenhaCertificadoPFX = "senha123", Certificado = cert
                };
                form.Executa();

                Assert.False(File.Exists(Path.Combine(config.PathOrigem, "LAUDO1.xml")));
                Assert.True(File.Exists(Path.Combine(config.PathCopia, "LAUDO1.xml")));
                var xml = new XmlDocument();
                xml.Load(Path.Combine(config.PathDestino, "LAUDO1.xml"));
                // Signing changes SL_FORMATO from TEXTO to XSIGN and places one XML-DSig Signature
                // element inside SL_TEXTO.
                Assert.Equal("XSIGN", xml.DocumentElement["SL_FORMATO"].InnerText);
                Assert.Equal(1, xml.DocumentElement["SL_TEXTO"].GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#").Count);
                Assert.Single(new Log().ObterListaDeLogs(1, 1, "SIGN", DateTime.Today, DateTime.Today));
                Assert.Contains("1 Documentos Assinados com sucesso.", LogExecucao(amb));
            }
        }

        [Fact]
        public void Lis_CarregaArquivos_SomenteLeitura()
        {
            using (var amb = new Ambiente())
            {
                string pasta = amb.Sub("ORIGEM");
                string normal = Path.Combine(pasta, "A.pdf"), leitura = Path.Combine(pasta, "B.pdf");
                File.WriteAllText(normal, "%PDF");
                File.WriteAllText(leitura, "%PDF");
                File.SetAttributes(leitura, FileAttributes.ReadOnly);

                // Listing a folder skips the read-only file without an error.
                var lista = Carrega(pasta);
                Assert.Equal(new[] { normal }, lista.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
                Assert.Equal("A.pdf", lista.Items[0].SubItems[1].Text);

                // Asked for a single read-only file, CarregaArquivo throws instead of skipping it.
                var erro = Assert.Throws<Exception>(() => Chama("CarregaArquivo", leitura, new ListView()));
                Assert.Equal("Arquivo somente para Leitura!", erro.Message);
                // The read-only flag is cleared before leaving, as read-only files can't be
                // deleted with Directory.Delete.
                File.SetAttributes(leitura, FileAttributes.Normal);
            }
        }

        [Fact]
        public void Lis_ExibeMensagemAlerta_SemMensagens_GravaNoLog()
        {
            using (var amb = new Ambiente())
            {
                Campo("bExibeMensagem", false);
                // With bExibeMensagem false, the alert goes to the run log instead of a message
                // box.
                Chama("ExibeMensagemAlerta", "Não existem documentos à assinar.");
                Assert.Contains("Não existem documentos à assinar.", LogExecucao(amb));
            }
        }
    }
}
