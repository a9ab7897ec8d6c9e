using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Spaces
{
    /// <summary>
    /// Scales pictures down to fit a box, keeping their proportions. Pictures already inside the
    /// box are not enlarged.
    /// </summary>
    public static class Thumbnail
    {
        /// <summary>
        /// Always writes newFile: scaled down when the picture is larger than the box, otherwise at
        /// its own size.
        /// </summary>
        public static void MakeThumbnail(string fileName, string newFile, int maxWidth, int maxHeight, bool deleteSource)
        {
            using (Image source = LoadImage(fileName))
            {
                Save(source, FitSize(source.Size, maxWidth, maxHeight), newFile);
            }
            if (deleteSource && !SamePath(fileName, newFile))
                File.Delete(fileName);
        }

        /// <summary>
        /// Writes newFile only when the picture is larger than the box; otherwise the source is
        /// kept and described. Name is the file name (without folder) of the picture that
        /// remains, Width and Height its size, Size its length in bytes.
        /// </summary>
        public static PictureStruct MakeThumbnail2(string fileName, string newFile, int maxWidth, int maxHeight, bool deleteSource)
        {
            PictureStruct p = new PictureStruct();
            Size size;
            using (Image source = LoadImage(fileName))
            {
                size = FitSize(source.Size, maxWidth, maxHeight);
                if (size == source.Size)
                {
                    p.Name = Path.GetFileName(fileName);
                    p.Width = size.Width;
                    p.Height = size.Height;
                    p.Size = (int)new FileInfo(fileName).Length;
                    return p;
                }
                Save(source, size, newFile);
            }
            if (deleteSource && !SamePath(fileName, newFile))
                File.Delete(fileName);

            p.Name = Path.GetFileName(newFile);
            p.Width = size.Width;
            p.Height = size.Height;
            p.Size = (int)new FileInfo(newFile).Length;
            return p;
        }

        /// <summary>
        /// Reads the picture into memory, so the file is free to be overwritten or deleted.
        /// </summary>
        private static Image LoadImage(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            using (Image image = Image.FromStream(fs))
            {
                Bitmap copy = new Bitmap(image);
                copy.Tag = image.RawFormat;
                return copy;
            }
        }

        private static Size FitSize(Size size, int maxWidth, int maxHeight)
        {
            if (size.Width <= maxWidth && size.Height <= maxHeight)
                return size;
            double scale = Math.Min((double)maxWidth / size.Width, (double)maxHeight / size.Height);
            return new Size(Math.Max(1, (int)Math.Round(size.Width * scale)), Math.Max(1, (int)Math.Round(size.Height * scale)));
        }

        private static void Save(Image source, Size size, string newFile)
        {
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, 0, 0, size.Width, size.Height);
                }
                bitmap.Save(newFile, GetFormat(newFile, (ImageFormat)source.Tag));
            }
        }

        private static ImageFormat GetFormat(string fileName, ImageFormat sourceFormat)
        {
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".gif":
                    return ImageFormat.Gif;
                case ".png":
                    return ImageFormat.Png;
                case ".bmp":
                    return ImageFormat.Bmp;
                default:
                    return sourceFormat;
            }
        }

        private static bool SamePath(string a, string b)
        {
            return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);
        }
    }
}
