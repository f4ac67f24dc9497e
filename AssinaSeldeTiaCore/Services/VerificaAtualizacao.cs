/*
 * Checks a web service for a newer version of the program and shows the result to the user in
 * message boxes. Execute authenticates with the login's key and password to get a token, passes
 * that token to the version query, and compares the returned version with the one given to the
 * constructor. Any exception is caught and its message is shown, so nothing escapes Execute.
 */
using System;
using System.Windows.Forms;
using AssinaSeldeTiaCore.DAO;

namespace AssinaSeldeTiaCore.Services {
    public class VerificaAtualizacao : Command {

        private LoginInfo _login;
        private String _versao;
        private CommandHandler _core = new CommandHandler();

        public VerificaAtualizacao(LoginInfo loginativo, String versao) {
            _login = loginativo;
            _versao = versao;
        }
        
        internal override void Execute() {

            String chave = "";
            String senha = "";
            String token = "";
            String sErro = "";

            String novaVersao = "";

            try {
                chave = _login.Chave;
                senha = _login.Senha;

                ServicoWS ws = new ServicoWS();

                // Both service calls go through GetInstance with the same login and profile ids. A
                // failed authentication shows the service error and stops before any version
                // check.
                if (!ws.GetInstance(_login.Id, _login.IdPerfil).Autenticacao(chave, senha, ref token, ref sErro)) {
                    MessageBox.Show("Não foi possivel efetuar autenticação : " + AssinaSeldeTiaCore.Util.SuporteXML.trataErro(sErro), "Verificar versão");
                    return;
                }

                if(ws.GetInstance(_login.Id, _login.IdPerfil).VerificarVersao(token, ref novaVersao, ref sErro)) {

                    // Uses plain string inequality, so any difference counts as an update. For
                    // example, a returned "1.2" against a current "1.2.0" still prompts the user.
                    if (novaVersao != _versao) {
                        if (MessageBox.Show("Já está disponível uma nova versão do Assina SeldeTia para download. Deseja atualizá-lo?", "Atualização", MessageBoxButtons.YesNo, MessageBoxIcon.Question,  MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                            // Opens the download page only when the user answers Yes.
                            System.Diagnostics.Process.Start("http://www.downloads.example/signer/");
                        }
                    }
                    else {
                        MessageBox.Show("Não há atualizações para o Assina SeldeTia.", "Verificar Atualização");
                    }
                }
                else {
                    MessageBox.Show("Não foi possivel verificar atualização : " + AssinaSeldeTiaCore.Util.SuporteXML.trataErro(sErro), "Verificar Atualização");
                }

            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Erro");
            }

        }

    }
}
