/*
 * Checks which names count as printable. PrintImageFile decides by extension, ignoring case, and
 * PrintFile also reports through two ref flags which way of printing applies.
 */
using Xunit;

namespace SYDENOR.PDF.Common.Tests
{
    public class PrintFileTests
    {
        [Fact]
        public void ImageExtensionsArePrintable()
        {
            var printImageFile = new PrintImageFile();
            foreach (string extension in new[] { ".jpg", ".GIF", ".bmp", ".Tiff", ".png", ".PDF" })
            {
                Assert.True(printImageFile.IsPrintable(extension), extension);
            }
            Assert.False(printImageFile.IsPrintable(".jpeg"));
            // The long form .jpeg and the short form .tif must fail, even though .jpg and .Tiff
            // pass.
            Assert.False(printImageFile.IsPrintable(".tif"));
        }

        [Fact]
        public void IsPrintableForImageAndNameWithoutExtension()
        {
            var printFile = new PrintFile();
            bool hasPrint = true, hasPrintTo = false;
            Assert.True(printFile.IsPrintable("Bild.PNG", ref hasPrint, ref hasPrintTo));
            Assert.False(hasPrint);
            Assert.True(hasPrintTo);
            // The call before left hasPrintTo true, so a name without an extension must clear both
            // flags, not keep them.
            Assert.False(printFile.IsPrintable("Datei", ref hasPrint, ref hasPrintTo));
            Assert.False(hasPrint);
            Assert.False(hasPrintTo);
        }
    }
}
