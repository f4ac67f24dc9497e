/*
 * Returns a path's last segment: "C:\dir\a.pdf" gives "a.pdf".
 */
using System.IO;

namespace AssinaSeldeTiaCore.Util
{
    public class StringSuporte
    {
        public static string ExtraiNomeArquivo(string caminho)
        {
            return Path.GetFileName(caminho);
        }
    }
}
