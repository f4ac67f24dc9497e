/*
 * Shared message constants; MSG_CAMPO_OBRIGATORIO takes a field name through its {0} placeholder.
 */
namespace AssinaSeldeTiaCore.Util
{
    public class MensagensExcecao
    {
        public const string MSG_CAMPO_OBRIGATORIO = "O campo \"{0}\" é obrigatório.";
        public const string MSG_ALERTA = "Atenção";
        public const string MSG_ERRO = "Erro";
 
    }
}
