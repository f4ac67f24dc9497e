/*
 * Turns one XML file into a ListViewItem row for several kinds of document. Each method loads the
 * file with external resolution off and validates its text against a named schema through
 * SuporteXML.ValidaEstruturaXML. It then finds the expected element, sets Tag to the file path,
 * unchecks the item, and appends a type code, key attributes, the file's last write time and its
 * file name as subitems. The return value reports success, and erro carries the reason wherever a
 * branch sets it.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using AssinaSeldeTiaCore.Util;
using System.IO;
namespace AssinaSeldeTiaCore.Services
{
    class CarregaXML
    {
        /// <summary>
        /// The root element name picks the branch: inserers is validated with the inserersexame
        /// schema and tagged RS, and inserera with the inserera schema and tagged RA. Any other
        /// root fails with the invalid-structure message.
        /// </summary>
        public static bool CarregaInsereRSExame(string nomeCompleto, ref ListViewItem item, ref string erro)
        {
            XmlDocument xmlInserirRSLab = new XmlDocument();
            xmlInserirRSLab.XmlResolver = null;

            try
            {
                xmlInserirRSLab.Load(nomeCompleto);
                if (xmlInserirRSLab["inserers"] != null)
                {
                    if (!SuporteXML.ValidaEstruturaXML(xmlInserirRSLab.InnerXml, "inserersexame", ref erro))
                        return false;
                    // Tag and Checked are set only after validation passes, so a rejected file
                    // leaves the item untouched.
                    item.Tag = nomeCompleto;
                    item.Checked = false;

                    XmlNode inserersnode = xmlInserirRSLab.GetElementsByTagName("inserers")[0];
                    if (inserersnode == null)
                    {
                        erro = "Estrutura do arquivo invalida.";
                        return false;
                    }
                    item.SubItems.Add("RS");
                    // If an attribute is missing, Value is read on null and the catch fills erro;
                    // by then Tag and any earlier subitems are already set.
                    item.SubItems.Add(inserersnode.Attributes["chavesolicitante"].Value);
                    item.SubItems.Add(inserersnode.Attributes["codigose"].Value);
                    item.SubItems.Add(inserersnode.Attributes["codigors"].Value);
                }
                else if (xmlInserirRSLab["inserera"] != null)
                {
                    if (!SuporteXML.ValidaEstruturaXML(xmlInserirRSLab.InnerXml, "inserera", ref erro))
                        return false;
                    item.Tag = nomeCompleto;
                    item.Checked = false;

                    XmlNode insereranode = xmlInserirRSLab.GetElementsByTagName("inserera")[0];
                    if (insereranode == null)
                    {
                        erro = "Estrutura do arquivo invalida.";
                        return false;
                    }
                    item.SubItems.Add("RA");
                    item.SubItems.Add(insereranode.Attributes["chavesolicitante"].Value);
                    item.SubItems.Add(insereranode.Attributes["codigose"].Value);
                    item.SubItems.Add(insereranode.Attributes["codigors"].Value);
                }
                else
                {
                    erro = "Estrutura do arquivo invalida.";
                    return false;
                }

                FileInfo file = new FileInfo(nomeCompleto);
                // This method alone writes the last write time in UTC; the other methods use local
                // time.
                item.SubItems.Add(file.LastWriteTime.ToUniversalTime().ToString());
                item.SubItems.Add(StringSuporte.ExtraiNomeArquivo(nomeCompleto));

                return true;
            }
            catch (Exception ex)
            {
                // erro gets the failing method from TargetSite, followed by the exception message.
                erro = ex.TargetSite + " : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Validation always uses the recebersexame schema. The lookup then accepts a recebersexame
        /// element or, failing that, a recebera element, which changes the type code from RS to
        /// RSA.
        /// </summary>
        public static bool CarregaRecebeRSExame(string nomeCompleto, ref ListViewItem item, ref string erro)
        {
            string TipoInformado = "RS";
            XmlDocument xmlRecebeRSLab = new XmlDocument();
            xmlRecebeRSLab.XmlResolver = null;

            try
            {
                FileInfo file = new FileInfo(nomeCompleto);
                xmlRecebeRSLab.Load(nomeCompleto);
                if (!SuporteXML.ValidaEstruturaXML(xmlRecebeRSLab.InnerXml, "recebersexame", ref erro))
                    return false;
                item.Tag = nomeCompleto;
                item.Checked = false;

                XmlNode recebersexame = xmlRecebeRSLab.GetElementsByTagName("recebersexame")[0];
                if (recebersexame == null)
                {
                    recebersexame = xmlRecebeRSLab.GetElementsByTagName("recebera")[0];
                    if (recebersexame == null)
                    {
                        erro = "Estrutura do arquivo invalida.";
                        return false;
                    }
                    TipoInformado = "RSA";
                }

                item.SubItems.Add(TipoInformado);
                item.SubItems.Add(recebersexame.Attributes["chaveapoio"].InnerText);
                item.SubItems.Add(recebersexame.Attributes["codigose"].InnerText);
                // codigors is optional here; a single space keeps the number of subitems the same
                // when it is absent.
                if (recebersexame.Attributes["codigors"] != null)
                    item.SubItems.Add(recebersexame.Attributes["codigors"].InnerText);
                else
                    item.SubItems.Add(" ");
                item.SubItems.Add(file.LastWriteTime.ToString());
                item.SubItems.Add(StringSuporte.ExtraiNomeArquivo(nomeCompleto));

                return true;
            }
            catch
            {
                // Unlike CarregaInsereRSExame, this catch leaves erro as it was, so a load failure
                // or a missing attribute returns false with whatever erro held before.
                return false;
            }
        }

        /// <summary>
        /// Handles inserese documents, tagged SE. Unlike the RS readers, it also appends the
        /// nomepaciente attribute, which gives one more subitem.
        /// </summary>
        public static bool CarregaInsereSolicitacao(string nomeCompleto, ref ListViewItem item, ref string erro)
        {
            XmlDocument xmlInserirSS = new XmlDocument();
            xmlInserirSS.XmlResolver = null;

            try
            {
                FileInfo file = new FileInfo(nomeCompleto);
                xmlInserirSS.Load(nomeCompleto);
                if (!SuporteXML.ValidaEstruturaXML(xmlInserirSS.InnerXml, "inserese", ref erro))
                    return false;
                item.Tag = nomeCompleto;
                item.Checked = false;

                XmlNode inserese = xmlInserirSS.GetElementsByTagName("inserese")[0];
                if (inserese == null)
                {
                    erro = "Estrutura do arquivo invalida.";
                    return false;
                }
                item.SubItems.Add("SE");
                item.SubItems.Add(inserese.Attributes["chaveapoio"].InnerText);
                item.SubItems.Add(inserese.Attributes["codigose"].InnerText);
                // codigors is required here; if it is absent, InnerText is read on null and the
                // method returns false.
                item.SubItems.Add(inserese.Attributes["codigors"].InnerText);
                item.SubItems.Add(inserese.Attributes["nomepaciente"].InnerText);
                item.SubItems.Add(file.LastWriteTime.ToString());
                item.SubItems.Add(StringSuporte.ExtraiNomeArquivo(nomeCompleto));

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same layout and SE tag as CarregaInsereSolicitacao, but for recebeexame
        /// documents, and it reads chavesolicitante instead of chaveapoio.
        /// </summary>
        public static bool CarregaRecebeSolicitacao(string nomeCompleto, ref ListViewItem item, ref string erro)
        {
            XmlDocument xmlRecebeSS = new XmlDocument();
            xmlRecebeSS.XmlResolver = null;

            try
            {
                FileInfo file = new FileInfo(nomeCompleto);
                xmlRecebeSS.Load(nomeCompleto);
                if (!SuporteXML.ValidaEstruturaXML(xmlRecebeSS.InnerXml, "recebeexame", ref erro))
                    return false;
                item.Tag = nomeCompleto;
                item.Checked = false;

                XmlNode recebeexame = xmlRecebeSS.GetElementsByTagName("recebeexame")[0];
                if (recebeexame == null)
                {
                    erro = "Estrutura do arquivo invalida.";
                    return false;
                }
                item.SubItems.Add("SE");
                item.SubItems.Add(recebeexame.Attributes["chavesolicitante"].InnerText);
                item.SubItems.Add(recebeexame.Attributes["codigose"].InnerText);
                item.SubItems.Add(recebeexame.Attributes["codigors"].InnerText);
                item.SubItems.Add(recebeexame.Attributes["nomepaciente"].InnerText);
                item.SubItems.Add(file.LastWriteTime.ToString());
                item.SubItems.Add(StringSuporte.ExtraiNomeArquivo(nomeCompleto));

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
