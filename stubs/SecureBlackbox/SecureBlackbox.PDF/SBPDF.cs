// Stand-in for SecureBlackbox.PDF (SBPDF, SBPDFSecurity): PDF documents and their signatures (PDFsharp opens, draws and signs; BouncyCastle makes the CMS), written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;
using SBX509;

namespace SBPDF
{
    public static class __Global
    {
        public static void Initialize() { }
    }

    public enum TSBPDFWidgetBackgroundStyle { pbsDefault, pbsNoBackground, pbsCustom }

    public class TElPDFSecurityHandler : SBUtils.TSBComponentBase
    {
        internal virtual string SubFilter => "/adbe.pkcs7.detached";
        internal virtual byte[] Assina(byte[] dados, DateTime hora) => throw new Exception("Manipulador de segurança não assina documentos.");
    }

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
        public DateTime SigningTime { get; set; } = DateTime.UtcNow;
        public bool Invisible { get; set; } = true;
        public int SignatureType { get; set; }
        public int Page { get; set; }
        public TElPDFSignatureWidgetProps WidgetProps { get; } = new TElPDFSignatureWidgetProps();
    }

    /// <summary>
    /// Signs one TElPDFSignature through PDFsharp's signature handler, which writes the /Sig
    /// dictionary and the widget; the appearance callback (the one hook between building the
    /// dictionary and writing it) completes the dictionary with /M, /Name, /SubFilter and, for a
    /// certifying signature, DocMDP. PDFsharp calls it for no zero-size widget, so an invisible
    /// signature gets a 1.5pt widget whose /Rect is blanked to zero, same length, before hashing.
    /// </summary>
    class AssinaturaPdf : IDigitalSigner, IAnnotationAppearanceHandler
    {
        const string RetInvisivel = "/Rect[0 0 1.5 1.5]", RetZero = "/Rect[0 0 0   0  ]";
        readonly TElPDFSignature S;
        readonly PdfDocument _doc;
        readonly MemoryStream _saida;

        internal AssinaturaPdf(TElPDFSignature s, PdfDocument doc, MemoryStream saida)
        {
            S = s;
            _doc = doc;
            _saida = saida;
            var w = s.WidgetProps;
            int pagina = s.Page;
            double larg = w.Width > 0 ? w.Width : 200, alt = w.Height > 0 ? w.Height : 60;
            if (w.AutoSize)
                using (var m = XGraphics.CreateMeasureContext(new XSize(larg, alt), XGraphicsUnit.Point, XPageDirection.Downwards))
                    foreach (var t in w.CustomText)
                        larg = Math.Max(larg, t.X + 5 + m.MeasureString(t.Text ?? "", FonteTexto(t)).Width);
            var ret = new XRect(0, 0, 1.5, 1.5);
            if (!s.Invisible)
            {
                ret = w.AutoPos ? new XRect(doc.Pages[pagina].Width.Point - larg - 20, 20, larg, alt) : new XRect(w.OffsetX, w.OffsetY, larg, alt);
                if (w.ShowOnAllPages)
                    for (int i = 0; i < doc.PageCount; i++)
                        if (i != pagina)
                            using (var gfx = XGraphics.FromPdfPage(doc.Pages[i], XGraphicsPdfPageOptions.Append))
                            {
                                gfx.TranslateTransform(ret.X, doc.Pages[i].Height.Point - ret.Y - alt);
                                Desenha(gfx, larg, alt);
                            }
            }
            DigitalSignatureHandler.ForDocument(doc, this, new DigitalSignatureOptions
            {
                PageIndex = pagina, Rectangle = ret, Reason = s.Reason, Location = s.Location, AppearanceHandler = this
            });
        }

        void IAnnotationAppearanceHandler.DrawAppearance(XGraphics gfx, XRect rect)
        {
            var sig = _doc.Internals.GetAllObjects().OfType<PdfSignature2>().Last();
            sig.Elements["/M"] = new PdfDate(S.SigningTime.ToLocalTime());
            sig.Elements["/Name"] = new PdfString(S.AuthorName, PdfStringEncoding.Unicode);
            sig.Elements["/SubFilter"] = new PdfName(S.Handler.SubFilter);
            if (S.SignatureType == 2)
            {
                var param = new PdfDictionary(_doc);
                param.Elements["/Type"] = new PdfName("/TransformParams");
                param.Elements["/P"] = new PdfInteger(2);
                param.Elements["/V"] = new PdfName("/1.2");
                var refe = new PdfDictionary(_doc);
                refe.Elements["/Type"] = new PdfName("/SigRef");
                refe.Elements["/TransformMethod"] = new PdfName("/DocMDP");
                refe.Elements["/TransformParams"] = param;
                sig.Elements["/Reference"] = new PdfArray(_doc, refe);
                var perms = new PdfDictionary(_doc);
                perms.Elements["/DocMDP"] = sig.Reference;
                _doc.Internals.Catalog.Elements["/Perms"] = perms;
            }
            if (!S.Invisible)
                Desenha(gfx, rect.Width, rect.Height);
        }

        /// <summary>
        /// The box: SignerCaption on top, then (unless HideDefaultText) reason, location and
        /// signing time; CustomText lines at X from the left and Y from the bottom of the box
        /// (AutoSize widens the box to the longest of them).
        /// </summary>
        void Desenha(XGraphics gfx, double larg, double alt)
        {
            var w = S.WidgetProps;
            XFont Fonte(double tam, double padrao, bool negrito = false) =>
                new XFont(Familia, !w.AutoFontSize && tam > 0 ? tam : padrao, negrito ? XFontStyleEx.Bold : XFontStyleEx.Regular);
            if (w.BackgroundStyle != TSBPDFWidgetBackgroundStyle.pbsNoBackground)
                gfx.DrawRectangle(XBrushes.WhiteSmoke, 0, 0, larg, alt);
            gfx.DrawRectangle(new XPen(XColors.DarkBlue, 0.8), 0.4, 0.4, larg - 0.8, alt - 0.8);
            var titulo = Fonte(w.TitleFontSize, 9, true);
            double y = 3 + titulo.Size;
            gfx.DrawString(w.SignerCaption == "" ? S.AuthorName : w.SignerCaption, titulo, XBrushes.Black, 5, y);
            if (!w.HideDefaultText)
            {
                foreach (var (rotulo, texto) in new[] { ("Motivo: ", S.Reason), ("Local: ", S.Location) })
                {
                    if (string.IsNullOrEmpty(texto)) continue;
                    var fr = Fonte(w.SectionTitleFontSize, 7, true);
                    y += fr.Size + 2;
                    gfx.DrawString(rotulo, fr, XBrushes.Black, 5, y);
                    gfx.DrawString(texto, Fonte(w.SectionTextFontSize, 7), XBrushes.Black, 5 + gfx.MeasureString(rotulo, fr).Width, y);
                }
                var fd = Fonte(w.TimestampFontSize, 7);
                gfx.DrawString("Data: " + S.SigningTime.ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss"), fd, XBrushes.Black, 5, y + fd.Size + 2);
            }
            foreach (var t in w.CustomText)
                gfx.DrawString(t.Text ?? "", FonteTexto(t), XBrushes.Black, t.X, alt - t.Y);
        }

        string Familia => S.WidgetProps.Fonts.LastOrDefault()?.BaseFont ?? "Helvetica";

        XFont FonteTexto(TElPDFCustomText t) => new XFont(Familia, t.FontSize > 0 ? t.FontSize : 8);

        string IDigitalSigner.CertificateName => S.AuthorName;

        Task<int> IDigitalSigner.GetSignatureSizeAsync() => Task.FromResult(16384);

        Task<byte[]> IDigitalSigner.GetSignatureAsync(Stream stream)
        {
            if (S.Invisible)
            {
                var latin1 = Encoding.GetEncoding(28591);
                int i = latin1.GetString(_saida.GetBuffer(), 0, (int)_saida.Length).LastIndexOf(RetInvisivel, StringComparison.Ordinal);
                latin1.GetBytes(RetZero).CopyTo(_saida.GetBuffer(), i);
            }
            var dados = new byte[stream.Length];
            stream.Position = 0;
            for (int lidos = 0, n; lidos < dados.Length && (n = stream.Read(dados, lidos, dados.Length - lidos)) > 0; lidos += n) { }
            return Task.FromResult(S.Handler.Assina(dados, S.SigningTime));
        }
    }

    public class TElPDFDocument : SBUtils.TSBComponentBase
    {
        readonly List<TElPDFSignature> _assinaturas = new List<TElPDFSignature>();
        PdfDocument _doc;
        Stream _stream;

        static TElPDFDocument()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FontesDejaVu();
        }

        /// <summary>
        /// This stub never reads OwnActivatedSecurityHandlers; in SecureBlackbox it says whether
        /// the document owns, and frees, the security handlers it activates.
        /// </summary>
        public bool OwnActivatedSecurityHandlers { get; set; }
        public bool Encrypted { get; private set; }
        public int PageInfoCount => _doc?.PageCount ?? 0;

        public void Open(Stream stream)
        {
            _stream = stream;
            try
            {
                _doc = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException) when (Contem(stream, "/Encrypt"))
            {
                Encrypted = true;
            }
        }

        static bool Contem(Stream stream, string texto)
        {
            var ms = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(ms);
            return Encoding.ASCII.GetString(ms.ToArray()).Contains(texto);
        }

        public int AddSignature()
        {
            _assinaturas.Add(new TElPDFSignature());
            return _assinaturas.Count - 1;
        }

        public TElPDFSignature get_Signatures(int index) => _assinaturas[index];

        /// <summary>
        /// Saving signs (PDFsharp signs one signature per save: the last one added) and writes
        /// the whole document back over the stream it was opened from.
        /// </summary>
        public void Close(bool save)
        {
            if (save && _doc != null)
            {
                var ms = new MemoryStream();
                if (_assinaturas.Count > 0) new AssinaturaPdf(_assinaturas.Last(), _doc, ms);
                _doc.Save(ms, false);
                _stream.SetLength(0);
                ms.WriteTo(_stream);
                _stream.Flush();
            }
            _doc = null;
        }
    }

    class FontesDejaVu : IFontResolver
    {
        /// <summary>
        /// The requested family, bold aside, and italic are ignored here, so whatever BaseFont a
        /// widget names is drawn in DejaVu Sans. In SecureBlackbox, BaseFont picks the font the
        /// appearance uses.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) =>
            new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
    }
}

namespace SBPDFSecurity
{
    public static class __Global
    {
        public static void Initialize() { }
    }

    /// <summary>
    /// Signs with the first certificate of CertStorage that has a private key: a detached
    /// CMS over the HashAlgorithm digest with signing-certificate-v2 and every certificate of the storage.
    /// </summary>
    public class TElPDFPublicKeySecurityHandler : SBPDF.TElPDFSecurityHandler
    {
        public SBCustomCertStorage.TElCustomCertStorage CertStorage { get; set; }
        public int HashAlgorithm { get; set; } = 0x7101;
        public string CustomName { get; set; } = "";

        internal TElX509Certificate Certificado()
        {
            for (int i = 0; i < (CertStorage?.Count ?? 0); i++)
                if (CertStorage.get_Certificates(i).PrivateKeyExists)
                    return CertStorage.get_Certificates(i);
            throw new Exception("Nenhum certificado com chave privada para assinar o documento.");
        }

        internal override byte[] Assina(byte[] dados, DateTime hora) => GeraCms(dados, hora, Certificado()).GetEncoded("DER");

        internal CmsSignedData GeraCms(byte[] dados, DateTime hora, TElX509Certificate cert)
        {
            var hashCert = DigestUtilities.CalculateDigest("SHA-256", cert.BcCertificate.GetEncoded());
            var atributos = new Asn1EncodableVector
            {
                new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAASigningCertificateV2,
                    new DerSet(new SigningCertificateV2(new[] { new EssCertIDv2(hashCert) }))),
                new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Time(hora)))
            };
            var gerador = new CmsSignedDataGenerator();
            gerador.AddSigner(cert.BcPrivateKey, cert.BcCertificate, DigestUtilities.GetObjectIdentifier(SBConstants.__Global.NomeDigest(HashAlgorithm)).Id,
                new DefaultSignedAttributeTableGenerator(new AttributeTable(atributos)), null);
            var certs = Enumerable.Range(0, CertStorage.Count).Select(i => CertStorage.get_Certificates(i).BcCertificate).Where(c => c != null).ToList();
            gerador.AddCertificates(CollectionUtilities.CreateStore(certs));
            return gerador.Generate(new CmsProcessableByteArray(dados), false);
        }
    }
}
