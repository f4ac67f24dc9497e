/*
 * Rebuilds a ListView's six column headers with fixed widths and alignment: a blank 26-pixel first
 * column, then Nome, Tamanho, Tipo, Data and Tipo Diretorio.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AssinaSeldeTiaCore.Services
{
    public class ColunasListView
    {
        public static void GetColunas(ListView listview)
        {
            ColumnHeader cabecalhoSem = new ColumnHeader();
            cabecalhoSem.Text = "";
            cabecalhoSem.Width = 26;
            cabecalhoSem.TextAlign = HorizontalAlignment.Center;

            ColumnHeader cabecalhonome = new ColumnHeader();
            cabecalhonome.Text = "Nome";
            cabecalhonome.Width = 400;

            ColumnHeader cabecalhotamanho = new ColumnHeader();
            cabecalhotamanho.Text = "Tamanho";
            cabecalhotamanho.TextAlign = HorizontalAlignment.Right;
            cabecalhotamanho.Width = 100;

            ColumnHeader cabecalhotipo = new ColumnHeader();
            cabecalhotipo.Text = "Tipo";
            cabecalhotipo.TextAlign = HorizontalAlignment.Left;
            cabecalhotipo.Width = 140;

            ColumnHeader cabecalhodata = new ColumnHeader();
            cabecalhodata.Text = "Data";
            cabecalhodata.TextAlign = HorizontalAlignment.Center;
            cabecalhodata.Width = 140;

            ColumnHeader cabecalho = new ColumnHeader();
            cabecalho.Text = "Tipo Diretorio";
            cabecalho.TextAlign = HorizontalAlignment.Center;
            cabecalho.Width = 140;

            // The existing columns are cleared first, so repeated calls, such as one per
            // CarregaArquivos.Execute, replace the headers instead of adding six more.
            listview.Tag = "";
            listview.Columns.Clear();
            // The array order sets the column order, which lines up with the item text plus the
            // five subitems that CarregaArquivos adds.
            listview.Columns.AddRange(new ColumnHeader[] { cabecalhoSem, cabecalhonome, cabecalhotamanho, cabecalhotipo, cabecalhodata, cabecalho });
        }
    }
}
