/*
 * Checks the database layer and the helpers around it against real storage. Each test that needs
 * storage wraps its work in an Ambiente and disposes it at the end, and the list and id assertions
 * rely on each Ambiente starting with no earlier rows. Logins, profiles and configurations are
 * written through their DAO classes and read back. The tests then check how profile and user
 * deletions cascade to configurations and logs. Further tests cover the ini settings, listing a
 * profile's source folder into a ListView, and the validation helpers for passwords, login names
 * and service errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using AssinaSeldeTiaCore.Util;
using Xunit;

namespace AssinaSeldeTiaTests
{
    public class BaseDadosTests
    {
        /// <summary>
        /// Every field gets a non-default value so that a column that fails to round-trip shows up
        /// as a mismatch. PathOrigem is padded with spaces, and the round-trip test expects it back
        /// without them, so the stored or read value is trimmed. With the default origem the path
        /// is just two spaces.
        /// </summary>
        private static ConfigInfo NovaConfig(int id, int idPerfil, string origem = "")
        {
            return new ConfigInfo
            {
                Id = id, IdPerfil = idPerfil, PathOrigem = " " + origem + " ", PathDestino = "/destino", PathCopia = "/copia",
                UsarProxy = true, ProxyUrl = "proxy.local", ProxyPorta = 3128, ProxyAutenticacao = true, AutenticacaoIntegradaWindows = false,
                ProxyUsuario = "usu", ProxySenha = "pw", UsaCarimboTempo = true, CarimboTempoSsl = false, CarimboTempoUrl = "http://tsa/",
                CarimboTempoPorta = 80, CarimboTempoAutenticado = true, CarimboTempoUsuario = "tu", CarimboTempoSenha = "ts",
                AssinaturaVisivel = true, AssinaturaPagina = 1, AssinaturaMotivo = "Motivo", AssinaturaLocal = "Local",
                AssinaturaPersonalizada = true, AssinaturaPosX = 10, AssinaturaPosY = 20, AssinaturaLargura = 200, AssinaturaAltura = 60,
                AssinaturaCertificada = false, TipoArquivo = 0, SelecionaCertificado = true, TipoCertificado = "PFX", NomeCertificado = "/c.pfx",
                AssFonteTitulo = 9.5, AssFonteTimeStamp = 8, AssFonteSubtitulo = 7, AssFonteTexto = 5, AssCustom = "S",
                AssCustomFields = "FCertificate.SubjectName.CommonName;FCertificate.SerialNumber", CertIgnoreChainError = true, CertAutoColectInformation = false
            };
        }

        [Fact]
        public void LoginPerfilEConfig_IdaEVolta()
        {
            using (new Ambiente())
            {
                var login = new Login();
                login.Incluir(new LoginInfo(0, "CHAVE1", "senha123", "Laboratório"));
                var lido = login.ObterLoginPeloChave("CHAVE1");
                Assert.Equal("Laboratório", lido.Nome);
                Assert.Equal("CHAVE1", login.ObterLoginPeloID(lido.Id).Chave);
                Assert.Null(login.ObterLoginPeloChave("OUTRA"));

                var perfil = new Perfil();
                // Incluir returns the new profile id, and consecutive inserts get consecutive ids,
                // as the next assertion shows.
                int idA = perfil.Incluir(new PerfilInfo(0, "Padrão"));
                int idB = perfil.Incluir(new PerfilInfo(0, "Outro"));
                Assert.Equal(idA + 1, idB);
                Assert.True(perfil.ExistePerfil("Outro"));
                Assert.Equal("Padrão", Perfil.GetNome(idA));

                var config = new Config();
                config.Incluir(NovaConfig(lido.Id, idB, "/origem"));
                var cfg = Config.GetConfig(lido.Id, idB);
                var esperado = NovaConfig(lido.Id, idB, "/origem");
                esperado.PathOrigem = "/origem";
                // The comparison runs over every public property by reflection, so any property
                // added to ConfigInfo must also survive the insert and the read.
                foreach (var p in typeof(ConfigInfo).GetProperties())
                    Assert.Equal(p.GetValue(esperado), p.GetValue(cfg));

                cfg.TipoArquivo = 1;
                cfg.UsarProxy = false;
                cfg.AssFonteTexto = 6.5;
                // Alterar rewrites the row for the same login and profile pair; the three changed
                // fields cover an int, a bool and a double column.
                config.Alterar(cfg);
                var alterado = Config.GetConfig(lido.Id, idB);
                Assert.Equal(1, alterado.TipoArquivo);
                Assert.False(alterado.UsarProxy);
                Assert.Equal(6.5, alterado.AssFonteTexto);
                // A login and profile pair with no row gives null, not an exception.
                Assert.Null(Config.GetConfig(lido.Id, idA));
            }
        }

        [Fact]
        public void Log_FiltraPorTipoEPeriodo()
        {
            using (new Ambiente())
            {
                var log = new Log();
                // The three entries differ in only one way each from the query below: b.pdf is of
                // type ERRO and c.pdf belongs to profile 3. Only a.pdf can therefore match login
                // 1, profile 2, SIGN.
                log.Incluir(new LogInfo(0, 1, 2, DateTime.Now, "Cert", "a.pdf", "SIGN", ""));
                log.Incluir(new LogInfo(0, 1, 2, DateTime.Now, "Cert", "b.pdf", "ERRO", "falhou"));
                log.Incluir(new LogInfo(0, 1, 3, DateTime.Now, "Cert", "c.pdf", "SIGN", ""));

                var sign = log.ObterListaDeLogs(1, 2, "SIGN", DateTime.Today.AddDays(-1), DateTime.Today);
                Assert.Equal("a.pdf", Assert.Single(sign).Arquivo);
                // The date comes back as today's midnight although DateTime.Now was stored, so the
                // time part is dropped.
                Assert.Equal(DateTime.Today, sign[0].Data);
                // A window from today to today still finds today's entry, so the end date is
                // inclusive.
                Assert.Equal("falhou", Assert.Single(log.ObterListaDeLogs(1, 2, "ERRO", DateTime.Today, DateTime.Today)).Erro);
                // A window that ends yesterday excludes today's entries.
                Assert.Empty(log.ObterListaDeLogs(1, 2, "SIGN", DateTime.Today.AddDays(-5), DateTime.Today.AddDays(-1)));
            }
        }

        [Fact]
        public void Exclusoes_RemovemOQueLhesCabe()
        {
            using (new Ambiente())
            {
                var login = new Login();
                login.Incluir(new LoginInfo(0, "CHAVE1", "senha123", "A"));
                var info = login.ObterLoginPeloChave("CHAVE1");
                var perfil = new Perfil();
                int idA = perfil.Incluir(new PerfilInfo(0, "A"));
                int idB = perfil.Incluir(new PerfilInfo(0, "B"));
                new Config().Incluir(NovaConfig(info.Id, idA));
                new Config().Incluir(NovaConfig(info.Id, idB));
                new Log().Incluir(new LogInfo(0, info.Id, idA, DateTime.Now, "", "a.pdf", "SIGN", ""));

                // Deleting profile A for this login removes that login's configuration for A but
                // not for B.
                perfil.Excluir(info.Id, new PerfilInfo(idA, "A"));
                Assert.Null(Config.GetConfig(info.Id, idA));
                Assert.NotNull(Config.GetConfig(info.Id, idB));
                Assert.Equal(new[] { "B" }, perfil.ObterListaDePerfil().Select(p => p.Nome));

                info.Senha = "nova123";
                login.AlterarSenha(info);
                Assert.Equal("nova123", login.ObterLoginPeloID(info.Id).Senha);

                login.Incluir(new LoginInfo(0, "CHAVE2", "senha123", "Outro"));
                var outro = login.ObterLoginPeloChave("CHAVE2");
                int idC = perfil.Incluir(new PerfilInfo(0, "C"));
                new Config().Incluir(NovaConfig(outro.Id, idC));

                // Deleting the first login also removes profile B, which only that login used.
                // Profile C and the other login's configuration stay, and no SIGN log remains for
                // the deleted login.
                login.ExcluirUsuario(info);
                Assert.Equal(new[] { "CHAVE2" }, login.ObterListaDeLogin().Select(l => l.Chave));
                Assert.Equal(new[] { "C" }, perfil.ObterListaDePerfil().Select(p => p.Nome));
                Assert.NotNull(Config.GetConfig(outro.Id, idC));
                Assert.Null(Config.GetConfig(info.Id, idB));
                Assert.Empty(new Log().ObterListaDeLogs(info.Id, idA, "SIGN", DateTime.Today, DateTime.Today));
            }
        }

        [Fact]
        public void Configuracoes_LeEGravaOIni()
        {
            using (var amb = new Ambiente("S"))
            {
                // PegaCaminhoApp returns the environment folder with a trailing separator. The
                // Ambiente argument is what PegaVerificaBase then reports.
                Assert.Equal(amb.Pasta + Path.DirectorySeparatorChar, Configuracoes.PegaCaminhoApp());
                Assert.Equal("1.0.0.0", Configuracoes.PegaVersaoApp());
                Assert.Equal("S", Configuracoes.PegaVerificaBase());
                Configuracoes.SetaExibeMensagem("S");
                Assert.Equal("S", Configuracoes.PegaExibeMensagem());

                string arquivo = "";
                // The ref overload only fills in the path and does not create the file. The
                // overload without arguments creates it with a Settings root.
                Configuracoes.PegaConfiguracaoFormAutomatico(ref arquivo);
                Assert.False(File.Exists(arquivo));
                Assert.Equal("Settings", Configuracoes.PegaConfiguracaoFormAutomatico().DocumentElement.Name);
                Assert.True(File.Exists(arquivo));

                // The ini is replaced with a Settings section holding only Versao, and reading the
                // app path then throws.
                File.WriteAllText("AssinaSeldeTia.ini", "[Settings]\nVersao = 1\n");
                Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => Configuracoes.PegaCaminhoApp());
            }
        }

        [Fact]
        public void CarregaArquivos_ListaAOrigemDoPerfil()
        {
            using (var amb = new Ambiente())
            {
                string origem = amb.Sub("origem");
                // 3000 bytes is shown as "2 KB": 3000 / 1024 = 2.93, rounded down. The XML file is
                // excluded while TipoArquivo is 0, and the read-only c.pdf is excluded always.
                File.WriteAllBytes(Path.Combine(origem, "a.pdf"), new byte[3000]);
                File.WriteAllText(Path.Combine(origem, "b.xml"), "<x/>");
                File.WriteAllText(Path.Combine(origem, "c.pdf"), "");
                File.SetAttributes(Path.Combine(origem, "c.pdf"), FileAttributes.ReadOnly);
                new Config().Incluir(NovaConfig(1, 1, origem));
                // The login's IdPerfil must match the configuration's profile, or CarregaArquivos
                // finds no configuration.
                var login = new LoginInfo(1, "CHAVE1", "", "") { IdPerfil = 1 };
                var lista = new ListView();
                var rotulo = new Label();

                new CarregaArquivos(login, lista, rotulo).Execute();
                var item = Assert.Single(lista.Items.Cast<ListViewItem>());
                Assert.Equal(Path.Combine(origem, "a.pdf"), item.Tag);
                // Column 0 is not checked; columns 1 to 3 hold name, size and type, and the Tag
                // keeps the full path.
                Assert.Equal(new[] { "a.pdf", "2 KB", "Arquivo PDF" }, new[] { item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text });
                Assert.Equal(6, lista.Columns.Count);
                // The label uses the singular for one document and the plural "Documentos" for
                // zero.
                Assert.Equal("1 Documento a Assinar", rotulo.Text);

                var cfg = Config.GetConfig(1, 1);
                cfg.TipoArquivo = 1;
                new Config().Alterar(cfg);
                // The same ListView is reused, and the later empty result shows that Execute
                // clears it before listing.
                new CarregaArquivos(login, lista, rotulo).Execute();
                Assert.Equal("b.xml", lista.Items[0].SubItems[1].Text);

                // A profile with no configuration leaves the list empty and does not throw.
                login.IdPerfil = 9;
                new CarregaArquivos(login, lista, rotulo).Execute();
                Assert.Empty(lista.Items);
                Assert.Equal("0 Documentos a Assinar", rotulo.Text);
                // The read-only flag is cleared before leaving, because read-only files can't be
                // deleted with Directory.Delete.
                File.SetAttributes(Path.Combine(origem, "c.pdf"), FileAttributes.Normal);
            }
        }

        [Fact]
        public void CarregaXML_RaizDesconhecida_Recusa()
        {
            using (var amb = new Ambiente())
            {
                string arquivo = Path.Combine(amb.Pasta, "outro.xml");
                File.WriteAllText(arquivo, "<outro/>");
                var args = new object[] { arquivo, new ListViewItem(), "" };
                // CarregaXML is reached by reflection through the assembly's full type name. Its
                // third parameter is written back into args, so it is a ref or out message.
                var carrega = typeof(CarregaArquivos).Assembly.GetType("AssinaSeldeTiaCore.Services.CarregaXML").GetMethod("CarregaInsereRSExame");
                Assert.False((bool)carrega.Invoke(null, args));
                Assert.Equal("Estrutura do arquivo invalida.", args[2]);
                // On refusal the item keeps only the single subitem a new ListViewItem starts
                // with.
                Assert.Single(((ListViewItem)args[1]).SubItems);
            }
        }

        [Fact]
        public void LoginInfo_CriticaSenhaEValidaLogin()
        {
            var info = new LoginInfo();
            string erro = "";
            // The checks run in order: empty, longer than 8, shorter than 6, then letters and
            // digits only. For example, "123456789" has 9 characters and fails the maximum.
            Assert.False(info.CriticaSenha("", ref erro));
            Assert.Equal("Digite a senha fornecida pela SeldeTia.", erro);
            Assert.False(info.CriticaSenha("123456789", ref erro));
            Assert.Equal("A senha deve ter 8 caracteres no máximo.", erro);
            Assert.False(info.CriticaSenha("12345", ref erro));
            Assert.Equal("A senha deve ter 6 caracteres no mínimo.", erro);
            Assert.False(info.CriticaSenha("abc-123", ref erro));
            Assert.Equal("A senha deve possuir apenas letras e números.", erro);
            Assert.True(info.CriticaSenha("abc123", ref erro));
            // Dots, dashes, underscores and digits are accepted in a login name; a space is not.
            Assert.True(info.ValidaLogin("Lab.Central-01_x"));
            Assert.False(info.ValidaLogin("lab central"));
        }

        [Fact]
        public void TrataErro_LeOXmlDoServico()
        {
            // The code "007" comes out as 7, so it is parsed as a number. Text that is not XML
            // yields a message with the function's name as prefix.
            Assert.Equal("7 : Chave inválida", SuporteXML.trataErro("<erro><codigo>007</codigo><mensagem>Chave inválida</mensagem></erro>"));
            Assert.StartsWith("Função trataErro : ", SuporteXML.trataErro("texto"));
        }
    }
}
