/*
 * Makes square thumbnails with System.Drawing by cutting the largest centred square from the
 * source picture and scaling it to the requested size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Utilities
{
    public static class Utilitie
    {
        /// <summary>Writes a square thumbnail (size x size, centre crop) of the picture at sourcePath to thumbPath.</summary>
        public static void CreateSquareThumb(string sourcePath, string thumbPath, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(thumbPath));
            using (var source = Image.FromFile(sourcePath))
            using (var thumb = new Bitmap(size, size))
            using (var graphics = Graphics.FromImage(thumb))
            {
                int side = Math.Min(source.Width, source.Height);
                // Example: an 800 x 600 source gives side 600 and a crop starting at (100, 0),
                // dropping 100 pixels on the left and on the right.
                var crop = new Rectangle((source.Width - side) / 2, (source.Height - side) / 2, side, side);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(source, new Rectangle(0, 0, size, size), crop, GraphicsUnit.Pixel);
                // The thumbnail keeps the source's format (RawFormat), whatever extension
                // thumbPath has.
                thumb.Save(thumbPath, source.RawFormat);
            }
        }
    }
}
