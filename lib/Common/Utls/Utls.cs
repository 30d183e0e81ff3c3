using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SelneTro.Common.Utls
{
    public static class MD5Utl
    {
        /// <summary>Lower-case hex MD5 of the file; empty when the file does not exist.</summary>
        public static string GetFileMd5(string path)
        {
            if (!File.Exists(path))
                return string.Empty;
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }
    }

    public static class ProccessUtil
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool TerminateProcess(IntPtr process, uint exitCode);

        /// <summary>Ends the process whose handle (Process.Handle) is given.</summary>
        public static void KillProccess(int processHandle)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("Process handles can only be terminated on Windows.");
            if (!TerminateProcess(new IntPtr(processHandle), 1))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
        }
    }

    public static class FTPUtl
    {
        /// <summary>
        /// Turns the product's encrypted online-materials address back into text. Not written: the address is
        /// kept hidden by the product and no decoder for it is made here; an empty onlineCatesConfig never calls it.
        /// </summary>
        public static string DesDecrypt(string encrypted) => throw new NotImplementedException();
    }

    public static class ImageSourceUtil
    {
        public static void DeleteThumImagePathFile(string thumImagePath)
        {
            if (File.Exists(thumImagePath))
                File.Delete(thumImagePath);
        }
    }
}
