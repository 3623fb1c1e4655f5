namespace FenvoRo
{
    /// <summary>
    /// The content provider the exam drive (byodBox) names for its file explorer: the files of the participant's folder
    /// on disk, which the explorer lists, uploads to and downloads from itself (its Configuration's paths).
    /// </summary>
    public class CustomFileSystemProvider
    {
    }
}
