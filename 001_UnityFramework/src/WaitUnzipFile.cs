using System;
using System.IO.Compression;
using System.Threading;
using UnityEngine;

/// <summary>
/// Unzips a file into a folder on a worker thread; yield it in a coroutine to wait until it is
/// done. Files already in the folder are overwritten.
/// </summary>
public class WaitUnzipFile : CustomYieldInstruction
{
    private volatile bool _done;

    public bool IsError { get; private set; }
    public string Message { get; private set; }

    public override bool keepWaiting
    {
        get { return !_done; }
    }

    public WaitUnzipFile(string zipFile, string targetPath)
    {
        Thread thread = new Thread(() =>
        {
            try
            {
                ZipFile.ExtractToDirectory(zipFile, targetPath, true);
            }
            catch (Exception e)
            {
                IsError = true;
                Message = e.Message;
            }
            _done = true;
        });
        thread.IsBackground = true;
        thread.Start();
    }
}
