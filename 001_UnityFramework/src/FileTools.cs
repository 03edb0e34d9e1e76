using System.IO;

namespace UnityFramework
{
    /// <summary>
    /// Folder and copy helpers.
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// Deletes the folder with everything in it; a missing folder is left alone.
        /// </summary>
        public static void DeleteFolder(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Copies a file over the target, creating the target's folder; a missing source is left
        /// alone.
        /// </summary>
        public static void FileCopy(string sourcePath, string targetPath)
        {
            if (!File.Exists(sourcePath))
            {
                return;
            }
            string directory = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.Copy(sourcePath, targetPath, true);
        }
    }
}
