namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>A picture file's path (written with Windows' \) as this machine names it.</summary>
        public static string LocalPath(string path) =>
            System.IO.Path.DirectorySeparatorChar == '\\' || path == null ? path : path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
    }
}
