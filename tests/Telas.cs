using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AssinaSeldeTiaTests
{
    /// <summary>
    /// Drives the programs' forms as a user would. A timer closes each message box that opens,
    /// keeping its text (Mono's box keeps it in msgbox_text), and otherwise posts the next step to
    /// the form, so that a box or dialog the step opens does not hold the timer. With no step
    /// left the form is closed, so a broken job fails its asserts instead of waiting.
    /// </summary>
    internal static class Telas
    {
        public static List<string> Caixas(Action acao, Form form = null, params Action[] passos)
        {
            var caixas = new List<string>();
            var fila = new Queue<Action>(passos);
            Exception erro = null;
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                var caixa = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (caixa != null)
                {
                    caixas.Add((string)caixa.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(caixa));
                    caixa.Close();
                }
                else if (form != null && fila.Count > 0)
                {
                    Action passo = fila.Dequeue();
                    form.BeginInvoke(new Action(() =>
                    {
                        try { passo(); }
                        catch (Exception ex) { erro = ex; form.Close(); }
                    }));
                }
                else if (form != null && form.Visible)
                    form.Close();
            };
            timer.Start();
            try { acao(); }
            finally { timer.Dispose(); }
            if (erro != null)
                throw new Exception("Passo: " + erro.Message, erro);
            return caixas;
        }

        public static List<string> Mostra(Form form, params Action[] passos) => Caixas(() => form.ShowDialog(), form, passos);

        public static T Campo<T>(object objeto, string nome) =>
            (T)objeto.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objeto);

        /// <summary>
        /// Clicks the button with this caption, first showing the tab that holds it.
        /// </summary>
        public static void Clica(Control raiz, string texto)
        {
            Button botao = Todos(raiz).OfType<Button>().First(b => b.Text == texto);
            for (Control pai = botao.Parent; pai != null; pai = pai.Parent)
                if (pai is TabPage aba)
                    ((TabControl)aba.Parent).SelectedTab = aba;
            botao.PerformClick();
        }

        private static IEnumerable<Control> Todos(Control raiz) =>
            raiz.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));
    }
}
