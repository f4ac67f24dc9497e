/*
 * Progress window that signs a batch of documents as soon as it is shown, then closes itself. The
 * caller must set the list, login, configuration and certificate properties first.
 * Configuracao.TipoArquivo 0 sends the batch to AssinaPDF_PAdES, and any other value signs each
 * listed file as XML here. Each signed XML is written to the destination folder and the optional
 * copy folder, then its source is deleted. The count of successes is reported to AtualizaMovdoc.
 * Errors reach the user through Program.ExibeMensagemAlerta.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using AssinaSeldeTiaCore.Util;
using SBX509;
using SBXMLCore;

namespace AssinaSeldeTiaLIS
{
    public class frmExecutaAssinaturaLIS : Form
    {
        private Label lblStatus;

        public ListView ListaDocumentos { get; set; }
        public LoginInfo LoginAtivo { get; set; }
        public ConfigInfo Configuracao { get; set; }
        public string CertificadoPFX { get; set; } = "";
        public string SenhaCertificadoPFX { get; set; } = "";
        /// <summary>
        /// Must be non-null: AssinaXML reads its common name for every success and error log entry.
        /// </summary>
        public TElX509Certificate Certificado { get; set; }

        public frmExecutaAssinaturaLIS()
        {
            Text = "Assina SeldeTia - Assinando Documentos";
            ClientSize = new Size(480, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            // With no control box the user cannot close the window mid-batch; it closes itself
            // when the work ends.
            ControlBox = false;

            lblStatus = new Label { Location = new Point(12, 12), Size = new Size(456, 56), Text = "Iniciando assinatura..." };
            // The batch runs on the UI thread without pumping messages, so the label is forced to
            // repaint on every status change.
            lblStatus.TextChanged += (s, e) => lblStatus.Refresh();
            Controls.Add(lblStatus);

            // Under Mono a Close inside Shown itself leaves the next ShowDialog of this form hanging.
            Shown += (s, e) => BeginInvoke(new Action(() =>
            {
                // Paints the window once before the long, blocking work starts.
                Refresh();
                Executa();
                // Reached even after a failure, because Executa catches all exceptions.
                Close();
            }));
        }

        public void Executa()
        {
            try
            {
                if (Configuracao.TipoArquivo == 0)
                    new AssinaPDF_PAdES(LoginAtivo, Configuracao, Certificado, ListaDocumentos, "", lblStatus, false, Program.bExibeMensagem).Assina();
                else
                    AssinaXML();
            }
            catch (Exception ex)
            {
                Program.ExibeMensagemAlerta(ex.Message);
            }
        }

        private void AssinaXML()
        {
            int contador = 0;
            foreach (ListViewItem item in ListaDocumentos.Items)
            {
                // Each item's Tag must hold the source path and its second subitem the output file
                // name.
                string origem = item.Tag.ToString();
                string nome = item.SubItems[1].Text;
                SetStatus(string.Format(@"Assinando Documento ""{0}""", nome));
                // A missing source is logged and skipped; it is not counted and not written to the
                // error log.
                if (!File.Exists(origem))
                {
                    SetStatus(string.Format(@"Arquivo não existe ""{0}""", origem));
                    continue;
                }

                try
                {
                    TElXMLDOMDocument documento = new TElXMLDOMDocument();
                    documento.LoadFromFile(origem);

                    AssinaturaDigital assinatura = new AssinaturaDigital();
                    // KeyFile and Passphrase are set only when a PFX path was given.
                    if (!string.IsNullOrEmpty(CertificadoPFX))
                    {
                        assinatura.KeyFile = CertificadoPFX;
                        assinatura.Passphrase = SenhaCertificadoPFX;
                    }
                    assinatura.Assinar(ref documento, "", Certificado, Configuracao);

                    // The output keeps the item's name, e.g. "a.xml" goes to PathDestino and, when
                    // set, to PathCopia.
                    documento.SaveToFile(Path.Combine(Configuracao.PathDestino, nome));
                    if (!string.IsNullOrEmpty(Configuracao.PathCopia))
                        documento.SaveToFile(Path.Combine(Configuracao.PathCopia, nome));

                    // The source is deleted only after every save succeeded, so a failed save
                    // leaves it in place.
                    File.Delete(origem);
                    LogApp.GeraLogTransacao(LoginAtivo, Certificado.SubjectName.CommonName, origem);
                    contador++;
                }
                catch (Exception ex)
                {
                    LogApp.GeraLogErro(LoginAtivo, Certificado.SubjectName.CommonName, origem, ex.Message);
                    LogApp.GravaLogExecucao(ex.Message, true);
                    // The first failure stops the whole batch. With five files and the third
                    // failing, two are already signed and deleted, but AtualizaMovdoc is not
                    // called.
                    throw new Exception("Erro: " + ex.Message);
                }
            }

            // Only successes count: with three files and one missing, this reports 2 and passes 2
            // to AtualizaMovdoc.
            SetStatus(contador.ToString() + " Documentos Assinados com sucesso.");
            if (contador > 0)
                new AtualizaMovdoc(LoginAtivo, contador, Program.bExibeMensagem).Execute();
        }

        private void SetStatus(string status)
        {
            // Every status is shown and also written to the execution log.
            lblStatus.Text = status;
            LogApp.GravaLogExecucao(status, true);
        }
    }
}
