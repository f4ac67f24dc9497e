/*
 * Sends a quantity to the web service's AtualizaMovdoc operation for the logged-in user and
 * profile, and passes any failure to Configuracoes.ExibeMensagem with the display flag set at
 * construction.
 */
using System;
using AssinaSeldeTiaCore.Util;
using AssinaSeldeTiaCore.DAO;

namespace AssinaSeldeTiaCore.Services
{
    public class AtualizaMovdoc
    {
        #region "Variáveis Locais"

        private LoginInfo _login;
        private int _quantidade;
        private string _erro = "";
        private bool _bExibeMensagem = true;
        private CommandHandler _core = new CommandHandler();

        #endregion

        public AtualizaMovdoc(LoginInfo login, int quantidade, bool bExibeMensagem = true)
        {
            _login = login;
            _quantidade = quantidade;
            _bExibeMensagem = bExibeMensagem;
        }

        public void Execute()
        {
            try
            {
                ServicoWS servico = new ServicoWS();
                servico.GetInstance(_login.Id, _login.IdPerfil).AtualizaMovdoc(_login.Cripto, _quantidade, ref _erro);
                // _erro starts empty and is passed to the service by reference, so any text left
                // in it is thrown here and reaches the same catch as an exception from the call.
                if (_erro != "")
                    throw new Exception(_erro);
            }
            catch (Exception ex)
            {
                Configuracoes.ExibeMensagem(ex.Message, "Erro", _bExibeMensagem);
            }
        }
    }
}
