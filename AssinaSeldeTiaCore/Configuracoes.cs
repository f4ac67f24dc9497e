/*
 * Reads and writes application settings in three places. AssinaSeldeTia.ini in the current
 * directory is read again on every call. Automatico.xml sits under the install path taken from
 * that INI file. The SQLite CONFIG table is handled by AtualizaBase. The INI setters rewrite the
 * whole file after changing a single key in the Settings section, and AtualizaBase clears the
 * "Verifica Base" flag only after its schema update succeeds. Errors from the install-path reader
 * become ConfigurationErrorsException, while the other INI readers let parser errors pass through
 * unchanged.
 */
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Xml;
using IniParser;
using System;
using System.Windows.Forms;

namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Settings live in AssinaSeldeTia.ini in the current directory, in Automatico.xml under the
    /// install path, and in the CONFIG table of the SQLite database.
    /// </summary>
    public class Configuracoes
    {
        /// <summary>
        /// Message templates; the {0} placeholders are filled with string.Format.
        /// </summary>
        private const string CONFIGURATION_INCORRECT_VERSION =
            "Versão do Microsoft Data Access incorreta. Versao [{0}] Entre no site de SeldeTia e baixa o arquivo de instalação.";

        private const string CONFIGURATION_NOT_FOUND_MDAC =
            "Microsoft Data Access não instalado. Entre no site de SeldeTia e baixa o arquivo de instalação.";

        private const string CONFIGURATION_NOT_FOUND_MESSAGE =
            "Chave de configuração [{0}] não encontrada.";

        /// <summary>
        /// Returns the "Caminho Inst" value from the Settings section, always ending in a directory
        /// separator, so the other methods here can append file names directly.
        /// </summary>
        public static string PegaCaminhoApp()
        {
            try
            {
                string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
                FileIniDataParser iniFile = new FileIniDataParser();
                var data = iniFile.ReadFile(filePath);
                
                // A missing section or key ends in NullReferenceException, reported as a
                // configuration error. The trailing separator lets callers append a file name,
                // e.g. "dir" becomes "dir/".
                string value = data["Settings"]["Caminho Inst"];
                if (!value.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    value = value + Path.DirectorySeparatorChar;
                return value;
            }
            catch (ConfigurationException)
            {
                // A configuration exception from reading is reported with the same message as a
                // missing key.
                throw new ConfigurationErrorsException(string.Format(Configuracoes.CONFIGURATION_NOT_FOUND_MESSAGE, "Caminho Instalação"));
            }
            catch (NullReferenceException)
            {
                throw new ConfigurationErrorsException(string.Format(Configuracoes.CONFIGURATION_NOT_FOUND_MESSAGE, "Caminho Instalação"));
            }
        }

        /// <summary>
        /// Returns "Versao" as stored, with no trailing-separator handling; a missing section ends
        /// in the same ConfigurationErrorsException, while a missing key in an existing section may
        /// simply yield null.
        /// </summary>
        public static string PegaVersaoApp()
        {
            
            try
            {
                string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
                FileIniDataParser iniFile = new FileIniDataParser();
                var data = iniFile.ReadFile(filePath);
                return data["Settings"]["Versao"];
            }
            catch (ConfigurationException)
            {
                throw new ConfigurationErrorsException(string.Format(Configuracoes.CONFIGURATION_NOT_FOUND_MESSAGE, "Caminho Instalação"));
            }
            catch (NullReferenceException)
            {
                throw new ConfigurationErrorsException(string.Format(Configuracoes.CONFIGURATION_NOT_FOUND_MESSAGE, "Caminho Instalação"));
            }
        }

        /// <summary>
        /// Unlike the two readers above, this one has no exception mapping, so parser and file
        /// errors reach the caller unchanged.
        /// </summary>
        public static string PegaUrlWebService()
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);
            return data["Settings"]["Url WebService"];
        }

        public static string PegaUrlEncurtador()
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);
            return data["Settings"]["Url Encurtador"];
        }

        public static string PegaVerificaBase()
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);
            return data["Settings"]["Verifica Base"];
        }

        /// <summary>
        /// Read-modify-write of the whole INI file; a concurrent writer between the read and the
        /// write can lose its change.
        /// </summary>
        public static void SetaVerificaBase(string verificaBase)
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);
            data["Settings"]["Verifica Base"] = verificaBase;
            iniFile.WriteFile(filePath, data);
        }

        public static string PegaExibeMensagem()
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);
            return data["Settings"]["Exibe Mensagem"];
        }

        public static void SetaExibeMensagem(string exibemensagem)
        {
            string filePath = Path.Combine(Environment.CurrentDirectory, "AssinaSeldeTia.ini");
            FileIniDataParser iniFile = new FileIniDataParser();
            var data = iniFile.ReadFile(filePath);

            data["Settings"]["Exibe Mensagem"] = exibemensagem;
            iniFile.WriteFile(filePath, data);
        }

        /// <summary>
        /// Adds two columns to CONFIG when the first one is missing, then sets "Verifica Base" to
        /// "N"; any error is shown in a message box and the flag keeps its old value.
        /// </summary>
        public static void AtualizaBase()
        {
            string sqlConsulta = "SELECT * FROM CONFIG";

            try
            {
                string sqlAltera = "";
                // The column test reads the schema of the "SELECT *" result; a column that is not
                // found gives null from the DataColumnCollection indexer.
                if (SQLiteHelper
                        .ExecuteDataSet(SQLiteHelper.CONN_STRING, CommandType.Text, sqlConsulta, null).Tables[0].Columns[
                            "CERT_IGNORECHAINERROR"] == null)
                {
                    // Both columns are added only on the strength of the first one's absence; the
                    // second is not checked on its own.
                    sqlAltera = "ALTER TABLE config ADD CERT_IGNORECHAINERROR INTEGER";
                    SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, sqlAltera, null);
                    sqlAltera = "ALTER TABLE config ADD CERT_AUTOCOLECTINFORMATION INTEGER";
                    SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CONN_STRING, CommandType.Text, sqlAltera, null);
                }

                SetaVerificaBase("N");
                return;
            }
            catch (SQLiteException exception)
            {
                MessageBox.Show(
                    exception.TargetSite + " - " + exception.Message, "Erro");
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    exception.TargetSite + " - " + exception.Message, "Erro");
            }
        }

        /// <summary>
        /// Returns a path inside a "tmp" folder under the current directory, creating the folder
        /// first; the file itself is not created.
        /// </summary>
        internal static string GetTempFileName(string filename)
        {
            var tempFolder = Path.Combine(Environment.CurrentDirectory, "tmp");
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            return Path.Combine(tempFolder, filename);
        }
        
        /// <summary>
        /// Only builds the path to Automatico.xml; the file is neither read nor created.
        /// </summary>
        public static void PegaConfiguracaoFormAutomatico(ref string filename)
        {
            filename = PegaCaminhoApp() + "Automatico.xml";
        }

        /// <summary>
        /// Creates Automatico.xml with a UTF-8 declaration and an empty Settings root when it is
        /// missing, then loads it; the caller gets the document as it is on disk.
        /// </summary>
        public static XmlDocument PegaConfiguracaoFormAutomatico()
         {

            XmlDocument xDoc = new XmlDocument();
            string filename = PegaCaminhoApp() + "Automatico.xml";

            // we want to write out the document declaration so we rely
            // on the XmlTextWriter which will do that for us
           
            if (System.IO.File.Exists(filename) == false)
            {
                XmlTextWriter textWriter = new XmlTextWriter(filename, Encoding.UTF8);
                textWriter.Formatting = Formatting.Indented;


                // write out a processing instruction with a required attribute for the xml declaration
                textWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");


                // create the root element
                textWriter.WriteStartElement("Settings");

                // Closing the writer also closes the open Settings element, so the file is
                // well-formed XML before it is loaded.
                textWriter.Close();

                // Loading and saving again rewrites the new file through XmlDocument before the
                // final load below.
                xDoc.Load(filename);

                // save everything down to a disk file
                xDoc.Save(filename);

            }


            xDoc.Load(filename);

            // return the new document to the caller
            return xDoc;
        }

        /// <summary>
        /// Shows the message with an error icon only when bExibeMensagem is true; otherwise the
        /// message is dropped.
        /// </summary>
        internal static void ExibeMensagem(string mensagem, string caption, bool bExibeMensagem)
        {
			if (bExibeMensagem == true)
			{
				MessageBox.Show(mensagem, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
        }
    }
}
