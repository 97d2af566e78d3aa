// Stand-in for the PdfFileWriter library: only the members the program calls. A PdfPrintDocument
// runs its PrintPage handlers on bitmaps instead of a printer (so no printer is needed), each page
// becomes a JPEG image, and PdfDocument.CreateFile writes those images as the pages of a real
// PDF file with PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;

namespace PdfFileWriter
{
    public enum PaperType { Letter, Legal, A3, A4, A5 }
    public enum UnitOfMeasure { Point, Inch, cm, mm, m }
    public enum SaveImageAs { Jpeg, IndexedImage, GrayImage, BWImage }

    public class PdfDocument
    {
        internal readonly SizeF PageSizeInch;
        internal readonly double UnitInInch;
        private readonly string _fileName;
        /// <summary>Each page: a JPEG image and where it goes on the page, in inches.</summary>
        internal readonly List<KeyValuePair<byte[], RectangleF>> Pages = new List<KeyValuePair<byte[], RectangleF>>();

        public PdfDocument(PaperType paper, bool landscape, UnitOfMeasure unit, string fileName)
        {
            SizeF size;
            switch (paper)
            {
                case PaperType.Legal: size = new SizeF(8.5f, 14f); break;
                case PaperType.A3: size = new SizeF(297 / 25.4f, 420 / 25.4f); break;
                case PaperType.A4: size = new SizeF(210 / 25.4f, 297 / 25.4f); break;
                case PaperType.A5: size = new SizeF(148 / 25.4f, 210 / 25.4f); break;
                default: size = new SizeF(8.5f, 11f); break;
            }
            PageSizeInch = landscape ? new SizeF(size.Height, size.Width) : size;
            switch (unit)
            {
                case UnitOfMeasure.Point: UnitInInch = 1 / 72.0; break;
                case UnitOfMeasure.cm: UnitInInch = 1 / 2.54; break;
                case UnitOfMeasure.mm: UnitInInch = 1 / 25.4; break;
                case UnitOfMeasure.m: UnitInInch = 100 / 2.54; break;
                default: UnitInInch = 1; break;
            }
            _fileName = fileName;
        }

        /// <summary>Writes the pages to the file named in the constructor.</summary>
        public void CreateFile()
        {
            using (var document = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (var page in Pages)
                {
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromInch(PageSizeInch.Width);
                    pdfPage.Height = XUnit.FromInch(PageSizeInch.Height);
                    using (var gfx = XGraphics.FromPdfPage(pdfPage))
                    using (var stream = new MemoryStream(page.Key))
                    using (var image = XImage.FromStream(stream))
                    {
                        gfx.DrawImage(image, page.Value.X * 72, page.Value.Y * 72, page.Value.Width * 72, page.Value.Height * 72);
                    }
                }
                document.Save(_fileName);
            }
        }
    }

    public class PdfImageControl
    {
        /// <summary>Pixels per inch of the page images.</summary>
        public double Resolution { get; set; } = 96;
        public SaveImageAs SaveAs { get; set; } = SaveImageAs.Jpeg;
    }

    public class PdfPrintDocument : PrintDocument
    {
        private readonly PdfDocument _document;
        private readonly PdfImageControl _imageControl;
        private RectangleF _margins;

        public PdfPrintDocument(PdfDocument document, PdfImageControl imageControl)
        {
            _document = document;
            _imageControl = imageControl;
        }

        /// <summary>Part of the page that goes into the PDF, in the document's unit; empty = all.</summary>
        public RectangleF PageCropRect { get; set; }

        /// <summary>Page margins in the document's unit; they give the handlers' MarginBounds.</summary>
        public void SetMargins(double left, double top, double right, double bottom)
        {
            _margins = new RectangleF((float)left, (float)top, (float)right, (float)bottom);
        }

        /// <summary>
        /// Runs the print cycle (BeginPrint, PrintPage until HasMorePages is false, EndPrint) on
        /// bitmaps and adds one image per page to the document. Graphics units are 1/100 inch,
        /// as on a printer.
        /// </summary>
        public void AddPagesToPdfDocument()
        {
            double unit = _document.UnitInInch;
            SizeF pageInch = _document.PageSizeInch;
            var pageBounds = new Rectangle(0, 0, (int)Math.Round(pageInch.Width * 100), (int)Math.Round(pageInch.Height * 100));
            var marginBounds = Rectangle.FromLTRB(
                (int)Math.Round(_margins.X * unit * 100), (int)Math.Round(_margins.Y * unit * 100),
                pageBounds.Width - (int)Math.Round(_margins.Width * unit * 100), pageBounds.Height - (int)Math.Round(_margins.Height * unit * 100));
            RectangleF crop = PageCropRect.IsEmpty
                ? new RectangleF(0, 0, pageInch.Width, pageInch.Height)
                : new RectangleF((float)(PageCropRect.X * unit), (float)(PageCropRect.Y * unit), (float)(PageCropRect.Width * unit), (float)(PageCropRect.Height * unit));

            PageSettings pageSettings = null;
            try { pageSettings = new PageSettings(); } catch (Exception) { }

            double dpi = _imageControl.Resolution;
            OnBeginPrint(new PrintEventArgs());
            bool morePages = true;
            while (morePages)
            {
                using (var bitmap = new Bitmap((int)Math.Round(pageInch.Width * dpi), (int)Math.Round(pageInch.Height * dpi)))
                {
                    bitmap.SetResolution((float)dpi, (float)dpi);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        g.PageUnit = GraphicsUnit.Pixel;
                        g.ScaleTransform((float)(dpi / 100), (float)(dpi / 100));
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        var e = new PrintPageEventArgs(g, marginBounds, pageBounds, pageSettings);
                        OnPrintPage(e);
                        morePages = e.HasMorePages && !e.Cancel;
                    }
                    var cropPixels = Rectangle.Round(new RectangleF((float)(crop.X * dpi), (float)(crop.Y * dpi), (float)(crop.Width * dpi), (float)(crop.Height * dpi)));
                    cropPixels.Intersect(new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                    using (var page = bitmap.Clone(cropPixels, PixelFormat.Format24bppRgb))
                    using (var stream = new MemoryStream())
                    {
                        page.Save(stream, ImageFormat.Jpeg);
                        _document.Pages.Add(new KeyValuePair<byte[], RectangleF>(stream.ToArray(), crop));
                    }
                }
            }
            OnEndPrint(new PrintEventArgs());
        }
    }
}
