// Stand-in for the signing company's web service (SOAP, contract of webreference/Reference.cs): sign-in,
// version and document counts, plus URL shortening and an RFC 3161 time-stamp authority, written from
// its callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace ServicoWS
{
    class Program
    {
        const string Ns = "http://webreference.com/AssinaSeldeTia";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        static string pasta, prefixo;
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        static CarimboTempo tsa;

        static void Main(string[] args)
        {
            int porta = int.Parse(args[0]);
            pasta = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dados");
            Directory.CreateDirectory(pasta);
            foreach (string nome in new[] { "contas.txt", "movdoc.txt", "urls.txt" })
                if (!File.Exists(Arquivo(nome)))
                    File.WriteAllText(Arquivo(nome), "");
            if (!File.Exists(Arquivo("versao.txt")))
                File.WriteAllText(Arquivo("versao.txt"), "1.0.0.0\n");
            tsa = new CarimboTempo(Arquivo("tsa.pfx"));

            prefixo = "http://127.0.0.1:" + porta + "/";
            HttpListener ouvinte = new HttpListener();
            ouvinte.Prefixes.Add(prefixo);
            ouvinte.Start();
            Console.WriteLine("ServicoWS ouvindo em " + prefixo);
            while (true)
            {
                HttpListenerContext ctx = ouvinte.GetContext();
                try { Atende(ctx.Request, ctx.Response); }
                catch (Exception ex) { Console.Error.WriteLine(ex); try { Responde(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); } catch { } }
            }
        }

        static string Arquivo(string nome) => Path.Combine(pasta, nome);

        static List<string[]> Linhas(string nome) =>
            File.ReadAllLines(Arquivo(nome)).Where(l => l.Trim() != "").Select(l => l.Split(new[] { ';' }, 2)).ToList();

        static void Responde(HttpListenerResponse resp, int status, string tipo, byte[] corpo)
        {
            resp.StatusCode = status;
            resp.ContentType = tipo;
            resp.ContentLength64 = corpo.Length;
            resp.OutputStream.Write(corpo, 0, corpo.Length);
            resp.Close();
        }

        static void Atende(HttpListenerRequest req, HttpListenerResponse resp)
        {
            string caminho = req.Url.AbsolutePath;
            if (req.HttpMethod == "GET" && caminho == "/encurtar")
                Responde(resp, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(prefixo + "u/" + Encurta(req.QueryString["url"])));
            else if (req.HttpMethod == "GET" && caminho.StartsWith("/u/"))
            {
                string[] url = Linhas("urls.txt").FirstOrDefault(l => l[0] == caminho.Substring(3));
                if (url == null)
                    Responde(resp, 404, "text/plain", Encoding.UTF8.GetBytes("Código desconhecido"));
                else
                {
                    resp.Redirect(url[1]);
                    resp.Close();
                }
            }
            else if (req.HttpMethod == "POST" && caminho == "/tsa")
            {
                byte[] resposta = tsa.Responde(Le(req));
                Responde(resp, resposta == null ? 400 : 200, "application/timestamp-reply", resposta ?? new byte[0]);
            }
            else if (req.HttpMethod == "POST")
                Soap(Le(req), resp);
            else
                Responde(resp, 404, "text/plain", new byte[0]);
        }

        static byte[] Le(HttpListenerRequest req)
        {
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            return ms.ToArray();
        }

        static string Encurta(string url)
        {
            List<string[]> urls = Linhas("urls.txt");
            string[] existente = urls.FirstOrDefault(l => l[1] == url);
            if (existente != null)
                return existente[0];
            string codigo = (urls.Count + 1).ToString();
            File.AppendAllText(Arquivo("urls.txt"), codigo + ";" + url + "\n");
            return codigo;
        }

        static string Erro(int codigo, string mensagem) =>
            "<erro><codigo>" + codigo + "</codigo><mensagem>" + mensagem + "</mensagem></erro>";

        static void Soap(byte[] corpo, HttpListenerResponse resp)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.Load(new MemoryStream(corpo));
            XmlElement op = doc.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "Body")
                .ChildNodes.OfType<XmlElement>().First();
            Func<string, string> par = nome => op.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == nome)?.InnerText ?? "";

            bool resultado;
            string[] saidas;
            switch (op.LocalName)
            {
                case "Autenticacao":
                case "AutenticacaoV2":
                    resultado = Linhas("contas.txt").Any(c => c[0] == par("login") && c.Length > 1 && c[1] == par("senha"));
                    if (resultado)
                    {
                        string token = Guid.NewGuid().ToString("N");
                        tokens[token] = par("login");
                        saidas = new[] { "cripto", token, "mensagem", "" };
                    }
                    else
                        saidas = new[] { "cripto", "", "mensagem", Erro(1, "Chave ou senha inválida") };
                    break;
                case "VerificarVersao":
                    resultado = true;
                    saidas = new[] { "versao", File.ReadAllText(Arquivo("versao.txt")).Trim(), "mensagem", "" };
                    break;
                case "AtualizaMovdoc":
                    resultado = tokens.TryGetValue(par("usuario"), out string chave);
                    if (resultado)
                    {
                        List<string[]> mov = Linhas("movdoc.txt");
                        string[] linha = mov.FirstOrDefault(l => l[0] == chave);
                        if (linha == null)
                            mov.Add(linha = new[] { chave, "0" });
                        linha[1] = (long.Parse(linha[1]) + long.Parse(par("iddocumento"))).ToString();
                        File.WriteAllLines(Arquivo("movdoc.txt"), mov.Select(l => l[0] + ";" + l[1]));
                    }
                    saidas = new[] { "mensagem", resultado ? "" : Erro(2, "Token inválido") };
                    break;
                default:
                    Falha(resp, "Operação desconhecida: " + op.LocalName);
                    return;
            }

            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("Body", SoapNs);
                w.WriteStartElement(op.LocalName + "Response", Ns);
                w.WriteElementString(op.LocalName + "Result", Ns, resultado ? "true" : "false");
                for (int i = 0; i < saidas.Length; i += 2)
                    w.WriteElementString(saidas[i], Ns, saidas[i + 1]);
            }
            Responde(resp, 200, "text/xml; charset=utf-8", ms.ToArray());
        }

        static void Falha(HttpListenerResponse resp, string texto)
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("Body", SoapNs);
                w.WriteStartElement("Fault", SoapNs);
                w.WriteElementString("faultcode", "", "soap:Client");
                w.WriteElementString("faultstring", "", texto);
                w.WriteElementString("detail", "", "");
            }
            Responde(resp, 500, "text/xml; charset=utf-8", ms.ToArray());
        }
    }
}
