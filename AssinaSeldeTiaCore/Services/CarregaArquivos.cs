/*
 * Fills a ListView with the files waiting in the user's configured origin folder and updates a
 * count label. Execute resets the columns through ColunasListView and reads the configuration for
 * the login's Id and profile. It then lists PDF or XML files according to TipoArquivo, skips some
 * files by their attributes, and adds one item per remaining file with its full path in Tag.
 * Errors go to Configuracoes.ExibeMensagem.
 */
using System;
using System.Windows.Forms;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Util;
using System.IO;

namespace AssinaSeldeTiaCore.Services
{
    public class CarregaArquivos
    {
        #region "Variáveis Locais"

        private LoginInfo _login;
        private ListView _listview;
        private Label _lblnumarq;

        private CommandHandler _core = new CommandHandler();

        #endregion

        public CarregaArquivos(LoginInfo login, ListView listview)
        {
            _login = login;
            _listview = listview;
            // A detached Label lets Execute set the count text without a null check.
            _lblnumarq = new Label();
        }

        public CarregaArquivos(LoginInfo login, ListView listview, Label lblnumarq)
        {
            _login = login;
            _listview = listview;
            _lblnumarq = lblnumarq;
        }

        public void Execute()
        {
            int numeroArquivo = 0;
            int quantdiretorio = 0;
            try
            {
                // Every return path and the catch call EndUpdate, so this BeginUpdate is always
                // balanced.
                _listview.BeginUpdate();
                _listview.Items.Clear();
                ColunasListView.GetColunas(_listview);

                ConfigInfo cfg = Config.GetConfig(_login.Id, _login.IdPerfil);
                if (cfg == null)
                {
                    _lblnumarq.Text = numeroArquivo.ToString() + " Documentos a Assinar";
                    _listview.EndUpdate();
                    return;
                }

                DirectoryInfo diretorio = new DirectoryInfo(cfg.PathOrigem);

                if (!diretorio.Exists)
                {
                    _listview.EndUpdate();
                    // A missing folder leaves the count label unchanged and shows a message
                    // instead.
                    Configuracoes.ExibeMensagem("O diretório de Origem não existe.", "Erro", false);
                    return;
                }

                // TipoArquivo 0 selects PDF files; any other value selects XML files.
                string ext = cfg.TipoArquivo == 0 ? "*.pdf" : "*.xml";

                foreach (FileInfo file in diretorio.GetFiles(ext))
                {
                    ListViewItem lv = new ListViewItem();

                    // A read-only file is skipped, whatever other attributes it has.
                    if ((file.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
                    {
                        quantdiretorio++;
                        continue;
                    }

                    // Retira os arquivos lidos anteriormente
                    if (file.Attributes == System.IO.FileAttributes.SparseFile)
                    {
                        // This branch is reached only when SparseFile is the file's sole
                        // attribute; if any other flag, such as Archive, is also set, the file is
                        // listed.
                        quantdiretorio++;
                        continue;
                    }

                    lv.Tag = file.FullName;
                    lv.ImageIndex = 1;
                    lv.Checked = false;
                    // The item text stays empty for the blank first column, and the five subitems
                    // fill Nome, Tamanho, Tipo, Data and Tipo Diretorio in that order.
                    lv.SubItems.Add(file.Name);
                    // Integer division truncates, so 1500 bytes shows as 1 KB and anything under
                    // 1024 bytes shows as 0 KB.
                    lv.SubItems.Add((file.Length / 1024).ToString("D") + " KB");
                    lv.SubItems.Add("Arquivo " + file.Extension.Replace(".", "").ToUpper());
                    lv.SubItems.Add(file.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss"));
                    lv.SubItems.Add("Padrão");
                    _listview.Items.Add(lv);

                    numeroArquivo++;
                }

                _listview.EndUpdate();

                // Zero and any count above one take the plural wording; only a count of exactly
                // one uses the singular.
                if (numeroArquivo > 1 || numeroArquivo == 0)
                    _lblnumarq.Text = numeroArquivo.ToString() + " Documentos a Assinar";
                else
                    _lblnumarq.Text = numeroArquivo.ToString() + " Documento a Assinar";
            }
            catch (Exception ex)
            {
                // Tag is cleared and the count label is not updated on this path.
                _listview.Tag = "";
                _listview.EndUpdate();
                Configuracoes.ExibeMensagem(ex.Message, "Erro", false);
            }
        }
    }
}
