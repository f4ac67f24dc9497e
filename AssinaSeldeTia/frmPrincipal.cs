/*
 * Main window for the logged-in key, kept as a single instance by GetInstance. It reads the static
 * LoginAtivo, so that must be set before the first GetInstance call. The profile combo drives the
 * rest: choosing a profile writes its id into LoginAtivo.IdPerfil, loads its ConfigInfo into the
 * property grid, reloads the document list and clears the log. Every toolbar button is built by
 * Botao, which catches any exception from its handler and shows the message.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;

namespace AssinaSeldeTia
{
    /// <summary>
    /// Janela principal da chave autenticada: perfis e configuração, documentos pendentes,
    /// assinatura, log, certificados e manutenção da chave.
    /// </summary>
    public class frmPrincipal : Form
    {
        /// <summary>
        /// Cached form. GetInstance makes a new one once this one has been disposed, for example
        /// after the window is closed.
        /// </summary>
        private static frmPrincipal _instancia;

        /// <summary>
        /// Set by frmAcesso. The constructor and nearly every handler dereference it, and
        /// SelecionaPerfil changes its IdPerfil.
        /// </summary>
        public static LoginInfo LoginAtivo;

        /// <summary>
        /// Items are PerfilInfo objects, shown by Nome. PerfilAtual casts the selection back to
        /// PerfilInfo.
        /// </summary>
        private ComboBox cboPerfil = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Nome", Width = 200 };
        /// <summary>
        /// Created with check boxes and without columns, unlike the other lists.
        /// </summary>
        private ListView lvArquivos = Lista(true);
        private Label lblNumArq = new Label { AutoSize = true, Padding = new Padding(0, 6, 20, 0) };
        /// <summary>
        /// Keeps the sort column and order between header clicks. lvArquivos_ColumnClick reads and
        /// updates it.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();
        private PropertyGrid pgConfig = new PropertyGrid { Dock = DockStyle.Fill };
        private ComboBox cboTipoLog = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        private DateTimePicker dtpInicio = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private DateTimePicker dtpFim = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        /// <summary>
        /// Passing "Data" as the first column gives it width 130, and each other column gets 280.
        /// </summary>
        private ListView lvLog = Lista(false, "Data", "Certificado", "Arquivo", "Erro");
        private ListView lvCertificados = Lista(false, "Assunto", "Identificador da chave (SKI)", "Distribuição da LCR");
        private TextBox txtNovaSenha = new TextBox { UseSystemPasswordChar = true, Width = 150 };

        /// <summary>
        /// Returns the live instance or builds a new one. The constructor reads LoginAtivo, so a
        /// login must be active first.
        /// </summary>
        public static frmPrincipal GetInstance()
        {
            if (_instancia == null || _instancia.IsDisposed)
                _instancia = new frmPrincipal();
            return _instancia;
        }

        private frmPrincipal()
        {
            Text = "Assina SeldeTia - " + LoginAtivo.Chave + " (" + LoginAtivo.Nome + ")";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1000, 640);

            TabControl abas = new TabControl { Dock = DockStyle.Fill };
            TabPage abaDocs = Aba(abas, "Documentos"), abaConfig = Aba(abas, "Configuração"), abaLog = Aba(abas, "Log"),
                abaCert = Aba(abas, "Certificados"), abaChave = Aba(abas, "Chave");
            Controls.Add(abas);
            // The bar is added after the Fill tab control, so it is docked first and the tabs take
            // only the space left below it.
            FlowLayoutPanel topo = Barra(this, DockStyle.Top);
            topo.Controls.Add(new Label { Text = "Perfil:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            topo.Controls.Add(cboPerfil);
            Botao(topo, "Novo perfil", NovoPerfil);
            Botao(topo, "Excluir perfil", ExcluirPerfil);

            lvArquivos.ListViewItemSorter = lvwColumnSorter;
            lvArquivos.ColumnClick += lvArquivos_ColumnClick;
            abaDocs.Controls.Add(lvArquivos);
            FlowLayoutPanel barraDocs = Barra(abaDocs, DockStyle.Bottom);
            barraDocs.Controls.Add(lblNumArq);
            Botao(barraDocs, "Atualizar", (s, e) => CarregaDocumentos());
            Botao(barraDocs, "Assinar agora", AssinarAgora);
            Botao(barraDocs, "Compactar", Compactar);
            Botao(barraDocs, "Assinatura automática", AssinaturaAutomatica);
            // The update check runs through CommandHandler with the active login and the
            // application's current version.
            Botao(barraDocs, "Verificar atualização", (s, e) => new CommandHandler().Run(new VerificaAtualizacao(LoginAtivo, Configuracoes.PegaVersaoApp())));

            abaConfig.Controls.Add(pgConfig);
            Botao(Barra(abaConfig, DockStyle.Bottom), "Salvar configuração", (s, e) => SalvaConfig());

            abaLog.Controls.Add(lvLog);
            FlowLayoutPanel barraLog = Barra(abaLog, DockStyle.Top);
            cboTipoLog.Items.AddRange(new object[] { "SIGN", "ERRO" });
            // The log search starts with type SIGN over the last 30 days. dtpFim keeps its default
            // of today.
            cboTipoLog.SelectedIndex = 0;
            dtpInicio.Value = DateTime.Today.AddDays(-30);
            barraLog.Controls.AddRange(new Control[] { cboTipoLog, new Label { Text = "de", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, dtpInicio,
                new Label { Text = "até", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, dtpFim });
            Botao(barraLog, "Pesquisar", Pesquisar);

            abaCert.Controls.Add(lvCertificados);
            // Column 1 (SKI) is widened to 370 from the default 280.
            lvCertificados.Columns[1].Width = 370;
            FlowLayoutPanel barraCert = Barra(abaCert, DockStyle.Bottom);
            Botao(barraCert, "Atualizar", (s, e) => CarregaCertificados());
            Botao(barraCert, "Usar no perfil", UsarCertificado);

            FlowLayoutPanel barraChave = Barra(abaChave, DockStyle.Top);
            barraChave.Controls.AddRange(new Control[] { new Label { Text = "Nova senha:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, txtNovaSenha });
            Botao(barraChave, "Alterar senha", AlterarSenha);
            Botao(barraChave, "Excluir chave", ExcluirChave);

            // O Mono só desenha os cabeçalhos de colunas criadas com a lista visível.
            abas.SelectedIndexChanged += (s, e) => { if (abas.SelectedTab == abaDocs) CarregaDocumentos(); };
            Shown += (s, e) => CarregaDocumentos();
            // This handler is attached before CarregaPerfis, so the selection made while loading
            // profiles already runs SelecionaPerfil.
            cboPerfil.SelectedIndexChanged += (s, e) => SelecionaPerfil();
            CarregaPerfis(null);
            CarregaCertificados();
        }

        /// <summary>
        /// Builds a filled details list, one column per name. "Data" gets 130 pixels and every
        /// other column 280.
        /// </summary>
        private static ListView Lista(bool checkBoxes, params string[] colunas)
        {
            ListView lv = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, CheckBoxes = checkBoxes };
            foreach (string coluna in colunas)
                lv.Columns.Add(coluna, coluna == "Data" ? 130 : 280);
            return lv;
        }

        private static TabPage Aba(TabControl abas, string texto)
        {
            TabPage aba = new TabPage(texto);
            abas.TabPages.Add(aba);
            return aba;
        }

        /// <summary>
        /// Docked toolbar 34 pixels high, added to the given parent.
        /// </summary>
        private static FlowLayoutPanel Barra(Control pai, DockStyle dock)
        {
            FlowLayoutPanel barra = new FlowLayoutPanel { Dock = dock, Height = 34, Padding = new Padding(4) };
            pai.Controls.Add(barra);
            return barra;
        }

        /// <summary>
        /// Wraps the handler in try/catch, so an exception from any action becomes an "Erro"
        /// message box instead of reaching the message loop.
        /// </summary>
        private static void Botao(Control pai, string texto, EventHandler clique)
        {
            Button botao = new Button { Text = texto, AutoSize = true };
            botao.Click += (s, e) =>
            {
                try { clique(s, e); }
                catch (Exception ex) { MessageBox.Show(ex.Message, "Erro"); }
            };
            pai.Controls.Add(botao);
        }

        /// <summary>
        /// Null when no profile is selected, including when the list is empty.
        /// </summary>
        private PerfilInfo PerfilAtual
        {
            get { return cboPerfil.SelectedItem as PerfilInfo; }
        }

        /// <summary>
        /// Warns the user when no profile is selected, and returns whether one is.
        /// </summary>
        private bool TemPerfil()
        {
            if (PerfilAtual == null)
                MessageBox.Show("Selecione ou crie um perfil.", "Atenção");
            return PerfilAtual != null;
        }

        /// <summary>
        /// Reloads every profile and selects the one named selecionado. Otherwise it keeps the
        /// first item, because SelectedIndex &lt; 0 is true only before anything has been selected.
        /// For example, with A, B, C and "B": A is selected, then B, and C is left alone. With
        /// null, A stays selected.
        /// </summary>
        private void CarregaPerfis(string selecionado)
        {
            cboPerfil.Items.Clear();
            foreach (PerfilInfo perfil in new Perfil().ObterListaDePerfil())
            {
                cboPerfil.Items.Add(perfil);
                if (perfil.Nome == selecionado || cboPerfil.SelectedIndex < 0)
                    cboPerfil.SelectedItem = perfil;
            }
            // With no profiles the loop selects nothing, so SelecionaPerfil is called directly to
            // reset IdPerfil, the grid and the lists.
            if (cboPerfil.Items.Count == 0)
                SelecionaPerfil();
        }

        private void SelecionaPerfil()
        {
            // IdPerfil becomes 0 when no profile is selected.
            LoginAtivo.IdPerfil = PerfilAtual == null ? 0 : PerfilAtual.Id;
            // Uses the stored config if GetConfig finds one, otherwise a blank one from
            // NovaConfig. The blank one is not saved until SalvaConfig runs.
            pgConfig.SelectedObject = PerfilAtual == null ? null : Config.GetConfig(LoginAtivo.Id, PerfilAtual.Id) ?? NovaConfig(PerfilAtual.Id);
            CarregaDocumentos();
            lvLog.Items.Clear();
        }

        /// <summary>
        /// New config for the active login and the given profile. Each public string property is
        /// set to "" and every other property keeps its default.
        /// </summary>
        private static ConfigInfo NovaConfig(int idPerfil)
        {
            ConfigInfo cfg = new ConfigInfo { Id = LoginAtivo.Id, IdPerfil = idPerfil };
            foreach (var propriedade in typeof(ConfigInfo).GetProperties())
                if (propriedade.PropertyType == typeof(string))
                    propriedade.SetValue(cfg, "");
            return cfg;
        }

        /// <summary>
        /// Asks for a name and stops on empty input, which is also what a cancelled prompt returns.
        /// It rejects a name that ExistePerfil finds. It then inserts the profile, gives it a blank
        /// config under the new id, and reloads the list with it selected.
        /// </summary>
        private void NovoPerfil(object sender, EventArgs e)
        {
            string nome = Pergunta("Novo perfil", "Nome do perfil:").Trim();
            if (nome.Length == 0)
                return;
            if (new Perfil().ExistePerfil(nome))
            {
                MessageBox.Show("Já existe um perfil com este nome.", "Atenção");
                return;
            }
            int id = new Perfil().Incluir(new PerfilInfo(0, nome));
            new Config().Incluir(NovaConfig(id));
            CarregaPerfis(nome);
        }

        /// <summary>
        /// Deletes the selected profile for the active login, then reloads and selects the first
        /// profile left.
        /// </summary>
        private void ExcluirPerfil(object sender, EventArgs e)
        {
            if (TemPerfil())
            {
                new Perfil().Excluir(LoginAtivo.Id, PerfilAtual);
                CarregaPerfis(null);
            }
        }

        private void SalvaConfig()
        {
            // The grid edits this object in place, so it already holds the user's changes.
            ConfigInfo cfg = pgConfig.SelectedObject as ConfigInfo;
            if (!TemPerfil() || cfg == null)
                return;
            // The ids are set again from the current login and profile before saving. The presence
            // of a stored row then decides between insert and update.
            cfg.Id = LoginAtivo.Id;
            cfg.IdPerfil = PerfilAtual.Id;
            if (Config.GetConfig(cfg.Id, cfg.IdPerfil) == null)
                new Config().Incluir(cfg);
            else
                new Config().Alterar(cfg);
            MessageBox.Show("Configuração salva.", "Configuração");
        }

        /// <summary>
        /// The counter is reset before loading. Without a profile the list is just cleared,
        /// otherwise CarregaArquivos fills the list and the label.
        /// </summary>
        private void CarregaDocumentos()
        {
            lblNumArq.Text = "0 Documentos a Assinar";
            if (PerfilAtual == null)
            {
                lvArquivos.Items.Clear();
                return;
            }
            new CarregaArquivos(LoginAtivo, lvArquivos, lblNumArq).Execute();
        }

        /// <summary>
        /// Clicking the column already sorted ascending flips it to descending, and any other click
        /// sorts ascending. Column 2 sorts as integers, 4 as dates, and the rest as strings. For
        /// example, clicking column 4 twice sorts ascending then descending, and a click on column
        /// 1 after that sorts ascending.
        /// </summary>
        private void lvArquivos_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn && lvwColumnSorter.Order == SortOrder.Ascending)
                lvwColumnSorter.Order = SortOrder.Descending;
            else
                lvwColumnSorter.Order = SortOrder.Ascending;
            lvwColumnSorter.SortColumn = e.Column;
            lvwColumnSorter.SortDataType = e.Column == 2 ? ListViewColumnSorter.ColumnDataType.LCInteger
                : e.Column == 4 ? ListViewColumnSorter.ColumnDataType.LCDate : ListViewColumnSorter.ColumnDataType.LCString;
            lvArquivos.Sort();
        }

        private void AssinarAgora(object sender, EventArgs e)
        {
            if (!TemPerfil())
                return;
            // Starts AssinaSeldeTiaLis.exe from the application folder without waiting for it. Its
            // single quoted argument joins key and profile with "$", so key abc and profile P1
            // give "abc$P1".
            string exe = Path.Combine(Configuracoes.PegaCaminhoApp(), "AssinaSeldeTiaLis.exe");
            Process.Start(exe, "\"" + LoginAtivo.Chave + "$" + PerfilAtual.Nome + "\"");
        }

        private void Compactar(object sender, EventArgs e)
        {
            // The list is reloaded after compressing so it shows the files that remain.
            new Compress(lvArquivos, ref lblNumArq).Execute();
            CarregaDocumentos();
        }

        private void AssinaturaAutomatica(object sender, EventArgs e)
        {
            // Creates the task only when Program.ExisteTarefa does not find it, so a second click
            // just reports it.
            if (Program.ExisteTarefa())
            {
                MessageBox.Show("A tarefa de assinatura automática já existe.", "Assinatura automática");
                return;
            }
            Program.CriaTarefa().Save();
            MessageBox.Show("Tarefa \"Auto Assina\" criada.", "Assinatura automática");
        }

        private void Pesquisar(object sender, EventArgs e)
        {
            // The list is cleared before the profile check, so it stays empty when no profile is
            // selected.
            lvLog.Items.Clear();
            if (!TemPerfil())
                return;
            // Searches by log type (SIGN or ERRO) between the two dates, both taken at midnight.
            // Each row's time is shown as dd/MM/yyyy HH:mm:ss.
            foreach (LogInfo log in new Log().ObterListaDeLogs(LoginAtivo.Id, PerfilAtual.Id, cboTipoLog.Text, dtpInicio.Value.Date, dtpFim.Value.Date))
                lvLog.Items.Add(new ListViewItem(new[] { log.Data.ToString("dd/MM/yyyy HH:mm:ss"), log.Certificado, log.Arquivo, log.Erro }));
        }

        private void CarregaCertificados()
        {
            lvCertificados.Items.Clear();
            // Lists the current user's personal store, opened read-only.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 cert in store.Certificates)
            {
                string ski = "", crl = "";
                foreach (X509Extension extensao in cert.Extensions)
                {
                    try
                    {
                        if (extensao.Oid.Value == "2.5.29.14")
                            ski = new X509SKIExtension(extensao).SKI;
                        else if (extensao.Oid.Value == "2.5.29.31")
                            crl = new X509CrlDistribPointExtension(extensao).CrlDistribPoint;
                    }
                    catch { }
                }
                // Tag keeps the certificate itself for UsarCertificado.
                lvCertificados.Items.Add(new ListViewItem(new[] { cert.Subject, ski, crl }) { Tag = cert });
            }
            store.Close();
        }

        private void UsarCertificado(object sender, EventArgs e)
        {
            ConfigInfo cfg = pgConfig.SelectedObject as ConfigInfo;
            if (lvCertificados.SelectedItems.Count == 0 || !TemPerfil() || cfg == null)
                return;
            // Stores the certificate's simple name in the config, clears TipoCertificado and turns
            // off SelecionaCertificado. It then refreshes the grid and saves at once.
            cfg.NomeCertificado = ((X509Certificate2)lvCertificados.SelectedItems[0].Tag).GetNameInfo(X509NameType.SimpleName, false);
            cfg.TipoCertificado = "";
            cfg.SelecionaCertificado = false;
            pgConfig.Refresh();
            SalvaConfig();
        }

        private void AlterarSenha(object sender, EventArgs e)
        {
            string erro = "";
            // CriticaSenha sets erro when it rejects the password.
            if (!LoginAtivo.CriticaSenha(txtNovaSenha.Text, ref erro))
                MessageBox.Show(erro, "Atenção");
            else
            {
                // The new password goes into LoginAtivo first, and AlterarSenha then writes it
                // from that object.
                LoginAtivo.Senha = txtNovaSenha.Text;
                new Login().AlterarSenha(LoginAtivo);
                txtNovaSenha.Text = "";
                MessageBox.Show("Senha alterada.", "Chave");
            }
        }

        private void ExcluirChave(object sender, EventArgs e)
        {
            // Deletes the active login and ends the application, since the window depends on
            // LoginAtivo.
            new Login().ExcluirUsuario(LoginAtivo);
            Application.Exit();
        }

        /// <summary>
        /// Modal prompt that returns the typed text on OK and "" on cancel or close. The using
        /// block disposes the form after its text has been read.
        /// </summary>
        private static string Pergunta(string titulo, string rotulo)
        {
            using (Form form = new Form { Text = titulo, ClientSize = new Size(300, 90), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false })
            {
                TextBox txt = new TextBox { Location = new Point(12, 30), Width = 276 };
                Button ok = new Button { Text = "OK", Location = new Point(132, 58), DialogResult = DialogResult.OK };
                Button cancelar = new Button { Text = "Cancelar", Location = new Point(213, 58), DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { new Label { Text = rotulo, Location = new Point(12, 9), AutoSize = true }, txt, ok, cancelar });
                form.AcceptButton = ok;
                form.CancelButton = cancelar;
                return form.ShowDialog() == DialogResult.OK ? txt.Text : "";
            }
        }
    }
}
