/*
 * Dialog for choosing the signing certificate, either from the personal certificate store or from
 * a PFX file with a password. The constructor builds every control in code. Load fills the list
 * from the store, and the radio buttons switch which inputs are enabled. OK hands both sets of
 * inputs to CertificadoUtils.CarregaCertificado, then validates the result with
 * CertificadoUtils.ValidaCertificado. The public properties are set only when both steps succeed,
 * so a caller should read them only after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using SBWinCertStorage;
using SBX509;

namespace AssinaSeldeTiaLIS
{
    public class frmAssinaLaudoLIS : Form
    {
        private RadioButton rbRepositorio;
        private RadioButton rbArquivo;
        private ListView lvCertificados;
        private TextBox tbArquivo;
        private Button btnArquivo;
        private TextBox tbSenha;
        private Button btnOK;
        private Button btnCancelar;

        /// <summary>
        /// Stays empty unless the file option was chosen when OK succeeded; the password property
        /// follows the same rule.
        /// </summary>
        public string CertificadoPFX { get; private set; } = "";
        public string SenhaCertificadoPFX { get; private set; } = "";
        /// <summary>
        /// Null until OK succeeds.
        /// </summary>
        public TElX509Certificate Certificado { get; private set; }

        public frmAssinaLaudoLIS()
        {
            Text = "Assina SeldeTia - Seleção do Certificado";
            ClientSize = new Size(600, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            // Store mode is the default; both radio buttons sit directly on the form, so checking
            // one unchecks the other.
            rbRepositorio = new RadioButton { Text = "Certificado do repositório pessoal", Location = new Point(12, 10), Width = 400, Checked = true };
            // MultiSelect false allows at most one selected row. HideSelection false keeps that
            // row highlighted after focus moves to OK.
            lvCertificados = new ListView { Location = new Point(12, 36), Size = new Size(576, 210), View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            lvCertificados.Columns.Add("Nome", 570);
            rbArquivo = new RadioButton { Text = "Arquivo de certificado (PFX)", Location = new Point(12, 256), Width = 400 };
            Label lblArquivo = new Label { Text = "Arquivo:", Location = new Point(30, 287), AutoSize = true };
            tbArquivo = new TextBox { Location = new Point(100, 284), Width = 446 };
            btnArquivo = new Button { Text = "...", Location = new Point(552, 283), Width = 36 };
            Label lblSenha = new Label { Text = "Senha:", Location = new Point(30, 317), AutoSize = true };
            tbSenha = new TextBox { Location = new Point(100, 314), Width = 200, PasswordChar = '*' };
            // OK has no DialogResult, so a click alone does not close the dialog; btnOK_Click sets
            // it only after validation.
            btnOK = new Button { Text = "OK", Location = new Point(432, 360) };
            btnCancelar = new Button { Text = "Cancelar", Location = new Point(513, 360), DialogResult = DialogResult.Cancel };

            Controls.AddRange(new Control[] { rbRepositorio, lvCertificados, rbArquivo, lblArquivo, tbArquivo, btnArquivo, lblSenha, tbSenha, btnOK, btnCancelar });
            AcceptButton = btnOK;
            CancelButton = btnCancelar;

            // Switching mode always changes rbArquivo, so this one handler covers both directions.
            rbArquivo.CheckedChanged += (s, e) => HabilitaCampos();
            btnArquivo.Click += btnArquivo_Click;
            btnOK.Click += btnOK_Click;
            Load += (s, e) => CarregaCertificados();
            // Applies the initial store mode, which leaves the file, browse and password inputs
            // disabled.
            HabilitaCampos();
        }

        private void HabilitaCampos()
        {
            lvCertificados.Enabled = rbRepositorio.Checked;
            tbArquivo.Enabled = btnArquivo.Enabled = tbSenha.Enabled = rbArquivo.Checked;
        }

        private void CarregaCertificados()
        {
            TElWinCertStorage store = new TElWinCertStorage();
            // Replaces the default store list with only "MY", the personal store; Begin/EndUpdate
            // group the change.
            store.SystemStores.BeginUpdate();
            store.SystemStores.Clear();
            store.SystemStores.Add("MY");
            store.SystemStores.EndUpdate();

            // Clearing first keeps a repeated Load from duplicating rows.
            lvCertificados.Items.Clear();
            for (int i = 0; i < store.Count; i++)
            {
                TElX509Certificate cert = store.get_Certificates(i);
                // Rows show only the common name, so two certificates with the same name look
                // identical. Tag keeps the certificate object on its row.
                ListViewItem item = new ListViewItem(cert.SubjectName.CommonName);
                item.Tag = cert;
                lvCertificados.Items.Add(item);
            }
        }

        private void btnArquivo_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Certificados PFX (*.pfx;*.p12)|*.pfx;*.p12|Todos os arquivos (*.*)|*.*" })
            {
                // A cancelled browse leaves the typed path unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    tbArquivo.Text = dlg.FileName;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Inputs for both modes are passed, and the rbArquivo flag tells CertificadoUtils
                // which to use.
                TElX509Certificate cert = CertificadoUtils.CarregaCertificado(rbArquivo.Checked, lvCertificados, tbArquivo.Text, tbSenha.Text);
                StringBuilder sb = new StringBuilder();
                // The validation messages collected in sb become the exception text, which the
                // catch shows as a warning.
                if (!CertificadoUtils.ValidaCertificado(cert, ref sb))
                    throw new Exception(sb.ToString());

                Certificado = cert;
                CertificadoPFX = rbArquivo.Checked ? tbArquivo.Text : "";
                SenhaCertificadoPFX = rbArquivo.Checked ? tbSenha.Text : "";
                // Setting DialogResult closes the modal dialog with OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any failure keeps the dialog open and leaves the properties as they were, so the
                // user can correct the input and retry.
                MessageBox.Show(ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
