/*
 * User record for the Login DAO, plus input checks for login keys and passwords. The DAO fills Id,
 * Chave, Senha and Nome from the database. Cripto is filled only by Login.AutenticaUsuario after a
 * successful remote check. CriticaSenha applies the password rules in a fixed order and returns
 * the first failing rule's message through the ref argument.
 */
namespace AssinaSeldeTiaCore.DAO
{
    public class LoginInfo
    {
        #region Propriedades Privadas

        private int _id;
        private int _id_perfil;
        private string _chave = string.Empty;
        private string _senha = string.Empty;
        private string _nome = string.Empty;
        /// <summary>
        /// Empty until a successful Login.AutenticaUsuario call stores the service's value here.
        /// </summary>
        private string _cripto = string.Empty;

        #endregion Propriedades Privadas

        #region Construtores

        public LoginInfo()
        {
        }

        /// <summary>
        /// IdPerfil and Cripto are not set here and keep their defaults.
        /// </summary>
        public LoginInfo(int id, string chave, string senha, string nome)
        {
            this._id = id;
            this._chave = chave;
            this._senha = senha;
            this._nome = nome;
        }

        #endregion Construtores

        #region Propriedades Publicas

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int IdPerfil
        {
            get
            {
                return _id_perfil;
            }
            set
            {
                _id_perfil = value;
            }
        }

        public string Chave
        {
            get
            {
                return _chave;
            }
            set
            {
                _chave = value;
            }
        }

        public string Senha
        {
            get
            {
                return _senha;
            }
            set
            {
                _senha = value;
            }
        }

        public string Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                _nome = value;
            }
        }

        public string Cripto
        {
            get
            {
                return _cripto;
            }
            set
            {
                _cripto = value;
            }
        }
        #endregion Propriedades Publicas

        /// <summary>
        /// The length checks run before the character check, and the empty case runs first so it
        /// gets its own message. For example, "abc12" (length 5) fails the minimum-length rule.
        /// "abc-1234" (length 8) passes the length rules and then fails ValidaSenha. senha must not
        /// be null.
        /// </summary>
        public bool CriticaSenha(string senha, ref string erro)
        {
            if (senha.Length == 0)
            {
                erro = "Digite a senha fornecida pela SeldeTia.";
                return false;
            }
            else if (senha.Length > 8)
            {
                erro = "A senha deve ter 8 caracteres no máximo.";
                return false;
            }
            else if (senha.Length < 6)
            {
                erro = "A senha deve ter 6 caracteres no mínimo.";
                return false;
            }
            else if (!ValidaSenha(senha))
            {
                erro = "A senha deve possuir apenas letras e números.";
                return false;
            }
            return true;
        }

        public bool ValidaLogin(string chave)
        {
            char[] c = chave.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                // Only ASCII digits, ASCII letters, '.', '-' and '_' pass, so accented letters
                // fail. An empty chave returns true because the loop never runs.
                if (!(c[i] >= '0' & c[i] <= '9') &
                    !(c[i] >= 'A' & c[i] <= 'Z') &
                    !(c[i] >= 'a' & c[i] <= 'z') &
                    !(c[i] == '.') &
                    !(c[i] == '-') & !(c[i] == '_'))
                    return false;
            }

            return true;
        }

        public bool ValidaSenha(string senha)
        {
            char[] c = senha.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                // Only ASCII digits and letters pass. For example, "senha12" passes and "senhá12"
                // fails. An empty string returns true here; CriticaSenha catches that case
                // earlier.
                if (!(c[i] >= '0' & c[i] <= '9') &
                    !(c[i] >= 'A' & c[i] <= 'Z') &
                    !(c[i] >= 'a' & c[i] <= 'z'))
                    return false;
            }

            return true;
        }
    }
}
