/*
 * Checks Helpers.GetImage and ResizeImage. Images are looked up by file name, either from an
 * element's image attribute or given directly, and are cached and optionally turned into a mask.
 * An element without an image gets a 16x16 placeholder, and a number with an Application takes the
 * face from a command bar button. The bitmaps are written at test time into ImagesTest under the
 * application base directory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Saves a one-colour 24-bit image under the application folder, where GetImage searches.
        /// </summary>
        private static void SaveImage(string stringName, int intWidth, int intHeight, Color color)
        {
            string stringFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImagesTest");
            Directory.CreateDirectory(stringFolder);
            // At 24 bits per pixel, a 14-pixel row is 42 bytes and is padded to a 44-byte stride,
            // which is the case the stride test needs.
            using (Bitmap bitmap = new Bitmap(intWidth, intHeight, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(Path.Combine(stringFolder, stringName), ImageFormat.Bmp);
            }
        }

        private static XmlElement Element(string stringAttributes)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml("<button " + stringAttributes + " />");
            return xmlDocument.DocumentElement;
        }

        [Fact]
        public void MaskingLeavesTheCachedColourImageAsItWas()
        {
            SaveImage("MaskRed.bmp", 16, 16, Color.Red);
            XmlElement xmlElement = Element("image='MaskRed.bmp'");

            // The mask is requested first, so the colour image requested afterwards shows whether
            // masking changed the cached bitmap.
            Bitmap bitmapMask = (Bitmap)Helpers.GetImage(xmlElement, true);
            Bitmap bitmapColour = (Bitmap)Helpers.GetImage(xmlElement, false);

            // Red pixels come out black in the mask, while the colour copy stays red.
            Assert.Equal(Color.Black.ToArgb(), bitmapMask.GetPixel(3, 3).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), bitmapColour.GetPixel(3, 3).ToArgb());
        }

        [Fact]
        public void MaskWalksPaddedRowsByTheStride()
        {
            // 14 pixels x 3 bytes = 42 bytes per row, padded to a stride of 44, so stepping rows
            // by 42 would shift every row after the first by 2 bytes.
            SaveImage("MaskWhite14.bmp", 14, 4, Color.White);

            Bitmap bitmapMask = (Bitmap)Helpers.GetImage(Element("image='MaskWhite14.bmp'"), true);

            int intBlack = 0;
            for (int intY = 0; intY < bitmapMask.Height; intY++)
                for (int intX = 0; intX < bitmapMask.Width; intX++)
                    if (bitmapMask.GetPixel(intX, intY).ToArgb() != Color.White.ToArgb())
                        intBlack++;
            // An all-white image has to give an all-white mask, and any other pixel would show
            // rows read at the wrong offset.
            Assert.Equal(0, intBlack);
        }

        [Fact]
        public void ElementWithoutImageGetsThePlaceholder()
        {
            // The element has an id but no image attribute.
            Image image = Helpers.GetImage(Element("id='noImage'"), false);

            Assert.Equal(new Size(16, 16), image.Size);
        }

        [Fact]
        public void FoundImageIsCachedAndResized()
        {
            SaveImage("CacheBlue.bmp", 8, 8, Color.Blue);

            Image image = Helpers.GetImage("CacheBlue.bmp", false);

            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)image).GetPixel(1, 1).ToArgb());
            // Getting the same instance on the second call shows that the image came from the
            // cache.
            Assert.Same(image, Helpers.GetImage("CacheBlue.bmp", false));
            // ResizeImage takes the width, then the height, here 32 by 24.
            Assert.Equal(new Size(32, 24), Helpers.ResizeImage(image, 32, 24).Size);
        }

        [Fact]
        public void FaceIdRestoresTheButtonsFaceId()
        {
            Microsoft.Office.Interop.Word.Application application = Fixtures.NewApplication(1);
            Microsoft.Office.Core.CommandBarButton commandBarButton = (Microsoft.Office.Core.CommandBarButton)application.CommandBars[0].Controls[0];
            // A known FaceId lets the test check that GetImage puts it back afterwards.
            commandBarButton.FaceId = 12;

            // The button's CopyFace puts a blank 16x16 bitmap on the clipboard, which is enough
            // for a non-null image.
            Image image = Helpers.GetImage(application, "59", false);

            Assert.NotNull(image);
            Assert.Equal(12, commandBarButton.FaceId);
        }
    }
}
