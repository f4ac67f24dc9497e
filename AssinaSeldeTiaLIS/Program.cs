/*
 * Entry point of a document-signing tool, driven by its arguments. The first argument picks a
 * login and one or more profiles. The tool then authenticates, loads documents into the shared
 * `listview` and passes them, with a certificate, to the signing dialog. With at most one
 * argument, each selected profile is handled in turn with its pending files. A second argument
 * names a directory or a single file, which is signed under the first selected profile. The static
 * fields carry state between `Main`, `AssinaDocumento` and the certificate loader, so `configInfo`
 * must hold the current profile before a certificate is loaded.
 */
using AssinaSeldeTiaCore;
using AssinaSeldeTiaCore.DAO;
using AssinaSeldeTiaCore.Services;
using AssinaSeldeTiaCore.Util;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace AssinaSeldeTiaLIS
{
    static class Program
    {
        /// <summary>
        /// Holds the PFX password typed in `CarregaCertificadoPreSelecionado`. `AssinaDocumento`
        /// passes it to `frmExecuta` when the certificate is not chosen interactively.
        /// </summary>
        public static string PassCert = "";
        /// <summary>
        /// Is set to false only in "$AUTO$" mode. Alerts then go to the log instead of message
        /// boxes, and the value is also passed to `AutenticaUsuario`.
        /// </summary>
        public static bool bExibeMensagem = true;
        /// <summary>
        /// Is filled by `CarregaArquivos`, `CarregaArquivosPath` or `CarregaArquivo` and then read
        /// by `AssinaDocumento`. The same instance is reused for every profile.
        /// </summary>
        public static ListView listview;
        /// <summary>
        /// Both forms are created once in `Main` and shown again for each profile that is signed.
        /// </summary>
        public static frmAssinaLaudoLIS frmSeleciona;
        public static frmExecutaAssinaturaLIS frmExecuta;
        /// <summary>
        /// `Main` reassigns this for each profile. `CarregaCertificadoPreSelecionado` reads
        /// `IdPerfil` from it.
        /// </summary>
        public static ConfigInfo configInfo;


        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The SecureBlackbox license is registered before any certificate objects are created.
            __Global.SetLicenseKey("<SECUREBLACKBOX_LICENSE_KEY>");

            configInfo = new ConfigInfo();
            AssinaSeldeTiaCore.DAO.LoginInfo loginAtivo = new LoginInfo();
            Login login = new Login();            
            List<LoginInfo> lstLoginInfo = new List<LoginInfo>();
            List<PerfilInfo> lstPerfil = new List<PerfilInfo>();
            Perfil perfil = new Perfil();
            

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            listview = new ListView();
            frmExecuta = new frmExecutaAssinaturaLIS();
            frmSeleciona = new frmAssinaLaudoLIS();

            try
            {
			    //Grava LOG
			    AssinaSeldeTiaCore.Util.LogApp.GravaLogExecucao("Iniciando AssinaSeldeTiaLis", false);

                // `args[0]` selects the login and profiles, and the optional `args[1]` is a path,
                // so a third argument is rejected.
                if (args.Length > 2)
                {
                    ExibeMensagemAlerta("Número de parâmetros inválido!");
                    return;
                }

                // With no arguments, the first stored login is used together with every stored
                // profile.
                if (args.Length == 0)
                {
                    lstLoginInfo = login.ObterListaDeLogin();
                    if (lstLoginInfo.Count == 0)
                    {
                        ExibeMensagemAlerta("Nenhuma chave cadastrada!");
                        return;
                    }
                    loginAtivo = lstLoginInfo[0];
                    lstPerfil = perfil.ObterListaDePerfil();
						  
                }
                else if (args[0] == "$AUTO$")
                {
                    // "$AUTO$" runs silently, and unlike the no-argument case it also rejects an
                    // empty or null profile list.
                    bExibeMensagem = false;
                    lstLoginInfo = login.ObterListaDeLogin();
                    if (lstLoginInfo.Count == 0)
                    {
                        ExibeMensagemAlerta("Nenhuma chave cadastrada!");
                        return;
                    }
                    lstPerfil = perfil.ObterListaDePerfil();
                    if (lstPerfil == null || lstPerfil.Count == 0)
                    {
                        ExibeMensagemAlerta("Nenhuma Perfil cadastrado!");
                        return;
                    }
                    loginAtivo = lstLoginInfo[0];
	                  
						  
                }
                else if (args[0].Contains("$"))
                {
                    // For "ABC$Lab", `sKeyApp` is "ABC" and the profile name is "Lab". Text after
                    // a second '$' is ignored. "$AUTO$" never reaches this branch because it is
                    // matched above.
                    string sKeyApp = args[0].Split('$')[0];
                    string sPerfilEspecifico = args[0].Split('$')[1];
						  
                    loginAtivo = login.ObterLoginPeloChave(sKeyApp);                    
                    PerfilInfo perfilEspecifico = perfil.ObterPerfilPeloNome(sPerfilEspecifico);
					if (perfilEspecifico == null)
					{
						ExibeMensagemAlerta("Perfil '"+sPerfilEspecifico+"'não cadastrado!");
                        return;
					}
					lstPerfil.Add(perfilEspecifico);
	                }
                else
                {
                    // Without a '$', `Split` returns the whole argument, so the key is `args[0]`
                    // itself, and every stored profile is used.
                    string sKeyApp = args[0].Split('$')[0];
                    loginAtivo = login.ObterLoginPeloChave(sKeyApp);
                    lstPerfil = perfil.ObterListaDePerfil();	
                }

                // `ObterLoginPeloChave` returning null for an unknown key ends up here. The modes
                // without a key take the first stored login instead.
                if (loginAtivo == null)
                {
                    ExibeMensagemAlerta("Chave do Cliente inválida/não cadastrada!");
                    return;
                }
					 //Verifica autenticação do login e senha para acesso ao assina/Line.
					 if (!AssinaSeldeTiaCore.DAO.Login.AutenticaUsuario(ref loginAtivo, bExibeMensagem))
					 {
						 // Reached when `AutenticaUsuario` returns false. It receives `loginAtivo`
						 // by `ref` and may replace it.
						 ExibeMensagemAlerta("Erro na autenticação com a SeldeTia!");
						 return;
					 }


                // sem path (assinar os arquivos pendentes de cada perfil)
                if (args.Length < 2)
                {
                    // Each profile gets its own configuration and pending-file list, followed by a
                    // full signing pass. With "key$profile" this is only the named profile.
                    foreach (PerfilInfo p in lstPerfil)
                    {
						      loginAtivo.IdPerfil = p.Id;
                        configInfo = AssinaSeldeTiaCore.DAO.Config.GetConfig(loginAtivo.Id, loginAtivo.IdPerfil);
								CarregaArquivos carregaListview = new CarregaArquivos(loginAtivo, listview);
							   carregaListview.Execute();
								AssinaDocumento(loginAtivo, configInfo, listview);
                    }
                    // Lets queued window messages be processed before the application exits.
                    Application.DoEvents();
                    return;
                }
                

                // With a path argument, only the first selected profile is used. This is the named
                // one in "key$profile" mode.
                loginAtivo.IdPerfil = lstPerfil[0].Id;
                configInfo = AssinaSeldeTiaCore.DAO.Config.GetConfig(loginAtivo.Id, loginAtivo.IdPerfil);
					 

					  //assinar todos os arquivos do diretorio
					 string pathDir = args[1];
					 // A trailing separator decides the mode: "C:\docs\" is read as a directory,
					 // while "C:\docs" is treated as a file and fails the existence check below.
					 if (pathDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
					 {
                     if (!System.IO.Directory.Exists(pathDir))
                         throw new Exception("Caminho '" + pathDir + "' não encontrado!");
 

						  CarregaArquivosPath(pathDir, listview);
					 }
					 else
					 //assinar um arquivo em especifico
					 {
						  FileInfo fInfo = new FileInfo(pathDir);
					     
                     if (!fInfo.Exists)
                         throw new Exception("Arquivo '" + fInfo.FullName + "' não existe!");

                     // The extension is compared in upper case, so "a.pdf" and "a.PDF" both need
                     // `TipoArquivo` 0, and XML needs 1. Any other extension is rejected. These
                     // exceptions are reported by the catch in `Main`.
                     if (fInfo.Extension.ToUpper() == ".PDF")
                     {
                         if (configInfo.TipoArquivo != 0)
                             throw new Exception("Configuração não corresponde a extensão do arquivo!");
                     }
                     else if (fInfo.Extension.ToUpper() == ".XML")
                     {
                         if (configInfo.TipoArquivo != 1)
                             throw new Exception("Configuração não corresponde a extensão do arquivo!");
                     }
                     else
                         throw new Exception("Extensão do arquivo inválida!");
	                  
                        CarregaArquivo(pathDir, listview);
                    }

                // Directory and single-file runs both end in one signing pass over whatever was
                // loaded.
                AssinaDocumento(loginAtivo, configInfo, listview);

                Application.DoEvents();
            }
            catch (Exception ex)
            {
                ExibeMensagemAlerta(ex.Message);
            }
        }

        /// <summary>
        /// Returns early when the list is empty or certificate selection is cancelled. Otherwise it
        /// configures `frmExecuta` with the documents, the login, the configuration and a
        /// certificate, then shows it modally.
        /// </summary>
        private static void AssinaDocumento(LoginInfo loginativo, ConfigInfo configInfo, ListView listview)
        {
            // This empty certificate is replaced only on the pre-selected path. On the interactive
            // path, the certificate comes from `frmSeleciona`.
            TElX509Certificate certificado = new TElX509Certificate(null);

            if (listview.Items.Count == 0)
            {
                ExibeMensagemAlerta("Não existem documentos à assinar.");
                return;
            }

            // Cancelling the selection dialog skips only the current call, so in the profile loop
            // the next profile still runs.
            if (configInfo.SelecionaCertificado)
            {
                if (frmSeleciona.ShowDialog() == DialogResult.Cancel)
                    return;
            }
            else
            {
                // A missing PFX file is caught here, before any password prompt.
                if ((configInfo.TipoCertificado.ToUpper() == "PFX") && (File.Exists(configInfo.NomeCertificado) == false))
                {
                    ExibeMensagemAlerta("Certificado não encontrado!");
                    return;
                }
                certificado = CarregaCertificadoPreSelecionado(configInfo.TipoCertificado, configInfo.NomeCertificado);
            }

            frmExecuta.ListaDocumentos = listview;
            frmExecuta.LoginAtivo = loginativo;
            frmExecuta.Configuracao = configInfo;

            if (configInfo.SelecionaCertificado)
            {
                frmExecuta.CertificadoPFX = frmSeleciona.CertificadoPFX;
                frmExecuta.SenhaCertificadoPFX = frmSeleciona.SenhaCertificadoPFX;
                frmExecuta.Certificado = frmSeleciona.Certificado;
            }
            else
            {
                // For PFX, the file path and the password stored in `PassCert` are passed.
                // Otherwise the path is empty and the store certificate is used.
                frmExecuta.CertificadoPFX = configInfo.TipoCertificado == "PFX" ? configInfo.NomeCertificado : "";
                frmExecuta.SenhaCertificadoPFX = PassCert;
                frmExecuta.Certificado = certificado;

            }
            frmExecuta.ShowDialog();
        }

        /// <summary>
        /// Routes every alert either to a message box or to the execution log, depending on
        /// `bExibeMensagem`.
        /// </summary>
        public static void ExibeMensagemAlerta(string strMensagem)
        {
            if (bExibeMensagem)   
                MessageBox.Show(strMensagem, "Assina SeldeTia - LIS", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else
                AssinaSeldeTiaCore.Util.LogApp.GravaLogExecucao(strMensagem, true);
        }

        /// <summary>
        /// Replaces the list contents with the top-level files of `pathFiles`, rebuilding the
        /// columns first. Every file that is not read-only is listed regardless of its extension.
        /// </summary>
        private static void CarregaArquivosPath(string pathFiles, ListView _listview)
        {
            
            _listview.BeginUpdate();

            _listview.Items.Clear();

            ColunasListView.GetColunas(_listview);

            string[] files = Directory.GetFiles(pathFiles);

            foreach (string file in files)
            {
                FileInfo fInfo = new FileInfo(file);

                // A read-only file is skipped, whatever other attributes it has.
                if ((fInfo.Attributes & FileAttributes.ReadOnly) == 0)
                {
                    ListViewItem item = new ListViewItem();
                    item.Tag = fInfo.FullName;
                    item.ImageIndex = 1;
                    item.Checked = false;
                    item.SubItems.Add(fInfo.Name);
                    // Integer division truncates the size: 1500 bytes shows as "1 KB" and 500
                    // bytes as "0 KB".
                    item.SubItems.Add((fInfo.Length / 1024).ToString("D") + " KB");
                    item.SubItems.Add("Arquivo " + fInfo.Extension.Replace(".", "").ToUpper());
                    item.SubItems.Add(fInfo.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss"));
                    _listview.Items.Add(item);
                }
            }

            // Pairs with `BeginUpdate` so the control redraws once after all items are added.
            _listview.EndUpdate();
        }

        /// <summary>
        /// Checks the destination directory first, then the copy directory. Each must be both set
        /// and existing, and the first failure throws.
        /// </summary>
        private static void ValidaCaminho(ConfigInfo configInfo)
        {
            if (string.IsNullOrEmpty(configInfo.PathDestino))
                throw new Exception("O Diretório Destino não foi configurado!");

            if (!Directory.Exists(configInfo.PathDestino))
                throw new Exception("O Diretório Destino não foi encontrado!\n" + configInfo.PathDestino);

            if (string.IsNullOrEmpty(configInfo.PathCopia))
                throw new Exception("O Diretório de Cópia não foi configurado!");

            if (!Directory.Exists(configInfo.PathCopia))
                throw new Exception("O Diretório de Cópia não foi encontrado!\n" + configInfo.PathCopia);
        }

        /// <summary>
        /// Uses the same item layout as `CarregaArquivosPath`, but for one file. A read-only file
        /// throws here instead of being skipped.
        /// </summary>
        private static void CarregaArquivo(string fileName, ListView _listview)
        {
            _listview.BeginUpdate();

            _listview.Items.Clear();

            ColunasListView.GetColunas(_listview);

            ListViewItem item = new ListViewItem();

            FileInfo fInfo = new FileInfo(fileName);

            if ((fInfo.Attributes & FileAttributes.ReadOnly) != 0)
            {
                throw new Exception("Arquivo somente para Leitura!");
            }

            item.Tag = fInfo.FullName;
            item.ImageIndex = 1;
            item.Checked = false;
            item.SubItems.Add(fInfo.Name);
            item.SubItems.Add((fInfo.Length / 1024).ToString("D") + " KB");
            item.SubItems.Add("Arquivo " + fInfo.Extension.Replace(".", "").ToUpper());
            item.SubItems.Add(fInfo.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss"));
            _listview.Items.Add(item);

            _listview.EndUpdate();
        }

        /// <summary>
        /// For "PFX", asks for the password and loads the certificate file. For other types,
        /// returns the first certificate in the personal store whose CommonName equals `nomeCert`.
        /// If none matches, the empty certificate created below is returned.
        /// </summary>
        private static TElX509Certificate CarregaCertificadoPreSelecionado(string tipoCert, string nomeCert)
        {
            TElWinCertStorage store = new TElWinCertStorage();
            RefreshSystemCertificateList(store);
            TElX509Certificate result = new TElX509Certificate();
            if (tipoCert == "PFX")
            {
                frmRequestPassword formPass = new frmRequestPassword();
                formPass.CommonName = nomeCert;
                // Reads the static `configInfo`, which `Main` has already set for the current
                // profile.
                formPass.Perfil = Perfil.GetNome(Program.configInfo.IdPerfil);

                formPass.ShowDialog();
                if (formPass.DialogResult == DialogResult.Cancel)
                {
                    formPass.Dispose();
                    throw new Exception("A senha do certificado não foi informada!");
                }

                // Is kept in the static field so `AssinaDocumento` can hand it to `frmExecuta`
                // afterwards.
                PassCert = formPass.tbInput.Text;
                formPass.Dispose();

                try
                {
                    result = new TElX509Certificate(null);
                    // A nonzero result is a load error code, which `CertificadoUtils` turns into a
                    // message.
                    int iResult = result.LoadFromFileAuto(nomeCert, PassCert);
                    if (iResult != 0)
                    {
                        throw new Exception(CertificadoUtils.ErroLoadFromFileAuto(iResult));
                    }
                }
                catch (Exception Ex)
                {
                    // The message box appears even in silent mode. The rethrow then reaches the
                    // catch in `Main`.
                    MessageBox.Show(Ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    throw new Exception(Ex.Message);
                }

            }
            else
            {
                for (int i = 0; i < store.Count; i++)
                {
                   
					  // Only the CommonName is compared, so the first matching certificate wins
					  // even if several share that name.
					  if (store.get_Certificates(i).SubjectName.CommonName == nomeCert)
                    {
                        result = store.get_Certificates(i);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Limits the store to the "MY" system store. `EndUpdate` runs in `finally` so the update
        /// state is closed even if `Clear` or `Add` throws.
        /// </summary>
        private static void RefreshSystemCertificateList(TElWinCertStorage SystemStore)
        {

            SystemStore.SystemStores.BeginUpdate();
            try
            {
                SystemStore.SystemStores.Clear();
                SystemStore.SystemStores.Add("MY");
            }
            finally
            {
                SystemStore.SystemStores.EndUpdate();
            }

        }

    }
}
