using System;
using System.IO;
using System.Linq;

namespace UmsPrograms
{
    // Stands in for the UMS programs the site starts from its install folder (Global_asax.UMSInstallLocation):
    // AddUser.exe (makes or removes guest and multiple users, and their groups, in the directory) and GroupFolderExe.exe
    // (makes a group folder). The same program is laid there under both names. It appends one line to record.txt in its
    // folder: its file name and its arguments, each in brackets, and the lines of the ini file named by an /ini:<name>
    // argument when that file is in the working folder. It does nothing else and exits 0.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string line = Path.GetFileName(Environment.GetCommandLineArgs()[0]) + " " + string.Join(" ", args.Select(x => "[" + x + "]"));
            string ini = args.Where(x => x.StartsWith("/") && x.Contains(":")).Select(x => x.Substring(x.IndexOf(':') + 1)).FirstOrDefault();
            if (ini != null && File.Exists(ini))
            {
                line += " ini: " + string.Join(" | ", File.ReadAllLines(ini));
            }
            File.AppendAllText(Path.Combine(folder, "record.txt"), line + Environment.NewLine);
            return 0;
        }
    }
}
