using System;
using System.Net;
using System.Text;

namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Asks the shortening service named by the INI setting "Url Encurtador" (the long URL is
    /// appended, escaped) and returns its plain-text answer, or the long URL when it can't be
    /// reached.
    /// </summary>
    public class UrlShortener
    {
        public string GetShortURL(string url)
        {
            try
            {
                using (WebClient cliente = new WebClient())
                {
                    cliente.Encoding = Encoding.UTF8;
                    return cliente.DownloadString(Configuracoes.PegaUrlEncurtador() + Uri.EscapeDataString(url)).Trim();
                }
            }
            catch (Exception)
            {
                return url;
            }
        }
    }
}
