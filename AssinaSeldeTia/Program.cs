/*
 * Main runs the startup checks behind a splash screen, then InicializaAplicacao decides whether
 * the main form opens. The checks run in a fixed order: the current culture must be pt-BR with a
 * dd/MM/yyyy short date, the SLAssina.sqlite file must exist in the application folder, and a
 * pending one-time database update runs if it is flagged. After that, a first user is created when
 * no login exists, and the main form's message loop starts only after a successful login.
 * ExisteTarefa and CriaTarefa use the TaskScheduler library on the local machine to look for, or
 * build, the "Auto Assina" task that starts AssinaSeldeTiaLis.exe.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AssinaSeldeTiaCore;
using TaskScheduler;
using System.IO;
using AssinaSeldeTiaCore.DAO;
using System.Threading;
using System.Globalization;

namespace AssinaSeldeTia
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Turning this off lets code on other threads touch controls without WinForms
                // raising InvalidOperationException.
                Control.CheckForIllegalCrossThreadCalls = false;

                frmSplash.ShowSplashScreen();
                Application.DoEvents();

                frmSplash.SetStatus("Verificando configurações...");
                //testa as configurações regionais
                if (System.Globalization.CultureInfo.CurrentCulture.Name != "pt-BR")
                {
                    MessageBox.Show("Configurações Regionais de Idioma invalido, use \"Português(Brasil)\"", "Atenção");
                    return;
                }
                CultureInfo cultura = new CultureInfo("pt-BR", true);
                // With useUserOverride set to true, the pattern read here includes the user's own
                // changes to the pt-BR settings, so a customised short date is rejected.
                if (cultura.DateTimeFormat.ShortDatePattern != "dd/MM/yyyy")
                {
                    MessageBox.Show("Configurações Regionais de Data invalida, use \"dd/MM/yyyy\"", "Atenção");
                    return;
                }


                Thread.Sleep(500);

                frmSplash.SetStatus("Carregando arquivos...");


                //caso aconteça algum erro fecha a aplicação
                if (InicializaDB() == false)
                {
                    // Returning from Main ends the process; InicializaDB has already shown the
                    // reason.
                    return;
                }



                frmSplash.SetStatus("Verificando base de dados...");
                // VerificaDB rethrows any failure, so a failed update falls into the catch below
                // and the login is never shown.
                VerificaDB();
                System.Threading.Thread.Sleep(500);

                frmSplash.SetStatus("Pronto!");
                
                InicializaAplicacao();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Erro");
            }
        }

        public static void InicializaAplicacao()
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                frmSplash.CloseForm();

                Login login = new Login();
                List<LoginInfo> logins = login.ObterListaDeLogin();
                // With no logins stored, a user must be created first; cancelling that dialog ends
                // startup.
                if (logins.Count == 0)
                {
                    frmNovoUsu novousu = new frmNovoUsu();
                    novousu.Focus();
                    novousu.ShowDialog();
                    if (novousu.DialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                frmAcesso acesso = new frmAcesso();
                acesso.Focus();
                acesso.ShowDialog();
                
                // Application.Run starts the message loop only here, with the single frmPrincipal
                // instance, so the application lives as long as that form.
                if (acesso.autenticado)
                {

                    Application.Run(frmPrincipal.GetInstance());
                }
                else
                {
                    Application.Exit();
                }

            }
            catch (Exception e) 
            {
                MessageBox.Show(e.TargetSite + " - " +e.Message,"Erro Inicializando Aplicação");
                Application.Exit();
            }
        }

        public static bool InicializaDB()
        {
            try
            {
                // The file name is appended directly to the application path, so that path must
                // already end with a directory separator.
                if (System.IO.File.Exists(Configuracoes.PegaCaminhoApp() + "SLAssina.sqlite") == false)
                {
                    MessageBox.Show("O arquivo de banco de dados não foi encontrado. A aplicação não pode ser iniciada!");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Erro InicializaDB");
                return false;
            }
        }

        public static void VerificaDB()
        {
            try
            {
                // The "S" flag requests a one-time update. AtualizaBase resets it to "N" only on
                // success, so a failed update is tried again on the next start.
                if (Configuracoes.PegaVerificaBase() == "S")
                {
                    Configuracoes.AtualizaBase();
                }
            }
            catch (Exception e)
            {
                // Errors are passed up to Main, which shows them and stops startup.
                throw e;
            }
        }

        public static bool ExisteTarefa()
        {
            string os = Environment.OSVersion.ToString();
            bool rst = false;
            // On Windows NT 4.0 no query is made and the method reports that no task exists.
            if (os.IndexOf("Microsoft Windows NT 4.0") >= 0)
            {
                return rst;
            }
            // "\\" plus the machine name targets the local computer's scheduler.
            ScheduledTasks st = new ScheduledTasks("\\\\" + Environment.MachineName);
            try
            {
                string[] taskNames = st.GetTaskNames();
                foreach (string sTaskName in taskNames)
                {
                    // The task created as "Auto Assina" by CriaTarefa is listed under its job file
                    // name, hence the ".job" suffix.
                    if (sTaskName.Trim() == "Auto Assina.job")
                        rst = true;
                }
                
                return rst;
            }
            catch (Exception)
            {
                // Any failure while listing tasks returns whatever was found so far, which is
                // false unless a match came first.
                return rst;
            }
                finally
            {
                // Dispose the instance of the ScheduledTasks object to clean
                //  up the COM resources and pointers.
                st.Dispose();
            }
        }

        public static Task CriaTarefa()
        {
            string caminho = Configuracoes.PegaCaminhoApp();
            string os = Environment.OSVersion.ToString();
            ScheduledTasks st = new ScheduledTasks("\\\\" + Environment.MachineName);
            Task t = st.CreateTask("Auto Assina");
            st.Dispose();
            // On NT 4.0 the task is returned with none of its program, parameters or folder set.
            if (os.IndexOf("Microsoft Windows NT 4.0") < 0)
            {
                t.Priority = System.Diagnostics.ProcessPriorityClass.High;
                t.ApplicationName = caminho + "AssinaSeldeTiaLis.exe";
                // "$AUTO$" is passed to AssinaSeldeTiaLis.exe when the task starts it.
                t.Parameters = "$AUTO$";
                t.WorkingDirectory = caminho;
                t.Comment = "AssinaSeldeTia Automatico SeldeTia";
                t.Creator = "ASSINA SELDETIA";
            }
            return t;
        }
    }
}
