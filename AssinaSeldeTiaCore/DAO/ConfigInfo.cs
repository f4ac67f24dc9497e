/*
 * Holds one set of signer settings as plain properties with no behavior of their own. The settings
 * cover source, destination and copy directories, proxy access, the timestamp server, visible
 * signature placement and fonts, and the choice of certificate. Other code fills and reads these
 * values.
 */
using System.Data.SQLite;

namespace AssinaSeldeTiaCore.DAO {
    public class ConfigInfo {

        /// <summary>
        /// Leaves every property at its type default: 0 for the ints and doubles, false for the
        /// bools and null for the strings. Text settings that are never set are therefore null.
        /// </summary>
        public ConfigInfo() {
           
        }
        
        public int Id { get; set; }
        /// <summary>
        /// Holds the same kind of value as PerfilInfo.Id. Perfil.Excluir has Config.Excluir remove
        /// entries by profile id before the profile row itself is deleted.
        /// </summary>
        public int IdPerfil { get; set; }
        
        //Diretorios
        public int TipoArquivo { get; set; }
        public string PathOrigem { get; set; }
        public string PathDestino { get; set; }
        public string PathCopia { get; set; }
        
        //Proxy
        public bool UsarProxy { get; set; }
        public string ProxyUrl { get; set; }
        public int ProxyPorta { get; set; }
        public bool ProxyAutenticacao { get; set; }
        public bool AutenticacaoIntegradaWindows { get; set; }
        public string ProxyUsuario { get; set; }
        public string ProxySenha { get; set; }

        
        //Carimbo do Tempo
        public bool UsaCarimboTempo { get; set; }
        public bool CarimboTempoSsl { get; set; }
        public string CarimboTempoUrl { get; set; }
        public int CarimboTempoPorta { get; set; }
        public bool CarimboTempoAutenticado { get; set; }
        public string CarimboTempoUsuario { get; set; }
        public string CarimboTempoSenha { get; set; }
        
        //Assinatura visivel
        public bool AssinaturaVisivel { get; set; }
        public int AssinaturaPagina { get; set; }
        public int AssinaturaPosicao { get; set; }
        public string AssinaturaPathImagem { get; set; }
        public string AssinaturaMotivo { get; set; }
        public string AssinaturaLocal { get; set; }
        public bool AssinaturaPersonalizada { get; set; }
        /// <summary>
        /// No range is enforced on these four coordinates and sizes, so any int, negative included,
        /// can be stored.
        /// </summary>
        public int AssinaturaPosX { get; set; }
        public int AssinaturaPosY { get; set; }
        public int AssinaturaLargura { get; set; }
        public int AssinaturaAltura { get; set; }

        //Assinatura ou nao
        public bool AssinaturaCertificada { get; set; }

        //Custom
        public double AssFonteTitulo { get; set; }
        public double AssFonteTimeStamp { get; set; }
        public double AssFonteSubtitulo { get; set; }
        public double AssFonteTexto { get; set; }

        public string AssCustom { get; set; }
        public string AssCustomFields { get; set; }

        public bool CertIgnoreChainError { get; set; }
        public bool CertAutoColectInformation { get; set; }
        
        //Certificado
        public bool SelecionaCertificado { get; set; }
        public string TipoCertificado { get; set; }
        public string NomeCertificado { get; set; }
    }

}
