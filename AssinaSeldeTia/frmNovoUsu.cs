/*
 * Dialog that creates a login from key, password and name. It accepts the key only if it is not
 * empty and passes LoginInfo.ValidaLogin, and the password only if it passes CriticaSenha. It then
 * inserts the new login with id 0 through Login.Incluir and closes with DialogResult.OK. Any
 * exception is shown in a message box and the form stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AssinaSeldeTiaCore.DAO;

namespace AssinaSeldeTia
{
    /// <summary>
    /// Cadastro da primeira chave, quando a tabela LOGIN está vazia.
    /// </summary>
    public class frmNovoUsu : Form
    {
        private TextBox txtChave = new TextBox();
        private TextBox txtSenha = new TextBox { UseSystemPasswordChar = true };
        private TextBox txtNome = new TextBox();

        public frmNovoUsu()
        {
            Text = "Nova Chave";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(340, 166);
            string[] rotulos = { "Chave:", "Senha:", "Nome:" };
            TextBox[] campos = { txtChave, txtSenha, txtNome };
            // Each row sits 34 pixels below the previous one. For example, row i = 2 (Nome) puts
            // its label at y 86 and its box at y 83.
            for (int i = 0; i < campos.Length; i++)
            {
                Controls.Add(new Label { Text = rotulos[i], Location = new Point(12, 18 + i * 34), AutoSize = true });
                campos[i].SetBounds(130, 15 + i * 34, 195, 22);
                Controls.Add(campos[i]);
            }
            Button btnOk = new Button { Text = "OK", Location = new Point(160, 126) };
            Button btnCancelar = new Button { Text = "Cancelar", Location = new Point(250, 126), DialogResult = DialogResult.Cancel };
            btnOk.Click += btnOk_Click;
            Controls.Add(btnOk);
            Controls.Add(btnCancelar);
            AcceptButton = btnOk;
            CancelButton = btnCancelar;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Key and name are trimmed but the password is not, so spaces in it count.
                LoginInfo login = new LoginInfo(0, txtChave.Text.Trim(), txtSenha.Text, txtNome.Text.Trim());
                // CriticaSenha writes its message into erro through the ref parameter.
                string erro = "";
                // An empty key is rejected before ValidaLogin is called.
                if (login.Chave.Length == 0 || !login.ValidaLogin(login.Chave))
                {
                    MessageBox.Show("Chave inválida. Use apenas letras, números, '.', '-' e '_'.", "Atenção");
                    return;
                }
                if (!login.CriticaSenha(login.Senha, ref erro))
                {
                    MessageBox.Show(erro, "Atenção");
                    return;
                }
                new Login().Incluir(login);
                // Setting DialogResult on a modal form closes it. Cancel closes it with
                // DialogResult.Cancel instead.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Errors from Incluir also land here, so nothing is reported as created.
                MessageBox.Show(ex.Message, "Erro");
            }
        }
    }
}
