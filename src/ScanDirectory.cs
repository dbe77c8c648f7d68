using System.Collections.Generic;
using System.IO;

namespace PhotoSync
{
    /// <summary>
    /// Finds the photos, videos and RAW files in a folder and all its subfolders.
    /// </summary>
    public class ScanDirectory
    {
        /// <summary>The extensions that can be sent, lower case with the dot, as in the Send dialog's filter.</summary>
        public static readonly string[] allowedExtensions =
        {
            ".jpg", ".jpeg", ".png", ".gif", ".tiff", ".tif", ".heic",
            ".mov", ".mp4", ".m4v", ".avi", ".mpg", ".mts", ".asf", ".wma", ".wmv", ".wm",
            ".crw", ".cr2", ".raw", ".rw2", ".nef", ".srf", ".sr2", ".arw", ".pef", ".orf", ".raf", ".dng", ".mrw"
        };

        /// <summary>The files below dir whose extension is allowed, in the order the file system lists them.</summary>
        public List<string> WalkDirectory(string dir)
        {
            List<string> files = new List<string>();
            foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
            {
                if (System.Array.IndexOf(allowedExtensions, Path.GetExtension(file).ToLower()) >= 0)
                {
                    files.Add(file);
                }
            }
            return files;
        }
    }
}
