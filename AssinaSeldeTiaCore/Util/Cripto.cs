using System;
using System.Security.Cryptography;
using System.Text;

namespace Cripto
{
    /// <summary>
    /// Makes the token of the validation URL: the document code encrypted with AES under a key
    /// derived from the client key, as URL-safe Base64 (a random IV first).
    /// </summary>
    public class Cripto
    {
        public static void GeraString(string chave, string codigo, ref string erro, ref string token)
        {
            try
            {
                if (string.IsNullOrEmpty(chave) || string.IsNullOrEmpty(codigo))
                    throw new Exception("Chave ou código do documento não informado.");

                using (Aes aes = Aes.Create())
                using (SHA256 sha = SHA256.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(chave));
                    aes.GenerateIV();
                    byte[] texto = Encoding.UTF8.GetBytes(codigo);
                    byte[] cifrado = aes.CreateEncryptor().TransformFinalBlock(texto, 0, texto.Length);
                    byte[] saida = new byte[aes.IV.Length + cifrado.Length];
                    aes.IV.CopyTo(saida, 0);
                    cifrado.CopyTo(saida, aes.IV.Length);
                    token = Convert.ToBase64String(saida).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                }
                erro = "OK";
            }
            catch (Exception ex)
            {
                erro = "Erro ao gerar token de validação: " + ex.Message;
            }
        }
    }
}
