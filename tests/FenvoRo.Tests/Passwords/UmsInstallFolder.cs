using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace FenvoRo.Tests
{
    // A UMS install folder for a test (Global_asax.UMSInstallLocation): the UMS programs' stand-in (stubs/UmsPrograms) laid
    // there as AddUser.exe and GroupFolderExe.exe, which record their calls in record.txt beside them.
    public sealed class UmsInstallFolder : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ums-" + Guid.NewGuid().ToString("N")) + "/";

        public UmsInstallFolder()
        {
            Directory.CreateDirectory(folder);
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UmsPrograms.exe");
            File.Copy(program, folder + "AddUser.exe");
            File.Copy(program, folder + "GroupFolderExe.exe");
            Global_asax.UMSInstallLocation = folder;
        }

        /// <summary>The calls recorded, once there are as many as expected (the pages do not wait for the programs), else after 20 s.</summary>
        public string[] Calls(int expected)
        {
            string[] calls = new string[0];
            for (int i = 0; i < 200 && calls.Length < expected; i++)
            {
                Thread.Sleep(100);
                try { calls = File.ReadAllLines(folder + "record.txt").OrderBy(x => x).ToArray(); }
                catch (IOException) { }
            }
            return calls;
        }

        public void Dispose()
        {
            Global_asax.UMSInstallLocation = "";
            Directory.Delete(folder, true);
        }
    }
}
