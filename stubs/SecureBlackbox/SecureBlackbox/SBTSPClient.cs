// Stand-in for SecureBlackbox (SBHTTPSClient, SBTSPClient, SBHTTPTSPClient): RFC 3161 time stamps over HTTP (BouncyCastle TSP, HttpWebRequest with the proxy settings), written from its callers in this repository.
using System;
using System.IO;
using System.Net;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;

namespace SBHTTPSClient
{
    public class TElHTTPSClient : SBUtils.TSBComponentBase
    {
        public string HTTPProxyHost { get; set; } = "";
        public int HTTPProxyPort { get; set; } = 3128;
        public string HTTPProxyUsername { get; set; } = "";
        public string HTTPProxyPassword { get; set; } = "";
    }
}

namespace SBTSPClient
{
    public class TElCustomTSPClient : SBUtils.TSBComponentBase
    {
        public int HashAlgorithm { get; set; } = 0x7101;

        internal virtual byte[] RequestTimestampToken(byte[] dados) =>
            throw new Exception("Cliente de carimbo de tempo não suportado.");
    }
}

namespace SBHTTPTSPClient
{
    public class TElHTTPTSPClient : SBTSPClient.TElCustomTSPClient
    {
        public SBHTTPSClient.TElHTTPSClient HTTPClient { get; set; }
        public string URL { get; set; } = "";

        internal override byte[] RequestTimestampToken(byte[] dados)
        {
            var gerador = new TimeStampRequestGenerator();
            gerador.SetCertReq(true);
            // This stub maps only SHA-1 and SHA-256, so any other HashAlgorithm value throws here,
            // whereas SecureBlackbox's TSP client also accepts other digests such as SHA-512.
            string hash = SBConstants.__Global.NomeDigest(HashAlgorithm);
            var pedido = gerador.Generate(DigestUtilities.GetObjectIdentifier(hash).Id, DigestUtilities.CalculateDigest(hash, dados), new BigInteger(64, new SecureRandom()));
            byte[] corpo = pedido.GetEncoded(), resposta;
            try
            {
                var http = (HttpWebRequest)WebRequest.Create(URL);
                http.Method = "POST";
                http.ContentType = "application/timestamp-query";
                var cli = HTTPClient;
                if (!string.IsNullOrEmpty(cli?.HTTPProxyHost))
                {
                    var proxy = new WebProxy(cli.HTTPProxyHost, cli.HTTPProxyPort);
                    if (!string.IsNullOrEmpty(cli.HTTPProxyUsername))
                        proxy.Credentials = new NetworkCredential(cli.HTTPProxyUsername, cli.HTTPProxyPassword);
                    http.Proxy = proxy;
                }
                using (var s = http.GetRequestStream()) s.Write(corpo, 0, corpo.Length);
                using (var r = http.GetResponse())
                using (var ms = new MemoryStream())
                {
                    r.GetResponseStream().CopyTo(ms);
                    resposta = ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Falha ao obter o carimbo de tempo de '" + URL + "': " + ex.Message, ex);
            }
            try
            {
                var tsr = new TimeStampResponse(resposta);
                tsr.Validate(pedido);
                return tsr.TimeStampToken?.GetEncoded() ?? throw new Exception("status " + tsr.Status + " " + tsr.GetStatusString());
            }
            catch (Exception ex)
            {
                throw new Exception("Resposta de carimbo de tempo inválida de '" + URL + "': " + ex.Message, ex);
            }
        }
    }
}
