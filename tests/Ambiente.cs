using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// A temporary install folder for one test: AssinaSeldeTia.ini, SLAssina.sqlite made from
    /// SLAssina.sql, and the current folder set to it (the programs read the INI from there).
    /// The signing-service stand-in is reached at SERVICOWS_URL when set.
    /// </summary>
    public class Ambiente : IDisposable
    {
        public readonly string Pasta;
        private readonly string _anterior = Environment.CurrentDirectory;

        public static string UrlServico => Environment.GetEnvironmentVariable("SERVICOWS_URL") ?? "http://127.0.0.1:8090/";

        /// <summary>
        /// The folder name is upper-case, so under an upper-case raiz (e.g. "/") the whole path is,
        /// as the side-car XML lookup of the PDF signing needs on a case-sensitive file system.
        /// </summary>
        public Ambiente(string verificaBase = "N", string raiz = null)
        {
            Pasta = Path.Combine(raiz ?? Path.GetTempPath(), "ASSINA_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper());
            Directory.CreateDirectory(Pasta);
            File.WriteAllText(Path.Combine(Pasta, "AssinaSeldeTia.ini"),
                "[Settings]\nCaminho Inst = " + Pasta + "\nVersao = 1.0.0.0\nVerifica Base = " + verificaBase +
                "\nExibe Mensagem = N\nUrl WebService = " + UrlServico + "\nUrl Encurtador = " + UrlServico + "encurtar?url=\n");
            using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(Pasta, "SLAssina.sqlite")))
            {
                conn.Open();
                new SQLiteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SLAssina.sql")), conn).ExecuteNonQuery();
            }
            Environment.CurrentDirectory = Pasta;
        }

        public string Sub(string nome)
        {
            string caminho = Path.Combine(Pasta, nome);
            Directory.CreateDirectory(caminho);
            return caminho;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _anterior;
            try { Directory.Delete(Pasta, true); } catch { }
        }
    }
}
