/*
 * Shrinks PDF files listed in a ListView, replacing each file on disk only when the result is
 * smaller. Execute moves each original into a temporary folder, and CompressWithDocotic writes the
 * compressed copy back to the original path. If that output is missing or larger, the original is
 * copied back. A failure on one file is swallowed and the loop goes on with the next. The status
 * label is updated per file, and the temporary folder is removed at the end.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BitMiracle.Docotic.Pdf;
using System.IO;

namespace AssinaSeldeTiaCore
{
    public class Compress
    {
        /// <summary>
        /// License data registered with the PDF library at the start of every Execute.
        /// </summary>
        public const string LICENSE_NUMBER = "DOCOTIC-LICENSE-KEY-PLACEHOLDER";

        ListView listview;
        Label lblStatus;
        bool bVerifyIsChecked;

        /// <summary>
        /// Temporary folder under the current directory, fixed when the object is built; both
        /// Execute and its cleanup use it.
        /// </summary>
        String TempPath = Path.Combine(Environment.CurrentDirectory, "$$$COMPRESSPDF");

        /// <summary>
        /// With verifyChecked true only checked rows are processed; with false every row is.
        /// </summary>
        public Compress(ListView listview, ref Label lblStatus, Boolean verifyChecked = true)
        {
            this.listview = listview;
            this.lblStatus = lblStatus;
            this.bVerifyIsChecked = verifyChecked;
        }

        public void Execute()
        {
            try
            {
                // The license is reset and added again on each run.
                BitMiracle.Docotic.LicenseManager.Reset();
                BitMiracle.Docotic.LicenseManager.AddLicenseData(LICENSE_NUMBER);


                DirectoryInfo oDirInfo;
                oDirInfo = new DirectoryInfo(TempPath);
                if (!oDirInfo.Exists)
                    oDirInfo.Create();

                foreach (ListViewItem item in this.listview.Items)
                {
                    if (bVerifyIsChecked && !item.Checked)
                        continue;

                    // Tag holds the full path of the PDF, and the second column its file name,
                    // which is reused as the name inside the temporary folder.
                    String nomeArquivo = item.Tag.ToString();
                    String pathArquivo = Path.Combine(TempPath, item.SubItems[1].Text);
                    try
                    {
                        if (File.Exists(pathArquivo))
                            File.Delete(pathArquivo);

                        // The original leaves its path here, so the compressed output can be
                        // written to that same path.
                        File.Move(nomeArquivo, pathArquivo);

                        this.lblStatus.Text = "Compactando arquivo " + item.SubItems[1].Text + "...";

                        CompressWithDocotic(pathArquivo, nomeArquivo);

                        // Keeps the smaller file; for example, a 1 MB original that compresses to
                        // 1.2 MB is copied back over the output, and a missing output is restored
                        // the same way.
                        if (!File.Exists(nomeArquivo) || new FileInfo(nomeArquivo).Length > new FileInfo(pathArquivo).Length )
                        {
                            if (File.Exists(nomeArquivo))
                                File.Delete(nomeArquivo);
                            File.Copy(pathArquivo, nomeArquivo);
                        }
                        File.Delete(pathArquivo);

                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                try
                {
                    // Non-recursive delete: the attempt fails while any file is left in the
                    // folder, and that failure is ignored.
                    Directory.Delete(TempPath);
                }
                catch { };
            }
        }

        private void CompressWithDocotic(String originalFile, String compressedFile)
        {
            // Any failure is swallowed and a partly written output removed; Execute then restores
            // the original when no output file exists.
            try
            {
                using (PdfDocument pdf = new PdfDocument(originalFile))
                {
                    foreach (PdfPage page in pdf.Pages)
                    {
                        // JPEG quality used when an image is recompressed.
                        var quality = 40;

                        foreach (var pIm in page.GetPaintedImages())
                        {
                            PdfImage image = pIm.Image;
                            // Masks, images that have a mask, and images under 8 pixels on either
                            // side are left unchanged.
                            if (image.IsMask || (image.Mask != null) || image.Width < 8 || image.Height < 8)
                                continue;
                           
                            // Painted size on the page, kept at least 1; for example, a
                            // 2000-pixel-wide image painted 500 units wide satisfies 500 < 2000
                            // and is recompressed as JPEG at quality 40.
                            int dpiWidth = Math.Max(1, (int)pIm.Bounds.Width);
                            int dpiHeight = Math.Max(1, (int)pIm.Bounds.Height);

                            // One-component, one-bit images not already Flate-encoded are
                            // recompressed with Flate rather than JPEG.
                            if (image.ComponentCount == 1 && image.BitsPerComponent == 1 && image.Compression != PdfImageCompression.Flate)
                            {
                                image.RecompressWithFlate();
                            }
                            else if (dpiWidth < image.Width || dpiHeight < image.Height)
                            {
                                image.Scale(1.0, PdfImageCompression.Jpeg, quality);
                            }
                        }
                    }
                    // Flate streams, object streams and removal of unused objects and structure
                    // information all cut size before saving to the output path.
                    pdf.SaveOptions.Compression = PdfCompression.Flate;
                    pdf.SaveOptions.UseObjectStreams = true;
                    pdf.SaveOptions.RemoveUnusedObjects = true;
                    pdf.SaveOptions.OptimizeIndirectObjects = true;
                    pdf.SaveOptions.WriteWithoutFormatting = true;
                    pdf.RemoveStructureInformation();
                    pdf.Save(compressedFile);
                }
            }
            catch
            {
                File.Delete(compressedFile);
            }
        }
    }
}
