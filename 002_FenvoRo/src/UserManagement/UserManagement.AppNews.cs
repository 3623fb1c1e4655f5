using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace UserManagement
{
    public partial class UserManagement
    {
        /// <summary>Writes the picture of the source file, drawn at the given size, to the target file in the given format.</summary>
        public void ResizeImageFromFileToFile(string sourceFile, string targetFile, ImageFormat format, int width, int height)
        {
            using (var source = Image.FromFile(sourceFile))
            using (var target = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(target))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, 0, 0, width, height);
                }
                target.Save(targetFile, format);
            }
        }
    }
}
