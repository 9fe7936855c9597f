/*
 * Runs the image helpers on a 200×100 JPEG in a throwaway folder and checks the files they write
 * under swsuperslidemedia/7/Lightbox/<folder>. Cropping to 50×50 fills the whole box. The viewer
 * thumbnail keeps the 2:1 ratio and comes out 50×25. The last call, with its boolean set, writes a
 * .webp file whose RIFF and WEBP header bytes are checked.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using LanraVex.Modules.LanraVexGallery;
using Xunit;

namespace LanraVexGallery.Tests
{
    public class ImageCreationTests
    {
        [Fact]
        public void CropFillsTheSizeViewerThumbKeepsProportionsAndWebpIsWritten()
        {
            // The trailing slash is needed because the result paths below are built by string
            // concatenation.
            string home = Path.Combine(Path.GetTempPath(), "lvg-images-" + Guid.NewGuid()) + "/";
            Directory.CreateDirectory(home);
            string source = Path.Combine(home, "wide.jpg");
            using (var wide = new Bitmap(200, 100)) wide.Save(source, ImageFormat.Jpeg);
            try
            {
                ImageCreation.SmartResizeAndCrop(home, "/Portals/0/", source, 7, "Lightbox", 50, 50, "crop/", 80, false, 95);
                using (var thumb = new Bitmap(home + "swsuperslidemedia/7/Lightbox/crop/wide.jpg")) Assert.Equal(new Size(50, 50), thumb.Size);

                ImageCreation.GenerateViewerThumb(home, "/Portals/0/", source, 7, "Lightbox", 50, 50, "fit/", 80, false, 95);
                using (var thumb = new Bitmap(home + "swsuperslidemedia/7/Lightbox/fit/wide.jpg")) Assert.Equal(new Size(50, 25), thumb.Size);

                ImageCreation.GenerateViewerThumb(home, "/Portals/0/", source, 7, "Lightbox", 50, 50, "fit/", 80, true, 85);
                byte[] webp = File.ReadAllBytes(home + "swsuperslidemedia/7/Lightbox/fit/wide.webp");
                Assert.Equal("RIFF", Encoding.ASCII.GetString(webp, 0, 4));
                Assert.Equal("WEBP", Encoding.ASCII.GetString(webp, 8, 4));
            }
            finally
            {
                // Removes the folder and everything written into it, even when an assertion fails.
                Directory.Delete(home, true);
            }
        }
    }
}
