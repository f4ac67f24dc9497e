using System;

namespace AssinaSeldeTiaCore.Util
{
    /// <summary>
    /// Converts values read from the database; DBNull, null and empty text give 0, "", false or
    /// DateTime.MinValue.
    /// </summary>
    public class Conversor
    {
        public static int ConverterParaInteiro(object valor)
        {
            string texto = ConverterParaString(valor).Trim();
            return texto == "" ? 0 : Convert.ToInt32(texto);
        }

        public static string ConverterParaString(object valor)
        {
            return (valor == null || valor == DBNull.Value) ? "" : valor.ToString();
        }

        /// <summary>
        /// Accepts a bool, "True"/"False" text or a number, where anything but 0 is true.
        /// </summary>
        public static bool ConverterParaBoolean(object valor)
        {
            string texto = ConverterParaString(valor).Trim();
            bool resultado;
            if (bool.TryParse(texto, out resultado))
                return resultado;
            return ConverterParaInteiro(texto) != 0;
        }

        public static DateTime ConverterParaData(object valor)
        {
            string texto = ConverterParaString(valor).Trim();
            return texto == "" ? DateTime.MinValue : Convert.ToDateTime(texto);
        }
    }
}
