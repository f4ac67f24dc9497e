/*
 * Records signing events and errors, and writes free-text execution lines. GeraLogErro and
 * GeraLogTransacao build a LogInfo, hand it to Log.Incluir, and then append the same entry to a
 * per-day XML file through GravaLogXML. GravaLogExecucao writes timestamped lines to a single text
 * file. Every file goes in the Log folder under PegaCaminhoApp, which is created when missing.
 */
using System;
using System.IO;
using AssinaSeldeTiaCore.Util;
using AssinaSeldeTiaCore.DAO;
using System.Xml;
using System.Web;
using System.Net.Mail;



namespace AssinaSeldeTiaCore.Util
{
    public class LogApp
    {
        public static void GeraLogErro(LoginInfo login, string certificado, string arquivo, string erro)
        {
            try
            {
                if (certificado == null)
                    certificado = "";

                Log objLog = new Log();
                // Only the file name part of arquivo is logged, with type ERRO. Incluir runs
                // before the XML write, so if it throws, no XML entry is written and the catch
                // rethrows with a GeraLogErro prefix.
                LogInfo logInfo = new LogInfo(0, login.Id, login.IdPerfil, DateTime.Now, certificado, StringSuporte.ExtraiNomeArquivo(arquivo), "ERRO", erro);

                objLog.Incluir(logInfo);
                GravaLogXML(logInfo, login.Chave, certificado);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro na função GeraLogErro :" + ex.Message);
            }
        }

        public static void GeraLogTransacao(LoginInfo login, string certificado, string arquivo)
        {
            try
            {
                Log objLog = new Log();
                // Here arquivo is stored as given, with type SIGN and an empty error, so the XML
                // entry gets no msgerro child; the catch drops the original message.
                LogInfo logInfo = new LogInfo(0, login.Id, login.IdPerfil, DateTime.Now, certificado, arquivo, "SIGN", "");

                objLog.Incluir(logInfo);
                GravaLogXML(logInfo, login.Chave, certificado);
            }
            catch
            {
                throw new Exception("Erro na função GeraLogTransacao");
            }
        }

        #region Métodos privados

        private static void GravaLogXML(LogInfo log, string usuario, string certificado)
        {
            XmlDocument xmlDoc = new XmlDocument();

            // Log is appended to PegaCaminhoApp's result directly, with no separator added.
            string diretorio = Configuracoes.PegaCaminhoApp() + "Log";
            string xmlfile = "Log_" + DateTime.Today.ToString("yyyyMMdd") + ".xml";

            DirectoryInfo di = new DirectoryInfo(diretorio);
            if (!di.Exists)
            {
                di.Create();
            }

            // The first write of each day creates the file, named Log_ followed by the yyyyMMdd
            // date, holding only a declaration and an empty transacao root.
            if (!File.Exists(Path.Combine(diretorio, xmlfile)))
            {
                TextWriter txt = new StringWriter();
                XmlTextWriter xmlTextWriter = new XmlTextWriter(txt);
                xmlTextWriter.Formatting = Formatting.Indented;

                xmlTextWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='ISO-8859-1'");
                xmlTextWriter.WriteStartElement("transacao");

                // Close ends the open transacao element, so the text parsed below is a complete
                // document.
                xmlTextWriter.Close();

                xmlDoc.LoadXml(txt.ToString());
                xmlDoc.Save(Path.Combine(diretorio, xmlfile));
            }

            // The whole file is reloaded and saved again for each entry, with one arquivo element
            // added under the root.
            xmlDoc.Load(Path.Combine(diretorio, xmlfile));

            XmlNode xmlRootNode = xmlDoc.DocumentElement;

            XmlElement xmlArquivo = xmlDoc.CreateElement("arquivo");

            xmlArquivo.SetAttribute("certificado", log.Certificado);
            xmlArquivo.SetAttribute("tipo", log.Tipo);
            xmlArquivo.SetAttribute("arquivo", log.Arquivo);
            xmlArquivo.SetAttribute("data", SuporteXML.ConverterParaDateTimeXml(log.Data));

            // msgerro is added only when the error has non-whitespace text, and that text goes
            // inside a CDATA section.
            if (!string.IsNullOrEmpty(log.Erro.Trim()))
            {
                XmlElement erro = xmlDoc.CreateElement("msgerro");
                erro.InnerXml = SuporteXML.FormataTextoXML(log.Erro);
                xmlArquivo.AppendChild(erro);
            }

            xmlRootNode.AppendChild(xmlArquivo);

            xmlDoc.Save(Path.Combine(diretorio, xmlfile));
        }

        #endregion

        public static void GravaLogExecucao(string texto, bool append)
        {
            // Determine whether the directory exists. 
            string diretorio = Configuracoes.PegaCaminhoApp() + "Log";
            DirectoryInfo di = new DirectoryInfo(diretorio);
            if (!di.Exists)
            {
                di.Create();
            }

            // Create a file to write to. 
            FileInfo f = new FileInfo(Path.Combine(diretorio, "SLAssina.log"));
            StreamWriter sw;

            // When append is true, the line is added to SLAssina.log; when false, the file's
            // contents are replaced by this one line.
            if (append == true)
                sw = f.AppendText();
            else
                sw = f.CreateText();

            sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + texto);
            sw.Flush();
            sw.Close();
        }
    }
}
