/*
 * Login dialog. It lists the stored logins, checks the typed password against the chosen entry,
 * then confirms the login through Login.AutenticaUsuario. Only when both checks pass does it set
 * autenticado, store the login in frmPrincipal.LoginAtivo and close. The Entrar button sets no
 * DialogResult, so the caller should read autenticado after the dialog returns rather than the
 * dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AssinaSeldeTiaCore.DAO;

namespace AssinaSeldeTia
{
    /// <summary>
    /// Acesso: escolha da chave e senha, conferida na base e no serviço da SeldeTia.
    /// </summary>
    public class frmAcesso : Form
    {
        /// <summary>
        /// Becomes true only after the local password check and AutenticaUsuario both succeed.
        /// Closing or cancelling the dialog leaves it false.
        /// </summary>
        public bool autenticado = false;

        /// <summary>
        /// Items are LoginInfo objects and only their Chave is displayed, so btnEntrar_Click can
        /// cast SelectedItem back to LoginInfo.
        /// </summary>
        private ComboBox cboChave = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Chave" };
        private TextBox txtSenha = new TextBox { UseSystemPasswordChar = true };

        public frmAcesso()
        {
            Text = "Acesso - Assina SeldeTia";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 130);
            Controls.Add(new Label { Text = "Chave:", Location = new Point(12, 18), AutoSize = true });
            Controls.Add(new Label { Text = "Senha:", Location = new Point(12, 52), AutoSize = true });
            cboChave.SetBounds(90, 15, 215, 22);
            txtSenha.SetBounds(90, 49, 215, 22);
            Controls.Add(cboChave);
            Controls.Add(txtSenha);
            Button btnEntrar = new Button { Text = "Entrar", Location = new Point(140, 92) };
            Button btnCancelar = new Button { Text = "Cancelar", Location = new Point(230, 92), DialogResult = DialogResult.Cancel };
            btnEntrar.Click += btnEntrar_Click;
            Controls.Add(btnEntrar);
            Controls.Add(btnCancelar);
            AcceptButton = btnEntrar;
            CancelButton = btnCancelar;

            foreach (LoginInfo login in new Login().ObterListaDeLogin())
                cboChave.Items.Add(login);
            // With no stored logins nothing is selected, and Entrar then does nothing because
            // SelectedItem is null.
            if (cboChave.Items.Count > 0)
                cboChave.SelectedIndex = 0;
            // The key is already preselected, so focus goes to the password as soon as the form
            // appears.
            Shown += (s, e) => txtSenha.Focus();
        }

        private void btnEntrar_Click(object sender, EventArgs e)
        {
            LoginInfo login = cboChave.SelectedItem as LoginInfo;
            if (login == null)
                return;
            // The typed text is compared with the Senha stored in the entry before any service
            // call. On a mismatch the text is selected so the user can retype it.
            if (txtSenha.Text != login.Senha)
            {
                MessageBox.Show("Senha inválida.", "Atenção");
                txtSenha.SelectAll();
                return;
            }
            // The wait cursor covers the synchronous AutenticaUsuario call, during which the form
            // does not respond.
            Cursor = Cursors.WaitCursor;
            // The login is passed by ref, so AutenticaUsuario can replace it. The object that
            // comes back is the one stored in LoginAtivo.
            bool ok = Login.AutenticaUsuario(ref login);
            Cursor = Cursors.Default;
            // On failure the dialog stays open for another try.
            if (!ok)
                return;
            autenticado = true;
            frmPrincipal.LoginAtivo = login;
            Close();
        }
    }
}
