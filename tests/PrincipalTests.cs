using System;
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
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509.Extension;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;
using Xunit;

namespace AssinaSeldeTiaTests
{
    public class PrincipalTests
    {
        private static readonly Type Programa = Assembly.Load("AssinaSeldeTia").GetType("AssinaSeldeTia.Program");

        private static object Chama(string metodo)
        {
            return Programa.GetMethod(metodo).Invoke(null, null);
        }

        // Itens como os de CarregaArquivos: vazio, nome, tamanho, tipo, data, tipo de diretório.
        private static string[] Ordena(int coluna, ListViewColumnSorter.ColumnDataType tipo, SortOrder ordem)
        {
            var itens = new[]
            {
                new ListViewItem(new[] { "", "beta.pdf", "12 KB", "Arquivo PDF", "05/03/2024 10:00:00", "Padrão" }),
                new ListViewItem(new[] { "", "Alfa.pdf", "3 KB", "Arquivo PDF", "10/02/2024 09:30:00", "Padrão" }),
                new ListViewItem(new[] { "", "gama.pdf", "100 KB", "Arquivo PDF", "01/12/2023 23:59:59", "Padrão" }),
            };
            var sorter = new ListViewColumnSorter { SortColumn = coluna, SortDataType = tipo, Order = ordem };
            var anterior = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try { Array.Sort(itens, sorter); }
            finally { Thread.CurrentThread.CurrentCulture = anterior; }
            return itens.Select(i => i.SubItems[1].Text).ToArray();
        }

        [Fact]
        public void Principal_OrdenaColunaInteira()
        {
            Assert.Equal(new[] { "Alfa.pdf", "beta.pdf", "gama.pdf" }, Ordena(2, ListViewColumnSorter.ColumnDataType.LCInteger, SortOrder.Ascending));
            Assert.Equal(new[] { "gama.pdf", "beta.pdf", "Alfa.pdf" }, Ordena(2, ListViewColumnSorter.ColumnDataType.LCInteger, SortOrder.Descending));
        }

        [Fact]
        public void Principal_OrdenaColunaData()
        {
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
            var erro = Assert.Throws<Exception>(() => new X509CrlDistribPointExtension(cert.Extensions["2.5.29.14"]));
            Assert.Equal("Extensão não é de Pontos de distribuição da lista de certificados revogados (OID=2.5.29.31)", erro.Message);
            erro = Assert.Throws<Exception>(() => new X509SKIExtension(cert.Extensions["2.5.29.31"]));
            Assert.Equal("Extensão não é de Identificação da chave da Entidade (OID=2.5.29.14)", erro.Message);

            var semUrl = new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(
                new GeneralNames(new GeneralName(new X509Name("CN=LCR,O=SeldeTia Teste")))), null, null) });
            erro = Assert.Throws<Exception>(() => new X509CrlDistribPointExtension(new X509Extension("2.5.29.31", semUrl.GetDerEncoded(), false)));
            Assert.Equal("Extensão não possui Pontos de distribuição da lista de certificados revogados", erro.Message);
        }

        [Fact]
        public void Principal_TarefaAutoAssina()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "tarefas_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", pasta);
            using (var amb = new Ambiente())
            {
                try
                {
                    Assert.False((bool)Chama("ExisteTarefa"));
                    ((TaskScheduler.Task)Chama("CriaTarefa")).Save();
                    Assert.True((bool)Chama("ExisteTarefa"));
                    string[] job = File.ReadAllLines(Path.Combine(pasta, "Auto Assina.job"));
                    Assert.Contains("ApplicationName=" + Path.Combine(amb.Pasta, "AssinaSeldeTiaLis.exe"), job);
                    Assert.Contains("Parameters=$AUTO$", job);
                    Assert.Contains("Priority=High", job);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", null);
                    Directory.Delete(pasta, true);
                }
            }
        }

        [Fact]
        public void Principal_VerificaDBAtualizaBaseEVoltaParaN()
        {
            using (var amb = new Ambiente("S"))
            {
                using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(amb.Pasta, "SLAssina.sqlite")))
                {
                    conn.Open();
                    new SQLiteCommand("ALTER TABLE config DROP COLUMN cert_ignorechainerror; ALTER TABLE config DROP COLUMN cert_autocolectinformation", conn).ExecuteNonQuery();
                }
                Chama("VerificaDB");
                Assert.Equal("N", Configuracoes.PegaVerificaBase());
                var colunas = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CONN_STRING, System.Data.CommandType.Text, "SELECT * FROM config", null).Tables[0].Columns;
                Assert.True(colunas.Contains("CERT_IGNORECHAINERROR") && colunas.Contains("CERT_AUTOCOLECTINFORMATION"));
            }
        }

        [Fact]
        public void Principal_CompactarRecusaLicenca()
        {
            using (var amb = new Ambiente())
            {
                string pdf = Path.Combine(amb.Sub("ORIGEM"), "DOC.PDF");
                File.WriteAllText(pdf, "%PDF-1.4");
                var lista = new ListView { CheckBoxes = true };
                lista.Items.Add(new ListViewItem(new[] { "", "DOC.PDF", "0 KB" }) { Tag = pdf, Checked = true });
                var rotulo = new Label();
                var erro = Assert.Throws<Exception>(() => new Compress(lista, ref rotulo).Execute());
                Assert.Equal("A chave de licença do Docotic.Pdf é inválida.", erro.Message);
                Assert.True(File.Exists(pdf));
            }
        }
    }
}
