/*
 * Extension that copies one stream into another through a 16 KB buffer until Read returns zero.
 */
using System.IO;
using UnityEngine;

public static class ExtendUtility
{
    public static void CopyTo(this Stream input, Stream output)
    {
        byte[] buffer = new byte[16 * 1024];
        int len;

        while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, len);
        }
    }
}
