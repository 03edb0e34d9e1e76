/*
 * Holds the per-download pieces that HttpHandle's async read loop shares: a 16 KiB buffer, the
 * response and its stream, and the destination file. The constructor creates the directory and
 * opens the file.
 */
namespace UnityFramework
{
    using System.IO;
    using System.Net;
    using UnityEngine;

    /// <summary>
    /// 下载加载状态
    /// </summary>
    public class LoadFileRequestState
    {
        public const int buffetSize = 1024 * 16;
        /// <summary>
        /// 数据流
        /// </summary>
        public byte[] m_bufferRead;

        public HttpWebResponse response;

        public Stream m_streamResponse;

        public FileStream fileStream;

        public LoadFileRequestState(string path, string fileName, long continuePos = 0)
        {
            FileTool.CreateDirectory(path);

            m_bufferRead = new byte[buffetSize];
            m_streamResponse = null;

            string filePath = FileTool.GetFullPath(path, fileName);
            if(continuePos !=  0)
            {
                fileStream = File.OpenWrite(filePath);
                // OpenWrite starts at position 0, so this seek lands at the resume offset, and new
                // bytes are written after the existing prefix.
                fileStream.Seek(continuePos, SeekOrigin.Current);
            }
            else
            {
                fileStream = new FileStream(filePath, FileMode.Create);
            }
        }
    }
}
