/*
 * XML helpers for validating message text against schemas, copying a node into a new namespaced
 * document, reading error replies, formatting values and building empty templates.
 * ValidaEstruturaXML shares the static _erro field with its callback and resets it on each call.
 * CriaXmlInsereRS writes an inserers skeleton, IncluiNOrsexame adds an inserersexame child, and
 * IncluiNOinfors can then attach infors nodes to a chosen inserersexame.
 */
using System;
using System.Text;
using System.Xml.Schema;
using System.Xml;
using System.IO;
using AssinaSeldeTiaCore.DAO;

namespace AssinaSeldeTiaCore.Util
{
    public class SuporteXML
    {
        private static string _erro;

        public static bool ValidaEstruturaXML(string texto_xml, string nome_xsd, ref string erro)
        {
            try
            {
                _erro = "";
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                StringReader reader = new StringReader(texto_xml);

                // For nome_xsd inserera, the schema file is Schema\inserera-comunica.xsd under the
                // application path, registered for the namespace urn:inserera-comunica-schema.
                schemaSet.Add("urn:" + nome_xsd + "-comunica-schema", Path.Combine(Configuracoes.PegaCaminhoApp(), "Schema", nome_xsd + "-comunica.xsd"));


                XmlReaderSettings settings = new XmlReaderSettings();

                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemaSet;

                // The callback throws on the first validation error, so reading stops there and
                // the catch puts that error's message in erro.
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

                XmlReader defReader = XmlReader.Create(reader, settings);

                while (defReader.Read()) ;

                erro = _erro;

                if (string.IsNullOrEmpty(erro))
                    return true;
                else
                    return false;

            }
            catch (Exception ex)
            {
                // Failures loading the schema or parsing the text also end here and return false.
                erro = ex.Message;
                return false;
            }
 
        }

        private static void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            _erro = "Validation Error: {0}" + e.Message;
            throw (new Exception(e.Message));
        }

        /// <summary>
        /// Builds a document with an XML 1.0 declaration and a root named noroot that carries
        /// copies of node's attributes, then copies each child's name, inner XML and attributes
        /// under that root. The result is returned as text, with the namespace urn:noroot-schema
        /// (for example urn:inserese-schema) added to the opening tag by a plain text replacement.
        /// </summary>
        public static void MontaXMLEnvio(string versao, XmlNode node, string noroot, ref string textxml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                XmlNode noDeclaracao = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(noDeclaracao);

                string noColocaRoot = "<" + noroot;
                string colocaNamespace = "xmlns=\"urn:" + noroot + "-schema\"";

                XmlElement root = xmlDoc.CreateElement(noroot);
                foreach (XmlAttribute att in node.Attributes)
                {
                    XmlAttribute attrib = xmlDoc.CreateAttribute(att.Name);
                    attrib.Value = att.Value;

                    root.Attributes.Append(attrib);

                }
                xmlDoc.AppendChild(root);

                if (node.HasChildNodes)
                {
                    foreach (XmlNode no in node.ChildNodes)
                    {
                        XmlElement noElement = xmlDoc.CreateElement(no.Name); //cria o nó
                        noElement.InnerXml = no.InnerXml;

                        foreach (XmlAttribute att in no.Attributes)
                        {
                            XmlAttribute attrib = xmlDoc.CreateAttribute(att.Name);
                            attrib.Value = att.Value;

                            noElement.Attributes.Append(attrib);
                        }

                        xmlDoc[noroot].AppendChild(noElement);
                    }
                }

                textxml = xmlDoc.InnerXml;

                textxml = textxml.Replace(noColocaRoot, noColocaRoot + " " + colocaNamespace);

            }
            catch (Exception ex)
            {
                // Callers receive a new Exception that carries only the original message.
                throw (new Exception(ex.Message));
            }
        }

        /// <summary>
        /// Reads the first erro element of a reply and returns its codigo and mensagem children as
        /// code : message. Because the code is parsed as an integer, codigo 007 with mensagem X
        /// gives 7 : X. A missing element or a non-numeric code comes back as text prefixed with
        /// Função trataErro instead of being thrown.
        /// </summary>
        public static String trataErro(string xmlerro)
        {
            string msgerro = "";
            int codigoerro = 0;
            try
            {
                XmlDocument erroret = new XmlDocument();
                erroret.XmlResolver = null;
                erroret.LoadXml(xmlerro);
                XmlNode noErro = erroret.GetElementsByTagName("erro")[0];

                codigoerro = int.Parse(noErro["codigo"].InnerText);
                msgerro = noErro["mensagem"].InnerText;

                return codigoerro.ToString() + " : " + msgerro;
            }
            catch (Exception ex)
            {
                return "Função trataErro : " + ex.Message;
            }
        }

        #region Métodos Format

        /// <summary>
        /// Used as InnerXml, the CDATA wrapper keeps characters such as the less-than sign and the
        /// ampersand literal.
        /// </summary>
        public static string FormataTextoXML(string texto)
        {
            StringBuilder strText = new StringBuilder();
            strText.Append("<![CDATA[" + texto + "]]>");
            return strText.ToString();
        }
        /// <summary>
        /// DateTime.MinValue counts as no date and yields an empty string; other values get the
        /// yyyy-MM-ddTHH:mm:ss pattern, without fractions or time zone.
        /// </summary>
        public static string ConverterParaDateTimeXml(DateTime dateTime)
        {
            if (dateTime != DateTime.MinValue)
                return dateTime.ToString("yyyy-MM-ddTHH:mm:ss");
            else
                return "";
        }

        #endregion

        #region Monta XML

        public static XmlDocument MontaXmlInsereRSExame()
        {
            try
            {
                return CriaXmlInsereRS();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// textoXml holds XML text, which LoadXml parses. The document's markup is appended to
        /// sb.
        /// </summary>
        internal static void MontaTXTEnvioSE(string textoXml, ref StringBuilder sb)
        {
            XmlDocument xmlrte = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources that the text refers to.
            xmlrte.XmlResolver = null;
            xmlrte.LoadXml(textoXml);

            sb.Append(xmlrte.InnerXml);
        }



        #endregion

        #region Inclui Nós do XML
        private static XmlDocument CriaXmlInsereRS()
        {
            XmlDocument xmlDoc = new XmlDocument();
            TextWriter txt = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(txt);
            xmlTextWriter.Formatting = Formatting.Indented;

            // The declaration names ISO-8859-1, and every attribute is written empty.
            xmlTextWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='ISO-8859-1'");
            xmlTextWriter.WriteStartElement("inserers");
            xmlTextWriter.WriteAttributeString("versao", "");
            xmlTextWriter.WriteAttributeString("chavesolicitante", "");
            xmlTextWriter.WriteAttributeString("codigose", "");
            xmlTextWriter.WriteAttributeString("codigors", "");

            // Close ends the open inserers element before the text is parsed.
            xmlTextWriter.Close();

            xmlDoc.LoadXml(txt.ToString());

            //Monto xml de exame
            IncluiNOrsexame(ref xmlDoc);

            return xmlDoc;
        }

        /// <summary>
        /// Appends one new inserersexame to the first inserers element, adding another on each
        /// call; a document without inserers makes AppendChild run on null.
        /// </summary>
        public static void IncluiNOrsexame(ref XmlDocument xmlDoc)
        {
            XmlNode recuperaInserers = xmlDoc.GetElementsByTagName("inserers")[0];
            XmlNode incluiInserersexame = CriaNOinserersexame(xmlDoc);
            recuperaInserers.AppendChild(incluiInserersexame);
        }

        /// <summary>
        /// indice counts inserersexame elements from zero in document order; an index past the last
        /// one yields null, and AppendChild then throws.
        /// </summary>
        public static void IncluiNOinfors(int indice, ref XmlDocument xmlDoc)
        {

            XmlNode recuperaInserers = xmlDoc.GetElementsByTagName("inserersexame")[indice];
            XmlNode incluiInfors = CriaNOinfors(xmlDoc);
            recuperaInserers.AppendChild(incluiInfors);

        }

        #endregion

        #region Cria Nós no XML


        /// <summary>
        /// Creates the element in xmlDoc without attaching it, with all eight attributes empty.
        /// </summary>
        public static XmlNode CriaNOinserersexame(XmlDocument xmlDoc)
        {
            XmlElement inserersexame = xmlDoc.CreateElement("inserersexame");

            inserersexame.SetAttribute("codexame", "");
            inserersexame.SetAttribute("codexamesuperior", "");
            inserersexame.SetAttribute("unidadeexame", "");
            inserersexame.SetAttribute("datarecebeumat", "");
            inserersexame.SetAttribute("datasituacao", "");
            inserersexame.SetAttribute("codsituacao", "");
            inserersexame.SetAttribute("descrsituacao", "");
            inserersexame.SetAttribute("dataliberacao", "");

            return inserersexame;
        }

        /// <summary>
        /// Returns an unattached infors element with an empty tipoinfors attribute and one empty
        /// textoinfors child.
        /// </summary>
        public static XmlNode CriaNOinfors(XmlDocument xmlDoc)
        {
            XmlElement infors = xmlDoc.CreateElement("infors");

            infors.SetAttribute("tipoinfors", "");

            XmlElement elemenTextoinfors = xmlDoc.CreateElement("textoinfors");
            infors.AppendChild(elemenTextoinfors);

            return infors;
        }
        #endregion
    }
}
