/*
 * Signs a batch of PDF files listed in a Windows Forms ListView with one X.509 certificate,
 * producing PAdES-basic signatures with SHA-256 and an optional RFC 3161 timestamp. Assina drives
 * the run: it builds one security handler, then for each selected item copies the source PDF to a
 * temp file, adds and configures a signature field, saves it, and moves the result and its
 * companion XML into the destination folder. The helper methods supply pieces of that loop: the
 * widget text from certificate fields, a validation token read from the companion XML, and the
 * signer name decoded from the certificate's alternative names. A control file with the .$$$
 * extension exists in the destination folder while a run is in progress and is removed in a
 * finally block. Progress goes both to a status label and to the execution log.
 */
using System;
using System.Linq;
using SBX509;
using AssinaSeldeTiaCore.DAO;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SBPDF;
using SBCustomCertStorage;
using SBCrypto;
using SBConstants;
using SBPAdES;
using Cripto;
using SBPDFSecurity;
using SBCRL;
using SBCRLStorage;
using SBTSPClient;
using SBHTTPTSPClient;
using SBHTTPCertRetriever;
using SBHTTPCRL;
using SBHTTPSClient;
using SBHTTPOCSPClient;
using SBCertValidator;
using SBOCSPClient;

namespace AssinaSeldeTiaCore
{
    public class AssinaPDF_PAdES
    {
        private LoginInfo _logininfo = new LoginInfo();
        private ConfigInfo _config = new ConfigInfo();
        private TElX509Certificate Cert;
        private bool _bexibemensagem;
        /// <summary>
        /// Number of documents signed successfully. It is incremented per signed file and never
        /// reset in the shown code, so a second Assina call on the same instance starts from the
        /// previous total.
        /// </summary>
        private int _contador;

        /// <summary>
        /// Holds only the signing certificate; the PAdES handler signs with it, and the validator
        /// callback also trusts it.
        /// </summary>
        private TElMemoryCertStorage m_CertStorage = new TElMemoryCertStorage();
        private Label _lblStatus;
        private ListView _listview = new ListView();
        /// <summary>
        /// When true, only checked ListView rows are signed; when false, every row is signed.
        /// </summary>
        private bool _verifyCheckdItem = true;
        private string _encryptPassword = "";
        private TElPDFPublicKeyRevocationInfo m_LocalRevInfo = new TElPDFPublicKeyRevocationInfo();
        private TElMemoryCRLStorage m_KnownCRLs = new TElMemoryCRLStorage();
        private TElMemoryCertStorage m_TrustedCerts = new TElMemoryCertStorage();
        private TElPDFPublicKeyRevocationInfo m_DocRevInfo = new TElPDFPublicKeyRevocationInfo();
        private TElHTTPTSPClient m_TspClient = new TElHTTPTSPClient();
        private TElHTTPSClient m_HttpClient = new TElHTTPSClient();
        /// <summary>
        /// Leaves _verifyCheckdItem at its default of true, so only checked rows are signed.
        /// </summary>
        public AssinaPDF_PAdES(LoginInfo loginInfo, ConfigInfo context, TElX509Certificate certificado, ListView listview, string password, Label lblStatus, bool bExibeMensagem = true)
        {
            _logininfo = loginInfo;
            _config = context;
            Cert = certificado;
            _listview = listview;
            _lblStatus = lblStatus;
            _encryptPassword = password;
            _bexibemensagem = bExibeMensagem;
        }

        /// <summary>
        /// Same as the other constructor, but the caller chooses whether unchecked rows are signed
        /// too.
        /// </summary>
        public AssinaPDF_PAdES(LoginInfo loginInfo, ConfigInfo context, TElX509Certificate certificado, ListView listview, string password, Label lblStatus, bool verifyCheckdItem, bool bExibeMensagem = true)
        {
            _logininfo = loginInfo;
            _config = context;
            Cert = certificado;
            _listview = listview;
            _lblStatus = lblStatus;
            _verifyCheckdItem = verifyCheckdItem;
            _encryptPassword = password;
            _bexibemensagem = bExibeMensagem;
        }

        /// <summary>
        /// Signs every selected ListView row in order. Each row's Tag holds the source path and
        /// SubItems[1] holds the file name used for the temp and destination files. The first
        /// failure stops the batch; rows already processed stay moved to the destination.
        /// </summary>
        public void Assina()
        {
            // A GUID string contains only hex digits after the dashes are removed, so this takes
            // its first 8 hex characters as a short random suffix for the control file name.
            string guid = Guid.NewGuid().ToString().Replace("-", string.Empty).Replace("+", string.Empty).Substring(0, 8);
            string DestinationFileControle = Path.Combine(_config.PathDestino, "ASSINASLINE" + guid.ToUpper() + ".$$$");

            // The library units are initialized on every call, before any PDF or PAdES object is
            // created below.
            SBPDF.__Global.Initialize();
            SBPAdES.__Global.Initialize();
            SBPDFSecurity.__Global.Initialize();

            SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
            SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
            SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();

            TElHTTPSClient HttpClient = new TElHTTPSClient();
            TElPDFAdvancedPublicKeySecurityHandler PAdESHandler = new TElPDFAdvancedPublicKeySecurityHandler();

            //Inicializa certintificado
            SetStatus("Carregando Certificado.", true);
            // Clearing first keeps exactly one certificate in the storage even when Assina is
            // called more than once on the same instance.
            m_CertStorage.Clear();
            m_CertStorage.Add(Cert, true);

            PAdESHandler.CertStorage = m_CertStorage;
            // One handler is configured here and assigned to every document's signature in the
            // loop, so these settings apply to the whole batch.
            PAdESHandler.DeepValidation = false;
            PAdESHandler.PAdESSignatureType = TSBPAdESSignatureType.pastBasic;
            PAdESHandler.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            PAdESHandler.CustomName = "Adobe.PPKMS";
            PAdESHandler.AutoCollectRevocationInfo = _config.CertAutoColectInformation;
            PAdESHandler.IgnoreChainValidationErrors = _config.CertIgnoreChainError;
            // Must run before signing so the validator event is attached when the handler builds
            // its certificate validator.
            PrepareValidation(PAdESHandler);

            SetStatus("Configurando Assinatura.", true);
            //Carimbo de Tempo
            if (_config.UsaCarimboTempo == true)
            {
                // Proxy settings only reach the HTTP client used for the timestamp request; a port
                // of 0 leaves the client's default port.
                if (_config.UsarProxy == true)
                {
                    HttpClient.HTTPProxyHost = _config.ProxyUrl;
                    if (_config.ProxyPorta != 0)
                    {
                        HttpClient.HTTPProxyPort = _config.ProxyPorta;
                    }

                    if (_config.ProxyAutenticacao)
                    {
                        HttpClient.HTTPProxyUsername = _config.ProxyUsuario;
                        HttpClient.HTTPProxyPassword = _config.ProxySenha;
                    }
                }

                // The timestamp request hashes with SHA-256, the same algorithm as the signature.
                m_TspClient.HTTPClient = HttpClient;
                m_TspClient.URL = _config.CarimboTempoUrl;
                m_TspClient.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                PAdESHandler.TSPClient = m_TspClient;
            }
            else
            {
                PAdESHandler.TSPClient = null;
            }

            string TempFile = "";
            string erro = "";
            try
            {
                //Cria arquivo de controle no tempo de execução
                ArquivoControle(DestinationFileControle, "CREATE");

                // Rows are processed in ListView order; any exception thrown inside the loop ends
                // the whole batch via the outer catch.
                foreach (ListViewItem item in _listview.Items)
                {
                    // Computed for every row, including rows skipped because they are unchecked.
                    TempFile = Configuracoes.GetTempFileName(item.SubItems[1].Text);
                    if (!_verifyCheckdItem || item.Checked == true)
                    {
                        SetStatus(string.Format(@"Assinando Documento ""{0}""", item.SubItems[1].Text), true);

                        // A missing source file is only reported in the status; the loop moves on
                        // to the next row.
                        if (!File.Exists(item.Tag.ToString()))
                        {
                            SetStatus(string.Format(@"Arquivo não existe ""{0}""", item.Tag.ToString()), true);
                            continue;
                        }

                        ////Cria uma copia do arquivo a ser assinado.
                        File.Copy(item.Tag.ToString(), TempFile, true);

                        ////Leitura arquivo PDF
                        FileStream documentStream = new FileStream(TempFile, FileMode.Open, FileAccess.ReadWrite);

                        TElPDFDocument pdfDoc = new TElPDFDocument();

                        pdfDoc.OwnActivatedSecurityHandlers = true;
                        try
                        {
                            // If the file cannot be parsed as a PDF, the stream is closed and the
                            // temp copy removed before the error reaches the outer catch.
                            pdfDoc.Open(documentStream);
                        }
                        catch
                        {
                            documentStream.Close();
                            File.Delete(TempFile);
                            throw;
                        }

                        // An encrypted document stops the entire run, not just this row: the
                        // method returns, the finally block removes the control file, and neither
                        // the success status nor the movement update runs for rows already signed.
                        if (pdfDoc.Encrypted)
                        {
                            pdfDoc.Close(false);
                            documentStream.Close();
                            File.Delete(TempFile);
                            MessageBox.Show("O documento está protegido por senha e não pode ser assinado.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }

                        // The new signature's index is used to fetch it, so any signatures already
                        // in the document are left as they are.
                        int sigidx = pdfDoc.AddSignature();
                        TElPDFSignature Signature = pdfDoc.get_Signatures(sigidx);
                        Signature.Handler = PAdESHandler;
                        Signature.AuthorName = Cert.SubjectName.CommonName;
                        Signature.Reason = string.IsNullOrEmpty(_config.AssinaturaMotivo) ? "" : _config.AssinaturaMotivo;
                        Signature.Location = string.IsNullOrEmpty(_config.AssinaturaLocal) ? "" : _config.AssinaturaLocal;
                        Signature.SigningTime = DateTime.UtcNow;

                        // A certified signature is made visible here, but if the visible option is
                        // off, the else branch below sets Invisible back to true.
                        if (_config.AssinaturaCertificada)
                        {
                            Signature.Invisible = false;
                            Signature.SignatureType = 2;
                        }

                        // Personalized mode takes position, size and font sizes from the
                        // configuration; otherwise the library positions a fixed 260 by 80 box
                        // with fixed font sizes.
                        if (_config.AssinaturaVisivel)
                        {
                            Signature.Invisible = false;
                            Signature.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsNoBackground;

                            if (_config.AssinaturaPersonalizada)
                            {
                                Signature.WidgetProps.AutoSize = false;
                                Signature.WidgetProps.AutoPos = false;
                                Signature.WidgetProps.AutoFontSize = false;
                                Signature.WidgetProps.OffsetX = _config.AssinaturaPosX;
                                Signature.WidgetProps.OffsetY = _config.AssinaturaPosY;
                                Signature.WidgetProps.Width = _config.AssinaturaLargura;
                                Signature.WidgetProps.Height = _config.AssinaturaAltura;

                                Signature.WidgetProps.TimestampFontSize = _config.AssFonteTimeStamp;
                                Signature.WidgetProps.TitleFontSize = _config.AssFonteTitulo;
                                Signature.WidgetProps.SectionTitleFontSize = _config.AssFonteSubtitulo;
                                Signature.WidgetProps.SectionTextFontSize = _config.AssFonteTexto;
                            }
                            else
                            {
                                // With custom text ("S"), AutoSize keeps the library default;
                                // otherwise it is turned off so the fixed width and height apply.
                                if (_config.AssCustom != "S")
                                    Signature.WidgetProps.AutoSize = false;
                                Signature.WidgetProps.AutoPos = true;
                                Signature.WidgetProps.AutoFontSize = false;
                                Signature.WidgetProps.TimestampFontSize = 8;
                                Signature.WidgetProps.TitleFontSize = 9;
                                Signature.WidgetProps.SectionTitleFontSize = 7;
                                Signature.WidgetProps.SectionTextFontSize = 5;
                                Signature.WidgetProps.Width = 260;
                                Signature.WidgetProps.Height = 80;
                            }

                            //Texto personalizado da assinatura
                            if (_config.AssCustom == "S")
                            {
                                string textoCampo = string.Empty;
                                string tokenValidacao = string.Empty;
                                Signature.WidgetProps.HideDefaultText = true;

                                TElPDFSimpleFont fonte = new TElPDFSimpleFont();
                                fonte.BaseFont = "Times-Roman";
                                Signature.WidgetProps.AddFont(fonte);

                                double posX = 10;
                                // Fields are separated by semicolons; each entry is either a
                                // certificate field name understood by getCustomData, or the
                                // validation-URL entry.
                                string[] campos = _config.AssCustomFields.Split(';');

                                // The validation token is read once per document, before the field
                                // loop, and only when the URL entry is present; failure aborts the
                                // batch with the message LeDocumentoXml produced.
                                if (campos.Contains("URL de Validação") && !LeDocumentoXml(item.Tag.ToString(), _logininfo.Chave, ref tokenValidacao, ref erro))
                                {
                                    documentStream.Close();
                                    File.Delete(TempFile);
                                    throw new Exception(erro);
                                }

                                double posY = 8;
                                // Fields are drawn from last to first, 8 units apart, so the first
                                // field ends up on top. Example: with three fields, the third is
                                // drawn at Y 8, the second at 16 and the first at 24, all at X 10.
                                for (int i = campos.Length - 1; i > -1; i--)
                                {
                                    string campo = campos[i];
                                    textoCampo = getCustomData(Cert, campo);

                                    double tamanhoFonte;
                                    if (campo.Contains("CommonName"))
                                        tamanhoFonte = 9;
                                    else
                                        tamanhoFonte = 8;

                                    // When the configured reason contains this phrase, the
                                    // "SERIAL:" label in the serial field is replaced by the whole
                                    // reason text, and that combined text becomes the new reason
                                    // as well.
                                    if (campo.Contains("SerialNumber") && Signature.Reason.Contains("Assinado digitalmente pelo certificado nº "))
                                    {
                                        textoCampo = textoCampo.Replace("SERIAL:", Signature.Reason);
                                        Signature.Reason = textoCampo;
                                    }

                                    // getCustomData returns an empty string for this entry, so its
                                    // text is built here from the token appended to a fixed
                                    // validation address and shortened by UrlShortener.
                                    if (campo.Contains("URL de Validação"))
                                    {
                                        UrlShortener encurtador = new UrlShortener();
                                        string urlValidacao = "http://validacao.example/?id=" + tokenValidacao;
                                        string urlCurta = encurtador.GetShortURL(urlValidacao);
                                        textoCampo = "URL de validacao: " + urlCurta;
                                    }

                                    Signature.WidgetProps.CustomText.Add(textoCampo, posX, posY, tamanhoFonte);
                                    posY += 8;
                                }
                            }

                            // If no alternative name carries the expected entry,
                            // RetornaResponsavel returns an empty string and the caption is just
                            // the prefix.
                            Signature.WidgetProps.SignerCaption = String.Format("Assinado por: {0}", RetornaResponsavel(Cert.Extensions.SubjectAlternativeName));

                            // Page option 0 is the first page and 1 is the last one. Option 2
                            // shows the box on every page. Any other value leaves the library
                            // default.
                            if (_config.AssinaturaPagina == 0)
                                Signature.Page = 0;
                            else if (_config.AssinaturaPagina == 1)
                                Signature.Page = pdfDoc.PageInfoCount - 1;
                            else if (_config.AssinaturaPagina == 2)
                                Signature.WidgetProps.ShowOnAllPages = true;
                        }
                        else
                        {
                            Signature.Invisible = true;
                        }

                        try
                        {
                            // Closing with true writes the signed document into documentStream, so
                            // the temp file holds the signed PDF after this call.
                            pdfDoc.Close(true);

                            string arquivoDestino = Path.Combine(_config.PathDestino, item.SubItems[1].Text);
                            string arquivoCopia = null;

                            // The companion XML path is the source path in upper case with .PDF
                            // replaced by .XML; the XML is copied beside the signed PDF when it
                            // exists.
                            if (File.Exists(item.Tag.ToString().ToUpper().Replace(".PDF", ".XML")))
                                File.Copy(item.Tag.ToString().ToUpper().Replace(".PDF", ".XML"), arquivoDestino.ToUpper().Replace(".PDF", ".XML"), true);

                            File.Copy(TempFile, arquivoDestino, true);

                            if (!string.IsNullOrEmpty(_config.PathCopia))
                            {
                                arquivoCopia = Path.Combine(_config.PathCopia, item.SubItems[1].Text);
                                File.Copy(TempFile, arquivoCopia, true);
                            }

                            // Source files are deleted only after the signed copies are written,
                            // so a failed copy leaves the original in place.
                            File.Delete(item.Tag.ToString());
                            File.Delete(item.Tag.ToString().ToUpper().Replace(".PDF", ".XML"));

                            AssinaSeldeTiaCore.Util.LogApp.GeraLogTransacao(_logininfo, Cert.SubjectName.CommonName, item.Tag.ToString());
                            // The counter is incremented only after the signed file is copied, the
                            // sources deleted and the transaction logged.
                            _contador++;

                            documentStream.Close();
                            File.Delete(TempFile);
                        }
                        catch (Exception ex2)
                        {
                            // The error is logged against this file, the temp copy removed, and a
                            // new exception carrying message and stack trace is rethrown to end
                            // the batch.
                            AssinaSeldeTiaCore.Util.LogApp.GeraLogErro(_logininfo, Cert.SubjectName.CommonName, item.Tag.ToString(), ex2.Message);
                            documentStream.Close();
                            File.Delete(TempFile);
                            throw new Exception(ex2.Message + " - " + ex2.StackTrace);
                        }
                    }
                }

                SetStatus(_contador.ToString() + " Documentos Assinados com sucesso.", true);
                // The movement update runs only when at least one document was signed, receiving
                // the count and the message flag.
                if (_contador > 0)
                {
                    new AssinaSeldeTiaCore.Services.AtualizaMovdoc(_logininfo, _contador, _bexibemensagem).Execute();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the rethrow from the inner catch, is logged and
                // rethrown with an "Erro: " prefix, so the caller sees one exception per failed
                // run.
                AssinaSeldeTiaCore.Util.LogApp.GravaLogExecucao(ex.Message, true);
                throw new Exception("Erro: " + ex.Message);
            }
            finally
            {
                //Finaliza controle do arquivo
                ArquivoControle(DestinationFileControle, "DELETE");
            }
        }

        /// <summary>
        /// Produces the validation token for a PDF from its companion XML. Returns false with a
        /// message in erro when the XML is missing, empty, not in the expected form, or when token
        /// generation does not report "OK".
        /// </summary>
        private bool LeDocumentoXml(string nomearq, string chave, ref string TokenValidacao, ref string erro)
        {
            string Codigo = string.Empty;

            // The whole path is upper-cased, so the lookup depends on the file system ignoring
            // case.
            string nomeArquivo = nomearq.ToUpper().Replace(".PDF", ".XML");

            FileInfo fi = new FileInfo(nomeArquivo);

            if (!fi.Exists)
            {
                erro = "Erro ao gerar 'URL de Validação'. O arquivo " + nomeArquivo + " não existe para o PDF";
                return false;
            }
            else if (fi.Length == 0)
            {
                erro = "Erro ao gerar 'URL de Validação'. O arquivo " + nomeArquivo + " está vazio";
                return false;
            }

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(nomeArquivo);

                System.Xml.XmlNode SeldeTiaNode = xmldoc["SELDETIA"];
                // Requires a SELDETIA root whose SL_TIPO, trimmed and upper-cased, is "RP"; any
                // other value, or a missing element, ends up in the catch below with the message
                // in erro.
                if (SeldeTiaNode["SL_TIPO"].InnerText.Trim().ToUpper() == "RP")
                    Codigo = SeldeTiaNode["SL_COD_DOC"].InnerText.Trim();
                else
                    throw new Exception("Erro formato invalido");

                // GeraString writes its status into erro and the token into TokenValidacao; only
                // the exact status "OK" counts as success.
                Cripto.Cripto.GeraString(chave, Codigo, ref erro, ref TokenValidacao);
                if (erro != "OK")
                    return false;

                return true;

            }
            catch (Exception e)
            {
                erro = "Erro LeDocumentoXML " + e.Message;
                return false;
            }
        }


        /// <summary>
        /// Maps one configured field name to the text shown in the signature box. Names must match
        /// exactly, and unknown names, including the validation-URL entry, yield an empty string.
        /// </summary>
        private string getCustomData(TElX509Certificate Cert, string cstdata)
        {
            if (cstdata == "FCertificate.SubjectName.CommonName")
            {
                return Cert.SubjectName.CommonName;
            }
            else if (cstdata == "FCertificate.SubjectName.Country")
            {
                return "PAIS: " + Cert.SubjectName.Country;
            }
            else if (cstdata == "FCertificate.SubjectName.EmailAddress")
            {
                return "Email: " + Cert.SubjectName.EMailAddress;
            }
            else if (cstdata == "FCertificate.SubjectName.Organization")
            {
                return Cert.SubjectName.Organization;
            }
            else if (cstdata == "FCertificate.SubjectName.OrganizationUnit")
            {
                return Cert.SubjectName.OrganizationUnit;
            }
            else if (cstdata == "FCertificate.SerialNumber")
            {
                return "SERIAL: " + SBUtils.__Global.BinaryToString(Cert.SerialNumber);
            }
            else if (cstdata == "FCertificate.ValidFrom")
            {
                return "Valido de: " + Cert.ValidFrom.ToString("dd/MM/yyyy HH:mm:ss");
            }
            else if (cstdata == "FCertificate.ValidTo")
            {
                return "Valido ate: " + Cert.ValidTo.ToString("dd/MM/yyyy HH:mm:ss");
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Both actions first delete every .$$$ file in the destination folder, so a control file
        /// left by an earlier run is cleared as well. Only "CREATE" then writes a new empty one.
        /// Any error is swallowed, so control-file problems never stop signing.
        /// </summary>
        private void ArquivoControle(string DestinationFileControle, string action)
        {
            try
            {
                //Exclui todos os arquivos *.$$$ antes de ressaltar o arquivo de controle
                foreach (var arquivo in Directory.EnumerateFiles(Path.GetDirectoryName(DestinationFileControle), "*.$$$"))
                    File.Delete(arquivo);

                //Cria o arquivo de controle
                if (action == "CREATE")
                    File.CreateText(DestinationFileControle).Dispose();

            }
            catch
            {
                //Ignore any error
            }
        }

        /// <summary>
        /// Updates the label and writes the same text to the execution log; append is passed on to
        /// the logger.
        /// </summary>
        public void SetStatus(string newStatus, bool append)
        {
            _lblStatus.Text = newStatus;
            AssinaSeldeTiaCore.Util.LogApp.GravaLogExecucao(newStatus, append);
        }

        /// <summary>
        /// Attaches the validator callback to this handler; because Assina builds a new handler per
        /// call, the event is attached once per run.
        /// </summary>
        private void PrepareValidation(TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            m_TrustedCerts.Clear();
            handler.OnCertValidatorPrepared += handler_OnCertValidatorPrepared;
        }

        /// <summary>
        /// Runs when the handler builds a certificate validator: the signing certificate is
        /// trusted, and the locally held certificates, CRLs and OCSP responses are offered as known
        /// revocation data. Complete chain validation is turned off for trusted certificates.
        /// </summary>
        private void handler_OnCertValidatorPrepared(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert)
        {
            CertValidator.AddTrustedCertificates(m_CertStorage);
            CertValidator.AddKnownCertificates(m_LocalRevInfo.Certificates);
            CertValidator.AddKnownCRLs(m_KnownCRLs);

            // Each stored OCSP response is parsed from raw bytes; responses that fail to load are
            // skipped so one bad entry does not stop validation.
            for (int i = 0; i < m_LocalRevInfo.OCSPResponseCount; i++)
            {
                TElOCSPResponse resp = new TElOCSPResponse();

                try
                {
                    byte[] b = m_LocalRevInfo.get_OCSPResponses(i);
                    resp.Load(b, 0, b.Length);
                    CertValidator.AddKnownOCSPResponses(resp);
                }
                catch (Exception)
                {
                    // wrong response
                }
            }

            CertValidator.ForceCompleteChainValidationForTrusted = false;
        }


        /// <summary>
        /// Scans the subject alternative names for other-name entries with the OID "2.16.76.1.3.2"
        /// and decodes their value bytes to text. If several entries match, the last one wins; if
        /// none match, the result is an empty string.
        /// </summary>
        private string RetornaResponsavel(SBX509Ext.TElAlternativeNameExtension Ext)
        {
            SBX509Ext.TElGeneralNames Names = Ext.Content;
            SBX509Ext.TElGeneralName AltName = null;
            string responsavel = "";
            string valorHex = "";

            for (int i = 0; i <= (Names.Count - 1); i++)
            {
                AltName = Names.get_Names(i);
                if (AltName.NameType == SBX509Ext.TSBGeneralName.gnOtherName)
                {
                    if (SBStrUtils.__Global.OIDToStr(AltName.OtherName.OID) == "2.16.76.1.3.2")
                    {
                        valorHex = BuildHexString(AltName.OtherName.Value);
                        responsavel = HexToASCII(valorHex);
                    }
                }
            }

            return responsavel;
        }
        /// <summary>
        /// Writes each byte as lowercase hex without padding, followed by a space. Example: bytes
        /// 0x41 and 0x0A become "41 a ". A null array gives an empty string.
        /// </summary>
        private static string BuildHexString(byte[] St)
        {
            if (St == null)
            {
                return "";
            }
            string str = "";
            for (int i = 0; i <= (St.Length - 1); i++)
            {
                str = str + St[i].ToString("x") + " ";
            }
            return str;
        }

        /// <summary>
        /// Reverses BuildHexString: each space-separated hex token becomes the character with that
        /// code point, and empty tokens such as the trailing one are skipped. Example: "41 42 "
        /// gives "AB". Byte values map directly to code points 0 to 255.
        /// </summary>
        public String HexToASCII(String hexa)
        {
            string[] ary = hexa.Split(' ');
            String ascii = "";
            String ch = "";
            foreach (String r in ary)
            {
                if (r.Trim() != "")
                {
                    ch = Char.ConvertFromUtf32(Convert.ToInt32(r, 16));
                    ascii += ch;
                }
            }
            return ascii;
        }

    }
}
