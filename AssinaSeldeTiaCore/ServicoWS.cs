using System;
using System.Net;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.webreference;

namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Client of the signing service. GetInstance points the generated proxy at the INI setting
    /// "Url WebService" and, when the profile uses one, at its proxy server.
    /// </summary>
    public class ServicoWS
    {
        private wsAssinaSeldeTiaHttpServer _servico;
        private int _id;

        public ServicoWS GetInstance(int id, int idPerfil)
        {
            _id = id;
            _servico = new wsAssinaSeldeTiaHttpServer();
            _servico.Url = Configuracoes.PegaUrlWebService();

            ConfigInfo config = Config.GetConfig(id, idPerfil);
            if (config != null && config.UsarProxy)
            {
                WebProxy proxy = config.ProxyPorta != 0 ? new WebProxy(config.ProxyUrl, config.ProxyPorta) : new WebProxy(config.ProxyUrl);
                if (config.AutenticacaoIntegradaWindows)
                    proxy.UseDefaultCredentials = true;
                else if (config.ProxyAutenticacao)
                    proxy.Credentials = new NetworkCredential(config.ProxyUsuario, config.ProxySenha);
                _servico.Proxy = proxy;
            }
            return this;
        }

        public bool Autenticacao(string chave, string senha, ref string cripto, ref string mensagem)
        {
            return _servico.Autenticacao(chave, senha, out cripto, out mensagem);
        }

        public bool AutenticacaoV2(string chave, string senha, ref string cripto, ref string mensagem)
        {
            return _servico.AutenticacaoV2(chave, senha, out cripto, out mensagem);
        }

        /// <summary>
        /// The service's contract takes no token; the published version comes back in versao.
        /// </summary>
        public bool VerificarVersao(string token, ref string versao, ref string mensagem)
        {
            return _servico.VerificarVersao(out versao, out mensagem);
        }

        public bool AtualizaMovdoc(string cripto, int quantidade, ref string mensagem)
        {
            return _servico.AtualizaMovdoc(_id, quantidade, cripto, Environment.MachineName, out mensagem);
        }
    }
}
