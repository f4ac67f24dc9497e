/*
 * Modal prompt for a certificate password. The caller sets CommonName and Perfil, each setter
 * rebuilds the label text, and the typed password is read from the public tbInput after
 * ShowDialog. OK and Cancel close the form through their DialogResult without any check, so an
 * empty password is accepted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AssinaSeldeTiaLIS
{
    public class frmRequestPassword : Form
    {
        private Label lblMensagem;
        public TextBox tbInput;
        private Button btnOK;
        private Button btnCancelar;
        private string _commonName = "";
        private string _perfil = "";

        public frmRequestPassword()
        {
            Text = "Senha do Certificado";
            ClientSize = new Size(420, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            lblMensagem = new Label { Location = new Point(12, 10), Size = new Size(396, 44) };
            tbInput = new TextBox { Location = new Point(12, 58), Width = 396, PasswordChar = '*' };
            btnOK = new Button { Text = "OK", Location = new Point(252, 94), DialogResult = DialogResult.OK };
            btnCancelar = new Button { Text = "Cancelar", Location = new Point(333, 94), DialogResult = DialogResult.Cancel };

            Controls.AddRange(new Control[] { lblMensagem, tbInput, btnOK, btnCancelar });
            AcceptButton = btnOK;
            CancelButton = btnCancelar;
            // Gives the label its text with empty values before the caller sets either property.
            AtualizaMensagem();
        }

        public string CommonName
        {
            get { return _commonName; }
            set { _commonName = value; AtualizaMensagem(); }
        }

        public string Perfil
        {
            get { return _perfil; }
            set { _perfil = value; AtualizaMensagem(); }
        }

        private void AtualizaMensagem()
        {
            // Perfil "A" with CommonName "B" gives "Perfil: A", then on the next line "Informe a
            // senha do certificado 'B':".
            lblMensagem.Text = "Perfil: " + _perfil + Environment.NewLine + "Informe a senha do certificado '" + _commonName + "':";
        }
    }
}
