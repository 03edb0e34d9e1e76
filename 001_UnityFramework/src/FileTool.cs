using System.IO;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Reading and writing local files. A path and a file name are joined as a folder and a file.
    /// </summary>
    public static class FileTool
    {
        public static string GetFullPath(string path, string fileName)
        {
            return Path.Combine(path, fileName);
        }

        public static bool ExistsFile(string path)
        {
            return File.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// The file's text, or "" when there is no such file.
        /// </summary>
        public static string LoadTxtFile(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            return File.ReadAllText(path);
        }

        public static string LoadTxtFile(string path, string fileName)
        {
            return LoadTxtFile(GetFullPath(path, fileName));
        }

        /// <summary>
        /// Creates the folder when missing and replaces the file's content.
        /// </summary>
        public static void WriteTxtFile(string path, string fileName, string content)
        {
            CreateDirectory(path);
            File.WriteAllText(GetFullPath(path, fileName), content);
        }

        /// <summary>
        /// The file's bytes, or null when there is no such file.
        /// </summary>
        public static byte[] ReadByte(string path, string fileName)
        {
            string filePath = GetFullPath(path, fileName);
            if (!File.Exists(filePath))
            {
                return null;
            }
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// A texture made from a PNG or JPG file, or null when there is no such file.
        /// </summary>
        public static Texture2D LoadTextureFile(string path, string fileName)
        {
            byte[] bytes = ReadByte(path, fileName);
            if (bytes == null)
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void DeleteFile(string path, string fileName)
        {
            DeleteFile(GetFullPath(path, fileName));
        }
    }
}
