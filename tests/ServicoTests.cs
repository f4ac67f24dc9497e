/*
 * Tests login and document counting against the signing service run for the tests. Conta appends
 * accounts to its contas.txt, and Total reads a key's count from its movdoc.txt, both in the Dados
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using Xunit;

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// Against the signing-service stand-in started for the test run (SERVICOWS_URL, with its data
    /// folder in SERVICOWS_DADOS).
    /// </summary>
    public class ServicoTests
    {
        /// <summary>
        /// Defaults to "servicows" under the temp path when SERVICOWS_DADOS is not set.
        /// </summary>
        internal static string Dados => Environment.GetEnvironmentVariable("SERVICOWS_DADOS") ?? Path.Combine(Path.GetTempPath(), "servicows");

        internal static LoginInfo Conta(string chave)
        {
            // Appends a line such as "AUTa1b2c3;senha123", so every account created with it shares
            // that password.
            File.AppendAllText(Path.Combine(Dados, "contas.txt"), chave + ";senha123\n");
            return new LoginInfo(1, chave, "senha123", "Teste");
        }

        internal static int Total(string chave)
        {
            string arquivo = Path.Combine(Dados, "movdoc.txt");
            // Takes the first line that begins with the key and ';'. For "MOVa1b2c3;5" it returns
            // 5, and it returns 0 when the file or the line is missing.
            var linha = File.Exists(arquivo) ? File.ReadAllLines(arquivo).FirstOrDefault(l => l.StartsWith(chave + ";")) : null;
            return linha == null ? 0 : int.Parse(linha.Split(';')[1]);
        }

        [Fact]
        public void AutenticaUsuario_ConfereChaveESenha()
        {
            using (new Ambiente())
            {
                string chave = "AUT" + Guid.NewGuid().ToString("N").Substring(0, 6);
                var login = Conta(chave);
                // The login is passed by ref: success fills its Cripto, and failure leaves it as
                // "".
                Assert.True(Login.AutenticaUsuario(ref login, false));
                Assert.NotEqual("", login.Cripto);

                var errado = new LoginInfo(1, chave, "errada1", "Teste");
                Assert.False(Login.AutenticaUsuario(ref errado, false));
                Assert.Equal("", errado.Cripto);
            }
        }

        [Fact]
        public void AtualizaMovdoc_SomaAQuantidadeNoServico()
        {
            using (new Ambiente())
            {
                string chave = "MOV" + Guid.NewGuid().ToString("N").Substring(0, 6);
                var login = Conta(chave);
                Assert.True(Login.AutenticaUsuario(ref login, false));

                // Counts add up in the service: 3 + 2 gives 5.
                new AtualizaMovdoc(login, 3, false).Execute();
                new AtualizaMovdoc(login, 2, false).Execute();
                Assert.Equal(5, Total(chave));

                // With a token the service does not accept, the count of 4 is not added and the
                // total stays at 5.
                login.Cripto = "token-invalido";
                new AtualizaMovdoc(login, 4, false).Execute();
                Assert.Equal(5, Total(chave));
            }
        }
    }
}
