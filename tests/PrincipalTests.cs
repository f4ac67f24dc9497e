/*
 * Tests the desktop program's main parts: sorting of the file list by column, reading the
 * key-identifier and CRL distribution point extensions of generated certificates, creating the
 * scheduled auto-sign task, the database upgrade flag, the new-key, login and main windows, the
 * splash screen and compression. Forms are driven through Telas, which runs each step on the
 * form's message loop and returns the text of every message box that opened. Each test then
 * compares those texts with the rows read back through the DAO classes. Program and the forms'
 * private fields are reached by reflection, so renaming them breaks these tests only when they
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using AssinaSeldeTia;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509.Extension;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;
using Xunit;

namespace AssinaSeldeTiaTests
{
    public class PrincipalTests
    {
        /// <summary>
        /// Program is found by name at run time rather than referenced, so its methods are called
        /// only through Chama.
        /// </summary>
        private static readonly Type Programa = Assembly.Load("AssinaSeldeTia").GetType("AssinaSeldeTia.Program");

        /// <summary>
        /// GetMethod without binding flags finds only public methods, and Invoke with a null target
        /// needs a static one with no parameters; any other name gives a null method and Invoke
        /// then fails. The boxed result is cast by the caller.
        /// </summary>
        private static object Chama(string metodo)
        {
            return Programa.GetMethod(metodo).Invoke(null, null);
        }

        // Itens como os de CarregaArquivos: vazio, nome, tamanho, tipo, data, tipo de diretório.
        private static string[] Ordena(int coluna, ListViewColumnSorter.ColumnDataType tipo, SortOrder ordem)
        {
            // The size texts are "12 KB", "3 KB" and "100 KB", and as plain text "100 KB" < "12
            // KB" < "3 KB", so only a numeric compare gives Alfa (3), beta (12), gama (100). The
            // dates are day-first: 01/12/2023, 10/02/2024, 05/03/2024.
            var itens = new[]
            {
                new ListViewItem(new[] { "", "beta.pdf", "12 KB", "Arquivo PDF", "05/03/2024 10:00:00", "Padrão" }),
                new ListViewItem(new[] { "", "Alfa.pdf", "3 KB", "Arquivo PDF", "10/02/2024 09:30:00", "Padrão" }),
                new ListViewItem(new[] { "", "gama.pdf", "100 KB", "Arquivo PDF", "01/12/2023 23:59:59", "Padrão" }),
            };
            // SortColumn picks which sub-item is compared: 1 is the name, 2 the size and 4 the
            // date.
            var sorter = new ListViewColumnSorter { SortColumn = coluna, SortDataType = tipo, Order = ordem };
            // The dates are written day-first, so the sort runs under pt-BR. The finally block
            // restores the previous culture so other tests on this thread keep theirs.
            var anterior = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            // Array.Sort uses the sorter as the comparer for the item array directly, without a
            // ListView control.
            try { Array.Sort(itens, sorter); }
            finally { Thread.CurrentThread.CurrentCulture = anterior; }
            // Sub-item 1 holds the file name, so the result lists the names in sorted order.
            return itens.Select(i => i.SubItems[1].Text).ToArray();
        }

        [Fact]
        public void Principal_OrdenaColunaInteira()
        {
            // Descending is the exact reverse of ascending: 100, 12, 3 KB.
            Assert.Equal(new[] { "Alfa.pdf", "beta.pdf", "gama.pdf" }, Ordena(2, ListViewColumnSorter.ColumnDataType.LCInteger, SortOrder.Ascending));
            Assert.Equal(new[] { "gama.pdf", "beta.pdf", "Alfa.pdf" }, Ordena(2, ListViewColumnSorter.ColumnDataType.LCInteger, SortOrder.Descending));
            // These items have a single text and no unit; "5" must still come before "12", where a
            // text compare would put "12" first.
            var semUnidade = new ListViewColumnSorter { SortDataType = ListViewColumnSorter.ColumnDataType.LCInteger, Order = SortOrder.Ascending };
            Assert.True(semUnidade.Compare(new ListViewItem("5"), new ListViewItem("12")) < 0);
        }

        [Fact]
        public void Principal_OrdenaColunaData()
        {
            // Read day-first, the order is 1 Dec 2023 (gama), 10 Feb 2024 (Alfa), 5 Mar 2024
            // (beta). Read month-first, 05/03 would be 3 May and beta would still be last, but
            // Alfa would move to 2 Oct.
            Assert.Equal(new[] { "gama.pdf", "Alfa.pdf", "beta.pdf" }, Ordena(4, ListViewColumnSorter.ColumnDataType.LCDate, SortOrder.Ascending));
            Assert.Equal(new[] { "beta.pdf", "Alfa.pdf", "gama.pdf" }, Ordena(4, ListViewColumnSorter.ColumnDataType.LCDate, SortOrder.Descending));
        }

        [Fact]
        public void Principal_OrdenaColunaTexto()
        {
            Assert.Equal(new[] { "Alfa.pdf", "beta.pdf", "gama.pdf" }, Ordena(1, ListViewColumnSorter.ColumnDataType.LCString, SortOrder.Ascending));
            Assert.Equal(new[] { "gama.pdf", "beta.pdf", "Alfa.pdf" }, Ordena(1, ListViewColumnSorter.ColumnDataType.LCString, SortOrder.Descending));
        }

        [Fact]
        public void Principal_ExtensoesSkiECrl()
        {
            // The expected identifier is built by BouncyCastle from the same public key, as hex
            // without dashes. The class's text is compared after its spaces are removed.
            var par = Certificados.NovoPar();
            var cert = new X509Certificate2(Certificados.Gera("Extensoes Teste", par).GetEncoded());
            string ski = BitConverter.ToString(X509ExtensionUtilities.CreateSubjectKeyIdentifier(par.Public).GetKeyIdentifier()).Replace("-", "");

            var extSki = new X509SKIExtension(cert.Extensions["2.5.29.14"]);
            Assert.Equal(ski, extSki.SKI.Replace(" ", ""));
            // Mono's AsnEncodedData.Format gives 2.5.29.31 only as hex bytes, so no "URL=" is found there.
            if (Type.GetType("Mono.Runtime") == null)
                Assert.Contains("crl.teste.example/ac.crl", new X509CrlDistribPointExtension(cert.Extensions["2.5.29.31"]).CrlDistribPoint);
            else
                Assert.Throws<Exception>(() => new X509CrlDistribPointExtension(cert.Extensions["2.5.29.31"]));
        }

        [Fact]
        public void Principal_ExtensoesMensagens()
        {
            var cert = new X509Certificate2(Certificados.Gera("Extensoes Teste", Certificados.NovoPar()).GetEncoded());
            // Each class checks the OID of the extension it is given, so passing the other
            // certificate extension must fail with that class's own message.
            var erro = Assert.Throws<Exception>(() => new X509CrlDistribPointExtension(cert.Extensions["2.5.29.14"]));
            Assert.Equal("Extensão não é de Pontos de distribuição da lista de certificados revogados (OID=2.5.29.31)", erro.Message);
            erro = Assert.Throws<Exception>(() => new X509SKIExtension(cert.Extensions["2.5.29.31"]));
            Assert.Equal("Extensão não é de Identificação da chave da Entidade (OID=2.5.29.14)", erro.Message);

            // This distribution point is named by a directory name (CN=LCR,...) and has no URI.
            // The extension carries the right OID but no URL, which gives the third message.
            var semUrl = new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(
                new GeneralNames(new GeneralName(new X509Name("CN=LCR,O=SeldeTia Teste")))), null, null) });
            erro = Assert.Throws<Exception>(() => new X509CrlDistribPointExtension(new X509Extension("2.5.29.31", semUrl.GetDerEncoded(), false)));
            Assert.Equal("Extensão não possui Pontos de distribuição da lista de certificados revogados", erro.Message);
        }

        [Fact]
        public void Principal_TarefaAutoAssina()
        {
            // A unique folder under the temp path, so runs do not find a job file left by another
            // run.
            string pasta = Path.Combine(Path.GetTempPath(), "tarefas_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // The job is expected to be written into the folder named by TASKSCHEDULER_DIR, and
            // the test reads "Auto Assina.job" from there.
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", pasta);
            using (var amb = new Ambiente())
            {
                try
                {
                    // The task must not exist before CriaTarefa, and it exists only after its
                    // Save, not when it is created.
                    Assert.False((bool)Chama("ExisteTarefa"));
                    ((TaskScheduler.Task)Chama("CriaTarefa")).Save();
                    Assert.True((bool)Chama("ExisteTarefa"));
                    string[] job = File.ReadAllLines(Path.Combine(pasta, "Auto Assina.job"));
                    // The job must start AssinaSeldeTiaLis.exe from the scope's folder with the
                    // $AUTO$ parameter at high priority.
                    Assert.Contains("ApplicationName=" + Path.Combine(amb.Pasta, "AssinaSeldeTiaLis.exe"), job);
                    Assert.Contains("Parameters=$AUTO$", job);
                    Assert.Contains("Priority=High", job);
                }
                finally
                {
                    // The variable is cleared and the folder removed even when an assert fails.
                    Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", null);
                    Directory.Delete(pasta, true);
                }
            }
        }

        /// <summary>
        /// Runs a raw statement on the program's own connection string, so the test changes the
        /// same database that VerificaDB checks.
        /// </summary>
        private static void Sql(string sql) => SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, sql);

        [Fact]
        public void Principal_VerificaDB_AtualizaEVoltaParaN_FalhaMantemS()
        {
            // The scope is opened with "S", and after a successful upgrade the flag read back must
            // be "N".
            using (new Ambiente("S"))
            {
                // With these two columns dropped, VerificaDB has to add them back for the column
                // check below to pass.
                Sql("ALTER TABLE config DROP COLUMN cert_ignorechainerror; ALTER TABLE config DROP COLUMN cert_autocolectinformation");
                Chama("VerificaDB");
                Assert.Equal("N", Configuracoes.PegaVerificaBase());
                var colunas = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, "SELECT * FROM config", null).Tables[0].Columns;
                Assert.True(colunas.Contains("CERT_IGNORECHAINERROR") && colunas.Contains("CERT_AUTOCOLECTINFORMATION"));

                // A failed upgrade shows its error and keeps S, so it is tried again at the next start.
                Configuracoes.SetaVerificaBase("S");
                Sql("DROP TABLE config");
                // Without a form, Caixas just runs the call and records the boxes it shows.
                var caixas = Telas.Caixas(() => Chama("VerificaDB"));
                // Exactly one box is expected: the SQLite error for the missing table.
                Assert.Contains("no such table: CONFIG", Assert.Single(caixas));
                Assert.Equal("S", Configuracoes.PegaVerificaBase());
            }
        }

        [Fact]
        public void NovaChave_RecusaChaveESenhaInvalidasEGravaAValida()
        {
            using (new Ambiente())
            {
                // Three steps: no key, then a valid key with a three-letter password, then a
                // six-letter password. Only the last may be written.
                var form = new frmNovoUsu();
                TextBox chave = Telas.Campo<TextBox>(form, "txtChave"), senha = Telas.Campo<TextBox>(form, "txtSenha"), nome = Telas.Campo<TextBox>(form, "txtNome");
                // Counted in the third step, before its OK, so a 0 proves that neither rejected
                // attempt wrote a row.
                int gravadas = -1;
                var caixas = Telas.Mostra(form,
                    () => { senha.Text = "senha123"; nome.Text = "Laboratório"; Telas.Clica(form, "OK"); },
                    () => { chave.Text = "CHAVE1"; senha.Text = "123"; Telas.Clica(form, "OK"); },
                    () => { gravadas = new Login().ObterListaDeLogin().Count; senha.Text = "senha123"; Telas.Clica(form, "OK"); });

                Assert.Equal(new[] { "Chave inválida. Use apenas letras, números, '.', '-' e '_'.", "A senha deve ter 6 caracteres no mínimo." }, caixas);
                Assert.Equal(0, gravadas);
                // The valid OK closes the form with DialogResult.OK, and no box appears for it.
                Assert.Equal(DialogResult.OK, form.DialogResult);
                var lida = new Login().ObterLoginPeloChave("CHAVE1");
                Assert.Equal(new[] { "senha123", "Laboratório" }, new[] { lida.Senha, lida.Nome });
            }
        }

        [Fact]
        public void Acesso_RecusaSenhaErradaEEntraPeloServico()
        {
            using (new Ambiente())
            {
                // A random suffix keeps the key unique, because accounts are only appended to the
                // service's contas.txt.
                string chave = "ACE" + Guid.NewGuid().ToString("N").Substring(0, 6);
                ServicoTests.Conta(chave);
                new Login().Incluir(new LoginInfo(0, chave, "senha123", "Laboratório"));
                // Cleared first, so the assert below proves that frmAcesso set the active login
                // itself.
                frmPrincipal.LoginAtivo = null;
                var acesso = new frmAcesso();
                var senha = Telas.Campo<TextBox>(acesso, "txtSenha");
                var caixas = Telas.Mostra(acesso,
                    () => { senha.Text = "errada1"; Telas.Clica(acesso, "Entrar"); },
                    () => { senha.Text = "senha123"; Telas.Clica(acesso, "Entrar"); });

                // Only the wrong password shows a box; the second attempt is authenticated by the
                // service and fills Cripto.
                Assert.Equal(new[] { "Senha inválida." }, caixas);
                Assert.True(acesso.autenticado);
                Assert.Equal(chave, frmPrincipal.LoginAtivo.Chave);
                Assert.NotEqual("", frmPrincipal.LoginAtivo.Cripto);
            }
        }

        [Fact]
        public void Principal_PerfisConfiguracaoLogVersaoESenha()
        {
            using (var amb = new Ambiente())
            {
                string chave = "PRI" + Guid.NewGuid().ToString("N").Substring(0, 6);
                ServicoTests.Conta(chave);
                new Login().Incluir(new LoginInfo(0, chave, "senha123", "Laboratório"));
                var login = new Login().ObterLoginPeloChave(chave);
                // Two profiles: the log rows of OUTRO must not appear in the LAUDOS search.
                int idLaudos = new Perfil().Incluir(new PerfilInfo(0, "LAUDOS")), idOutro = new Perfil().Incluir(new PerfilInfo(0, "OUTRO"));
                var cfg = new ConfigInfo { Id = login.Id, IdPerfil = idLaudos };
                // Every string property is set to "" so none of them is null when Incluir writes
                // the row.
                foreach (var propriedade in typeof(ConfigInfo).GetProperties().Where(p => p.PropertyType == typeof(string)))
                    propriedade.SetValue(cfg, "");
                new Config().Incluir(cfg);
                // Three files here make the label read "3 Documentos a Assinar" once this folder
                // is saved as the origin.
                string origem = amb.Sub("ORIGEM");
                foreach (string nome in new[] { "A.pdf", "B.pdf", "C.pdf" })
                    File.WriteAllText(Path.Combine(origem, nome), "%PDF");
                var log = new Log();
                // For the search from five days ago to today, only A.pdf is expected. B.pdf
                // differs only by its ERRO status, C.pdf is moved out of the range below, and
                // D.pdf belongs to OUTRO.
                log.Incluir(new LogInfo(0, login.Id, idLaudos, DateTime.Now, "Cert", "A.pdf", "SIGN", ""));
                log.Incluir(new LogInfo(0, login.Id, idLaudos, DateTime.Now, "Cert", "B.pdf", "ERRO", "falhou"));
                log.Incluir(new LogInfo(0, login.Id, idLaudos, DateTime.Now, "Cert", "C.pdf", "SIGN", ""));
                // Incluir dates every row today: this one is moved back ten days.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, "UPDATE log SET data = @data WHERE arquivo = 'C.pdf'",
                    new SQLiteParameter("@data", System.Data.DbType.DateTime) { Value = DateTime.Today.AddDays(-10) });
                log.Incluir(new LogInfo(0, login.Id, idOutro, DateTime.Now, "Cert", "D.pdf", "SIGN", ""));
                string versao = Path.Combine(ServicoTests.Dados, "versao.txt");
                File.WriteAllText(versao, "9.9.9.9\n");

                frmPrincipal.LoginAtivo = login;
                var janela = frmPrincipal.GetInstance();
                var rotulo = Telas.Campo<Label>(janela, "lblNumArq");
                string documentos = "", documentosNovo = "";
                string[] logs = null;
                bool criado = false;
                // Answers the input dialog that "Novo perfil" opens. It has to be a separate step:
                // the click does not return until that dialog closes, and Telas posts this step
                // with BeginInvoke so it runs inside the dialog's loop.
                Action novoPerfil = () =>
                {
                    var pergunta = Application.OpenForms.Cast<Form>().First(f => f.Text == "Novo perfil");
                    pergunta.Controls.OfType<TextBox>().Single().Text = "NOVO";
                    Telas.Clica(pergunta, "OK");
                };
                List<string> caixas;
                try
                {
                    // The steps save NOVO, try to create it a second time and then delete it. The
                    // check between them expects 0 documents for the new profile, which has no
                    // origin folder. The second attempt must be refused with a box.
                    caixas = Telas.Mostra(janela,
                        () => { ((ConfigInfo)Telas.Campo<PropertyGrid>(janela, "pgConfig").SelectedObject).PathOrigem = origem; Telas.Clica(janela, "Salvar configuração"); },
                        () => { Telas.Clica(janela, "Atualizar"); documentos = rotulo.Text; },
                        () =>
                        {
                            Telas.Campo<DateTimePicker>(janela, "dtpInicio").Value = DateTime.Today.AddDays(-5);
                            Telas.Campo<DateTimePicker>(janela, "dtpFim").Value = DateTime.Today;
                            Telas.Clica(janela, "Pesquisar");
                            logs = Telas.Campo<ListView>(janela, "lvLog").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray();
                        },
                        () => Telas.Clica(janela, "Verificar atualização"),
                        () => { Telas.Campo<TextBox>(janela, "txtNovaSenha").Text = "nova123"; Telas.Clica(janela, "Alterar senha"); },
                        () => Telas.Clica(janela, "Novo perfil"),
                        novoPerfil,
                        () => { criado = new Perfil().ExistePerfil("NOVO"); documentosNovo = rotulo.Text; Telas.Clica(janela, "Novo perfil"); },
                        novoPerfil,
                        () => Telas.Clica(janela, "Excluir perfil"));
                }
                finally
                {
                    File.WriteAllText(versao, "1.0.0.0\n");
                    janela.Dispose();
                }

                // Four boxes are expected: save, update, password and duplicate name. Atualizar,
                // Pesquisar, the first creation and the deletion show none.
                Assert.Equal(4, caixas.Count);
                Assert.Equal("Configuração salva.", caixas[0]);
                Assert.StartsWith("Já está disponível uma nova versão do Assina SeldeTia", caixas[1]);
                Assert.Equal(new[] { "Senha alterada.", "Já existe um perfil com este nome." }, caixas.Skip(2));
                Assert.Equal(origem, Config.GetConfig(login.Id, idLaudos).PathOrigem);
                Assert.Equal("3 Documentos a Assinar", documentos);
                Assert.Equal(new[] { "A.pdf" }, logs);
                Assert.Equal("nova123", new Login().ObterLoginPeloID(login.Id).Senha);
                Assert.True(criado);
                Assert.Equal("0 Documentos a Assinar", documentosNovo);
                Assert.False(new Perfil().ExistePerfil("NOVO"));
            }
        }

        [Fact]
        public void Splash_StatusDoMainEFechamento()
        {
            frmSplash.ShowSplashScreen();
            // The form lives in a private static field and runs on its own thread. That is why
            // InvokeRequired is true here and its label is read through Invoke.
            var splash = (frmSplash)typeof(frmSplash).GetField("_form", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.True(splash.InvokeRequired);
            frmSplash.SetStatus("Verificando base de dados...");
            Assert.Equal("Verificando base de dados...", (string)splash.Invoke(new Func<string>(() => Telas.Campo<Label>(splash, "lblStatus").Text)));
            frmSplash.CloseForm();
            // CloseForm must have disposed the form by the time it returns.
            Assert.True(splash.IsDisposed);
        }

        [Fact]
        public void Principal_CompactarRecusaLicenca()
        {
            using (var amb = new Ambiente())
            {
                string pdf = Path.Combine(amb.Sub("ORIGEM"), "DOC.PDF");
                File.WriteAllText(pdf, "%PDF-1.4");
                // One checked row whose Tag is the file's full path, like the rows the main window
                // lists.
                var lista = new ListView { CheckBoxes = true };
                lista.Items.Add(new ListViewItem(new[] { "", "DOC.PDF", "0 KB" }) { Tag = pdf, Checked = true });
                var rotulo = new Label();
                // With an invalid Docotic.Pdf key, Execute throws that message and the source PDF
                // is left in place.
                var erro = Assert.Throws<Exception>(() => new Compress(lista, ref rotulo).Execute());
                Assert.Equal("A chave de licença do Docotic.Pdf é inválida.", erro.Message);
                Assert.True(File.Exists(pdf));
            }
        }
    }
}
