// Stand-in for SecureBlackbox.PDF (SBPDF, SBPDFSecurity): PDF documents and their signatures, written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;

namespace SBPDF
{
    public static class __Global
    {
        public static void Initialize() { }
    }

    public enum TSBPDFWidgetBackgroundStyle { pbsDefault, pbsNoBackground, pbsCustom }

    public class TElPDFSecurityHandler : SBUtils.TSBComponentBase { }

    public class TElPDFSimpleFont
    {
        public string BaseFont { get; set; } = "";
    }

    public class TElPDFCustomText
    {
        public string Text;
        public double X, Y, FontSize;
    }

    public class TElPDFCustomTextCollection : List<TElPDFCustomText>
    {
        public void Add(string text, double x, double y, double fontSize) =>
            Add(new TElPDFCustomText { Text = text, X = x, Y = y, FontSize = fontSize });
    }

    public class TElPDFSignatureWidgetProps
    {
        public TSBPDFWidgetBackgroundStyle BackgroundStyle { get; set; }
        public bool AutoSize { get; set; } = true;
        public bool AutoPos { get; set; } = true;
        public bool AutoFontSize { get; set; } = true;
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double TimestampFontSize { get; set; }
        public double TitleFontSize { get; set; }
        public double SectionTitleFontSize { get; set; }
        public double SectionTextFontSize { get; set; }
        public bool HideDefaultText { get; set; }
        public string SignerCaption { get; set; } = "";
        public bool ShowOnAllPages { get; set; }
        public TElPDFCustomTextCollection CustomText { get; } = new TElPDFCustomTextCollection();
        public List<TElPDFSimpleFont> Fonts { get; } = new List<TElPDFSimpleFont>();
        public void AddFont(TElPDFSimpleFont font) => Fonts.Add(font);
    }

    public class TElPDFSignature
    {
        public TElPDFSecurityHandler Handler { get; set; }
        public string AuthorName { get; set; } = "";
        public string Reason { get; set; } = "";
        public string Location { get; set; } = "";
        public DateTime SigningTime { get; set; }
        public bool Invisible { get; set; } = true;
        public int SignatureType { get; set; }
        public int Page { get; set; }
        public TElPDFSignatureWidgetProps WidgetProps { get; } = new TElPDFSignatureWidgetProps();
    }

    public class TElPDFDocument : SBUtils.TSBComponentBase
    {
        public bool OwnActivatedSecurityHandlers { get; set; }
        public bool Encrypted => throw new NotImplementedException();
        public int PageInfoCount => throw new NotImplementedException();
        public void Open(Stream stream) => throw new NotImplementedException();
        public int AddSignature() => throw new NotImplementedException();
        public TElPDFSignature get_Signatures(int index) => throw new NotImplementedException();
        public void Close(bool save) => throw new NotImplementedException();
    }
}

namespace SBPDFSecurity
{
    public static class __Global
    {
        public static void Initialize() { }
    }

    public class TElPDFPublicKeySecurityHandler : SBPDF.TElPDFSecurityHandler
    {
        public SBCustomCertStorage.TElCustomCertStorage CertStorage { get; set; }
        public int HashAlgorithm { get; set; } = 0x7101;
        public string CustomName { get; set; } = "";
    }
}
