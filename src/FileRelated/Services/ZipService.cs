/*
 * Wraps SharpZipLib's FastZip to pack a directory into a zip file and to extract one, either
 * optionally with a password.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace PelnoVex.FileRelated.Services
{
    public class ZipService
    {
        public ZipService()
        {
        }

        /// <summary>
        /// Zips targetDir recursively and keeps empty directories. A null filter includes every
        /// file, and any exception becomes false.
        /// </summary>
        public bool FastZip(string targetDir, string zipFileName, string password = "")
        {
            bool result = true;
            try
            {
                bool recurse = true;
                string filter = null;
                FastZip fastZip = new FastZip();

                // A blank password leaves the archive unencrypted.
                if (!string.IsNullOrWhiteSpace(password))
                {
                    fastZip.Password = password;
                }
                fastZip.CreateEmptyDirectories = true;

                fastZip.CreateZip(zipFileName, targetDir, recurse, filter);
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public bool FastUnZip(string zipFileName, string targetDir, string password = "")
        {
            // Returns false only when the archive is missing. The target folder is created if
            // needed, and extraction errors reach the caller.
            if (!File.Exists(zipFileName))
            {
                return false;
            }

            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            var fz = new FastZip();
            if (!string.IsNullOrWhiteSpace(password))
            {
                fz.Password = password;
            }

            string filter = null;
            fz.ExtractZip(zipFileName, targetDir, filter);
            return true;
        }
    }

}
