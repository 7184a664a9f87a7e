// Stand-in for the CabinetFile library's TCabinetFile, which unpacks a Microsoft cabinet (.cab).
// The unpacking is done by Debian's cabextract.
using System.Diagnostics;
using System.IO;

namespace CabinetFile
{
    public class TCabinetFile
    {
        public string Name;
        public string OutputDirectory;

        /// <summary>
        /// Extracts every file of the cabinet Name into OutputDirectory.
        /// </summary>
        public void ExtractAll()
        {
            ProcessStartInfo info = new ProcessStartInfo("cabextract");
            info.Arguments = string.Format("-q -d \"{0}\" \"{1}\"", ToLocalPath(OutputDirectory), ToLocalPath(Name));
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        // The program names its folders with Windows separators, which cabextract does not read.
        private static string ToLocalPath(string strPath)
        {
            return strPath.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
