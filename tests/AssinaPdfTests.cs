/*
 * These tests run PAdES signing of PDFs end to end. Each test creates a temporary install through
 * Ambiente, then a Cenario that stores a login, a profile and a configuration in the SQLite base,
 * loads the signer's PFX, writes two-page PDFs into ORIGEM and fills the work list with
 * CarregaArquivos. After Assina, results are checked in three places: the files in DESTINO, COPIA
 * and ORIGEM; the log table and log files; and the signed PDF itself. VerificaAssinatura checks
 * the CMS over the /ByteRange with BouncyCastle, and Widget reads a page's first annotation with
 * PdfSharp. Test parallelisation is disabled for the assembly because Ambiente changes the
 * process's current folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SBPDF;
using SBX509;
using Xunit;

namespace AssinaSeldeTiaTests
{
    public class AssinaPdfTests
    {
        /// <summary>
        /// A login, a profile with the configuration given (ORIGEM, DESTINO and COPIA under the
        /// test folder), the signer's PFX, and the PDFs named (pages each) in ORIGEM.
        /// </summary>
        private class Cenario
        {
            public LoginInfo Login;
            public ConfigInfo Config;
            public TElX509Certificate Cert = new TElX509Certificate(null);
            /// <summary>
            /// CarregaArquivos fills this ListView with the files to sign, and AssinaPDF_PAdES
            /// reads it back, so it acts as the work list shared by both.
            /// </summary>
            public ListView Lista = new ListView();
            public string Origem, Destino, Copia;

            public Cenario(Ambiente amb, Action<ConfigInfo> ajuste, params string[] pdfs)
            {
                // The login is inserted and then read back by its key, so Login carries the Id the
                // database assigned.
                new Login().Incluir(new LoginInfo(0, "CHAVE1", "senha123", "Laboratório"));
                Login = new Login().ObterLoginPeloChave("CHAVE1");
                // Incluir returns the new profile's id, which is stored on the login so that the
                // configuration and the log queries are filed under that profile.
                Login.IdPerfil = new Perfil().Incluir(new PerfilInfo(0, "Padrão"));
                Origem = amb.Sub("ORIGEM");
                Destino = amb.Sub("DESTINO");
                Copia = amb.Sub("COPIA");
                // By default the signature is invisible with reason "Laudo", with no proxy and no
                // timestamp server, and a PFX certificate.
                Config = new ConfigInfo
                {
                    Id = Login.Id, IdPerfil = Login.IdPerfil, TipoArquivo = 0, PathOrigem = Origem, PathDestino = Destino, PathCopia = Copia,
                    ProxyUrl = "", ProxyUsuario = "", ProxySenha = "", CarimboTempoUrl = "", CarimboTempoUsuario = "", CarimboTempoSenha = "",
                    AssinaturaMotivo = "Laudo", AssinaturaLocal = "São Paulo", AssCustom = "N", AssCustomFields = "",
                    TipoCertificado = "PFX", NomeCertificado = ""
                };
                // The adjustment runs before Incluir, so overrides are both saved to the base and
                // present in the Config object passed to the signer.
                ajuste?.Invoke(Config);
                new Config().Incluir(Config);
                Org.BouncyCastle.X509.X509Certificate ac;
                // LoadFromFileAuto returns 0 on success. The PFX is generated in the test folder
                // with the same password as the login.
                Assert.Equal(0, Cert.LoadFromFileAuto(Certificados.PfxAssinante(amb.Pasta, out ac), "senha123"));
                foreach (var nome in pdfs)
                {
                    var doc = new PdfDocument();
                    // Every PDF gets two pages, so page index 1 exists for the last-page test.
                    doc.AddPage(); doc.AddPage();
                    doc.Save(Path.Combine(Origem, nome));
                }
                // This must run after the PDFs are written, so the list holds them. Tests that add
                // files later call it again.
                new CarregaArquivos(Login, Lista).Execute();
            }

            /// <summary>
            /// Each call builds a new signer over whatever Lista holds at that moment.
            /// </summary>
            public void Assina() => new AssinaPDF_PAdES(Login, Config, Cert, Lista, "", new Label(), false, false).Assina();
        }

        /// <summary>
        /// Checks the CMS in /Contents over the /ByteRange bytes with BouncyCastle and returns
        /// its signer and the signature dictionary as text.
        /// </summary>
        private static SignerInformation VerificaAssinatura(string arquivo, TElX509Certificate cert, out string dicionario)
        {
            byte[] pdf = File.ReadAllBytes(arquivo);
            // Code page 28591 (ISO-8859-1) maps each byte to exactly one char, so string offsets
            // equal byte offsets in the file.
            string texto = Encoding.GetEncoding(28591).GetString(pdf);
            var m = Regex.Match(texto, @"/ByteRange\s*\[\s*(\d+) (\d+) (\d+) (\d+)\s*\]");
            Assert.True(m.Success);
            int[] br = Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
            // The second range must end at the end of the file, so the signature covers every byte
            // except the /Contents gap.
            Assert.Equal(pdf.Length, br[2] + br[3]);
            // br[1] is the offset of '<' that opens the hex string, and br[2] is just past '>'.
            // For example, br = [0,1000,19000,500] gives chars 1001 to 18998, a length of
            // 19000-1000-2 = 17998.
            string hex = texto.Substring(br[1] + 1, br[2] - br[1] - 2);
            // The hex is zero-padded after the DER. ReadObject parses only the first ASN.1 object,
            // and GetEncoded below re-encodes it without the padding.
            byte[] der = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            // The signed content is the bytes before the gap followed by the bytes after it,
            // matching the two ranges.
            byte[] assinado = pdf.Take(br[1]).Concat(pdf.Skip(br[2]).Take(br[3])).ToArray();

            // The CMS is detached, so the content is supplied separately from the reassembled byte
            // ranges.
            var cms = new CmsSignedData(new CmsProcessableByteArray(assinado), new Asn1InputStream(der).ReadObject().GetEncoded());
            // Single also asserts that there is exactly one signer.
            var signer = cms.GetSignerInfos().GetSigners().Single();
            var certBc = cms.GetCertificates().EnumerateMatches(signer.SignerID).Single();
            Assert.Equal(cert.BcCertificate, certBc);
            Assert.True(signer.Verify(certBc));
            Assert.Equal(CmsSignedGenerator.DigestSha256, signer.DigestAlgOid);
            // The ESS signing-certificate-v2 attribute must be among the signed attributes.
            Assert.NotNull(signer.SignedAttributes[PkcsObjectIdentifiers.IdAASigningCertificateV2]);

            // The nearest "<<" before the gap is taken as the start of the signature dictionary.
            int inicio = texto.LastIndexOf("<<", br[1], StringComparison.Ordinal);
            // The 400 chars after the gap are added so that keys written after /Contents, such as
            // /Reason and /SubFilter, are included too.
            dicionario = texto.Substring(inicio, br[1] - inicio) + texto.Substring(br[2], 400);
            Assert.Contains("/SubFilter/ETSI.CAdES.detached", dicionario);
            return signer;
        }

        /// <summary>
        /// The first /Annots entry of the page is taken as the signature widget and resolved
        /// through its indirect reference. A page without /Annots makes GetArray return null here,
        /// as the test at 277 relies on.
        /// </summary>
        private static PdfDictionary Widget(PdfDocument doc, int pagina) =>
            (PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)doc.Pages[pagina].Elements.GetArray("/Annots").Elements[0]).Value;

        /// <summary>
        /// The default invisible signature is expected to move the PDF to DESTINO, leave a
        /// byte-equal copy in COPIA, remove it from ORIGEM, and record the run in the base and both
        /// log files.
        /// </summary>
        [Fact]
        public void Invisivel_AssinaCopiaRemoveOrigemERegistra()
        {
            using (var amb = new Ambiente())
            {
                var c = new Cenario(amb, null, "laudo1.pdf");
                c.Assina();

                string destino = Path.Combine(c.Destino, "laudo1.pdf");
                Assert.True(File.Exists(destino));
                Assert.Equal(File.ReadAllBytes(destino), File.ReadAllBytes(Path.Combine(c.Copia, "laudo1.pdf")));
                Assert.False(File.Exists(Path.Combine(c.Origem, "laudo1.pdf")));
                // "*.$$$" files in DESTINO are intermediate files, and none may remain after a
                // successful run.
                Assert.Empty(Directory.GetFiles(c.Destino, "*.$$$"));

                string dic;
                VerificaAssinatura(destino, c.Cert, out dic);
                Assert.Contains("/Reason(Laudo)", dic);
                using (var doc = PdfReader.Open(destino, PdfDocumentOpenMode.Import))
                {
                    // A zero-size /Rect is how the invisible signature shows up on page 0.
                    var rect = Widget(doc, 0).Elements.GetRectangle("/Rect");
                    Assert.Equal(0, rect.Width);
                    Assert.Equal(0, rect.Height);
                }

                // A range from today to today selects only the entries of this run.
                var sign = new Log().ObterListaDeLogs(c.Login.Id, c.Login.IdPerfil, "SIGN", DateTime.Today, DateTime.Today);
                // Assert.Single returns the single SIGN entry, whose Certificado holds the common
                // name of the test PFX.
                Assert.Equal("Assinante Teste", Assert.Single(sign).Certificado);
                // The daily XML log is named with today's date, e.g. Log_20240131.xml for 31
                // January 2024.
                Assert.True(File.Exists(Path.Combine(amb.Pasta, "Log", "Log_" + DateTime.Today.ToString("yyyyMMdd") + ".xml")));
                Assert.Contains("1 Documentos Assinados com sucesso.", File.ReadAllText(Path.Combine(amb.Pasta, "Log", "SLAssina.log")));
            }
        }

        [Fact]
        public void Visivel_TextoPersonalizadoNaUltimaPagina()
        {
            using (var amb = new Ambiente())
            {
                var c = new Cenario(amb, cfg =>
                {
                    // AssinaturaPagina = 1 selects the second page of the two-page document, which
                    // is also its last.
                    cfg.AssinaturaVisivel = true; cfg.AssinaturaPagina = 1; cfg.AssCustom = "S";
                    // Custom fields are separated by semicolons. Here they are the certificate's
                    // common name, its serial number and its expiry.
                    cfg.AssCustomFields = "FCertificate.SubjectName.CommonName;FCertificate.SerialNumber;FCertificate.ValidTo";
                    // The reason ends in "nº ", and the signer appends a space and the serial
                    // number, which is why the expected /Reason at 284 has two spaces.
                    cfg.AssinaturaMotivo = "Assinado digitalmente pelo certificado nº ";
                }, "laudo2.pdf");
                c.Assina();

                string destino = Path.Combine(c.Destino, "laudo2.pdf");
                string dic;
                VerificaAssinatura(destino, c.Cert, out dic);
                using (var doc = PdfReader.Open(destino, PdfDocumentOpenMode.Import))
                {
                    // Page 0 must carry no annotation at all, since the widget goes only on the
                    // chosen page.
                    Assert.Null(doc.Pages[0].Elements.GetArray("/Annots"));
                    var widget = Widget(doc, 1);
                    var rect = widget.Elements.GetRectangle("/Rect");
                    Assert.True(rect.Width > 260 && rect.X2 < doc.Pages[1].Width.Point);
                    // The height must equal 80 to three decimal places.
                    Assert.Equal(80, rect.Height, 3);
                    Assert.NotNull(widget.Elements.GetDictionary("/AP"));
                    var sig = widget.Elements.GetDictionary("/V");
                    Assert.Equal("Assinado digitalmente pelo certificado nº  " + SBUtils.__Global.BinaryToString(c.Cert.SerialNumber),
                        sig.Elements.GetString("/Reason"));
                    Assert.Equal("Assinante Teste", sig.Elements.GetString("/Name"));
                    // Without a certified signature the catalog must have no /Perms.
                    Assert.Null(doc.Internals.Catalog.Elements["/Perms"]);
                }
            }
        }

        /// <summary>
        /// A timestamp, a certified signature and a custom position and size are combined in one
        /// run.
        /// </summary>
        [Fact]
        public void CarimboDeTempo_CertificadaEmPosicaoPropria()
        {
            using (var amb = new Ambiente())
            {
                var c = new Cenario(amb, cfg =>
                {
                    cfg.UsaCarimboTempo = true; cfg.CarimboTempoUrl = Ambiente.UrlServico + "tsa";
                    cfg.AssinaturaCertificada = true; cfg.AssinaturaVisivel = true; cfg.AssinaturaPersonalizada = true;
                    cfg.AssinaturaPosX = 40; cfg.AssinaturaPosY = 600; cfg.AssinaturaLargura = 220; cfg.AssinaturaAltura = 70;
                    cfg.AssFonteTitulo = 10; cfg.AssFonteTimeStamp = 7; cfg.AssFonteSubtitulo = 7; cfg.AssFonteTexto = 7;
                }, "laudo3.pdf");
                c.Assina();

                string destino = Path.Combine(c.Destino, "laudo3.pdf");
                string dic;
                var signer = VerificaAssinatura(destino, c.Cert, out dic);
                // The RFC 3161 token is stored as an unsigned attribute of the signer.
                var atributo = signer.UnsignedAttributes[PkcsObjectIdentifiers.IdAASignatureTimeStampToken];
                var token = new TimeStampToken(new CmsSignedData(atributo.AttrValues[0].GetEncoded()));
                // The token's message imprint must be the SHA-256 of the signature value, so the
                // timestamp covers this signature and not the document.
                Assert.Equal(DigestUtilities.CalculateDigest("SHA-256", signer.GetSignature()), token.TimeStampInfo.GetMessageImprintDigest());
                // A certified signature adds a DocMDP transform to the signature dictionary.
                Assert.Contains("/TransformMethod/DocMDP", dic);

                using (var doc = PdfReader.Open(destino, PdfDocumentOpenMode.Import))
                {
                    var widget = Widget(doc, 0);
                    var rect = widget.Elements.GetRectangle("/Rect");
                    // The rectangle is X, Y, X + width and Y + height: 40, 600, 40+220 = 260 and
                    // 600+70 = 670.
                    Assert.Equal(new[] { 40.0, 600, 260, 670 }, new[] { rect.X1, rect.Y1, rect.X2, rect.Y2 });
                    var perms = doc.Internals.Catalog.Elements.GetDictionary("/Perms");
                    // Assert.Same checks reference identity: the catalog's /Perms /DocMDP must
                    // resolve to the same object as the widget's /V signature dictionary.
                    Assert.Same(widget.Elements.GetDictionary("/V"), perms.Elements.GetDictionary("/DocMDP"));
                }
            }
        }

        [Fact]
        public void ArquivoInexistente_PulaSemAssinar()
        {
            using (var amb = new Ambiente())
            {
                var c = new Cenario(amb, null, "sumiu.pdf");
                // The file is deleted after the list was loaded, so the list still names a file
                // that is gone.
                File.Delete(Path.Combine(c.Origem, "sumiu.pdf"));
                c.Assina();

                Assert.Empty(Directory.GetFiles(c.Destino));
                Assert.Empty(new Log().ObterListaDeLogs(c.Login.Id, c.Login.IdPerfil, "SIGN", DateTime.Today, DateTime.Today));
                string log = File.ReadAllText(Path.Combine(amb.Pasta, "Log", "SLAssina.log"));
                Assert.Contains("Arquivo não existe", log);
                // A skipped file is not counted, and no SIGN entry is written.
                Assert.Contains("0 Documentos Assinados com sucesso.", log);
            }
        }

        [Fact]
        public void ErroAoCopiar_RegistraErroEPara()
        {
            using (var amb = new Ambiente())
            {
                // The copy folder does not exist, so copying the first signed file fails.
                var c = new Cenario(amb, cfg => cfg.PathCopia = Path.Combine(amb.Pasta, "NAOEXISTE"), "laudo4.pdf", "laudo5.pdf");
                var ex = Assert.Throws<Exception>(() => c.Assina());
                Assert.StartsWith("Erro:", ex.Message);

                Assert.Single(new Log().ObterListaDeLogs(c.Login.Id, c.Login.IdPerfil, "ERRO", DateTime.Today, DateTime.Today));
                Assert.Empty(new Log().ObterListaDeLogs(c.Login.Id, c.Login.IdPerfil, "SIGN", DateTime.Today, DateTime.Today));
                // Both PDFs stay in ORIGEM: the run stops on the error, and the first file is not
                // removed either.
                Assert.Equal(2, Directory.GetFiles(c.Origem, "*.pdf").Length);
                Assert.Empty(Directory.GetFiles(c.Destino, "*.$$$"));
            }
        }

        [Fact]
        public void DocumentoCifrado_ParaORodadaComAviso()
        {
            using (var amb = new Ambiente())
            {
                // No PDFs are created here, and the encrypted one is added and the list reloaded
                // below.
                var c = new Cenario(amb, null);
                var doc = new PdfDocument();
                doc.AddPage();
                doc.SecuritySettings.UserPassword = "usuario"; doc.SecuritySettings.OwnerPassword = "dono";
                doc.Save(Path.Combine(c.Origem, "cifrado.pdf"));
                new CarregaArquivos(c.Login, c.Lista).Execute();

                string aviso = null;
                // A Windows Forms Timer ticks only while messages are pumped. The form shown
                // modally during Assina runs such a loop, so the handler can read that form's
                // title and close it, letting Assina return.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    var caixa = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (caixa == null) return;
                    aviso = caixa.Text;
                    caixa.Close();
                };
                timer.Start();
                c.Assina();
                timer.Stop();

                Assert.Equal("Error", aviso);
                // The encrypted file is left in ORIGEM, and nothing is written to DESTINO.
                Assert.True(File.Exists(Path.Combine(c.Origem, "cifrado.pdf")));
                Assert.Empty(Directory.GetFiles(c.Destino));
            }
        }

        [Fact]
        public void UrlDeValidacao_LeOXmlEEncurtaAUrl()
        {
            // The side-car XML is found by upper-casing the PDF's whole path: an upper-case folder
            // at the root keeps that path real on this case-sensitive file system (the listing
            // takes "*.pdf" as written, hence the lower-case extension).
            using (var amb = new Ambiente(raiz: "/"))
            {
                // The "URL de Validação" custom field needs the side-car XML, which must exist
                // next to the PDF.
                var c = new Cenario(amb, cfg => { cfg.AssinaturaVisivel = true; cfg.AssCustom = "S"; cfg.AssCustomFields = "FCertificate.SubjectName.CommonName;URL de Validação"; }, "LAUDO6.pdf");
                File.WriteAllText(Path.Combine(c.Origem, "LAUDO6.XML"), "<SELDETIA><SL_TIPO>RP</SL_TIPO><SL_COD_DOC>4711</SL_COD_DOC></SELDETIA>");
                c.Assina();

                string dic;
                VerificaAssinatura(Path.Combine(c.Destino, "LAUDO6.pdf"), c.Cert, out dic);
                // The side-car XML is moved to DESTINO along with the PDF, which leaves ORIGEM
                // empty.
                Assert.True(File.Exists(Path.Combine(c.Destino, "LAUDO6.XML")));
                Assert.Empty(Directory.GetFiles(c.Origem));
                string urls = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("SERVICOWS_DADOS") ?? "", "urls.txt"));
                // The validation URL must carry an id of at least 20 URL-safe characters.
                Assert.Matches(@"http://validacao\.example/\?id=[A-Za-z0-9_-]{20,}", urls);

                // Second run: an XML whose SL_TIPO is XX sits beside a copy of the already signed
                // PDF, and the list is reloaded to pick it up.
                File.WriteAllText(Path.Combine(c.Origem, "LAUDO7.XML"), "<SELDETIA><SL_TIPO>XX</SL_TIPO><SL_COD_DOC>1</SL_COD_DOC></SELDETIA>");
                File.Copy(Path.Combine(c.Destino, "LAUDO6.pdf"), Path.Combine(c.Origem, "LAUDO7.pdf"));
                new CarregaArquivos(c.Login, c.Lista).Execute();
                Assert.Contains("Erro LeDocumentoXML Erro formato invalido", Assert.Throws<Exception>(() => c.Assina()).Message);
            }
        }
    }
}
