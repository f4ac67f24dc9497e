// Stand-in for the commercial Docotic.Pdf library (BitMiracle.Docotic, BitMiracle.Docotic.Pdf),
// written from its callers in this repository. LicenseManager refuses every key; the PDF types
// open and save through PDFsharp.
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace BitMiracle.Docotic
{
    public static class LicenseManager
    {
        public static void Reset() { }

        public static void AddLicenseData(string licenseData) => throw new Exception("A chave de licença do Docotic.Pdf é inválida.");
    }
}

namespace BitMiracle.Docotic.Pdf
{
    public enum PdfCompression { None, Flate }

    public enum PdfImageCompression { None, Flate, Jpeg, Other }

    // PDFsharp writes no object streams and saves only the objects reachable from the trailer,
    // so UseObjectStreams, RemoveUnusedObjects and OptimizeIndirectObjects are kept as settings.
    public class PdfSaveOptions
    {
        public PdfCompression Compression { get; set; } = PdfCompression.Flate;
        public bool UseObjectStreams { get; set; }
        public bool RemoveUnusedObjects { get; set; }
        public bool OptimizeIndirectObjects { get; set; }
        public bool WriteWithoutFormatting { get; set; }
    }

    public class PdfDocument : IDisposable
    {
        readonly PdfSharp.Pdf.PdfDocument doc;

        public PdfDocument(string path) { doc = PdfReader.Open(path, PdfDocumentOpenMode.Modify); }

        public PdfSaveOptions SaveOptions { get; } = new PdfSaveOptions();

        public IEnumerable<PdfPage> Pages => doc.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => new PdfPage(p));

        public void RemoveStructureInformation()
        {
            doc.Internals.Catalog.Elements.Remove("/StructTreeRoot");
            doc.Internals.Catalog.Elements.Remove("/MarkInfo");
            foreach (PdfSharp.Pdf.PdfPage p in doc.Pages)
                p.Elements.Remove("/StructParents");
        }

        public void Save(string path)
        {
            doc.Options.NoCompression = SaveOptions.Compression == PdfCompression.None;
            doc.Options.CompressContentStreams = SaveOptions.Compression == PdfCompression.Flate;
            doc.Options.Layout = SaveOptions.WriteWithoutFormatting ? PdfWriterLayout.Compact : PdfWriterLayout.Standard;
            doc.Save(path);
        }

        public void Dispose() { doc.Dispose(); }
    }

    public class PdfPage
    {
        readonly PdfSharp.Pdf.PdfPage page;

        internal PdfPage(PdfSharp.Pdf.PdfPage page) { this.page = page; }

        // The page's image XObjects; the painted size is taken as the image's own size.
        public IEnumerable<PdfPaintedImage> GetPaintedImages()
        {
            var xobjs = page.Resources.Elements.GetDictionary("/XObject");
            if (xobjs == null)
                yield break;
            // This stub lists every image XObject in the page's resources, even one the content
            // never draws. Only entries held by reference are counted. Docotic reports the images
            // the page content actually paints.
            foreach (var item in xobjs.Elements.Values)
                if ((item as PdfReference)?.Value is PdfDictionary d && d.Elements.GetName("/Subtype") == "/Image")
                    yield return new PdfPaintedImage(new PdfImage(d));
        }
    }

    public class PdfPaintedImage
    {
        internal PdfPaintedImage(PdfImage image)
        {
            Image = image;
            Bounds = new PdfRectangle(image.Width, image.Height);
        }

        public PdfImage Image { get; }
        public PdfRectangle Bounds { get; }
    }

    public class PdfRectangle
    {
        public PdfRectangle(double width, double height) { Width = width; Height = height; }

        public double Width { get; }
        public double Height { get; }
    }

    // RecompressWithFlate and Scale leave the image as it is (no re-encoding in this stand-in).
    public class PdfImage
    {
        readonly PdfDictionary d;

        internal PdfImage(PdfDictionary d) { this.d = d; }

        public bool IsMask => d.Elements.GetBoolean("/ImageMask");
        public PdfImage Mask => (d.Elements.GetDictionary("/SMask") ?? d.Elements.GetDictionary("/Mask")) is PdfDictionary m ? new PdfImage(m) : null;
        public int Width => d.Elements.GetInteger("/Width");
        public int Height => d.Elements.GetInteger("/Height");
        public int BitsPerComponent => IsMask ? 1 : d.Elements.GetInteger("/BitsPerComponent");

        public int ComponentCount
        {
            get
            {
                var cs = d.Elements.GetValue("/ColorSpace");
                string nome = cs is PdfArray a ? a.Elements.GetName(0) : cs?.ToString();
                if (nome == "/ICCBased")
                    return ((PdfArray)cs).Elements.GetDictionary(1).Elements.GetInteger("/N");
                return nome == "/DeviceCMYK" ? 4 : nome == "/DeviceRGB" || nome == "/CalRGB" || nome == "/Lab" ? 3 : 1;
            }
        }

        public PdfImageCompression Compression
        {
            get
            {
                string filtro = d.Elements.GetValue("/Filter")?.ToString() ?? "";
                return filtro.Contains("/DCTDecode") ? PdfImageCompression.Jpeg
                    : filtro.Contains("/FlateDecode") ? PdfImageCompression.Flate
                    : filtro == "" ? PdfImageCompression.None : PdfImageCompression.Other;
            }
        }

        public void RecompressWithFlate() { }

        public void Scale(double ratio, PdfImageCompression compression, int quality) { }
    }
}
