/*
 * An ApplicationException subclass with no members of its own; both constructors forward to the
 * base, with or without a message.
 */
using System;

namespace AssinaSeldeTiaCore.Util
{
    public class CampoObrigatorioException : ApplicationException
    {
        #region Construtores
        public CampoObrigatorioException()
            : base()
        {
        }
        public CampoObrigatorioException(string message)
            : base(message)
        {
        }

        #endregion
    }
}
