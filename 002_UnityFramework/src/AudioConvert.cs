/*
 * Converts a Unity AudioClip into 16-bit PCM, either as raw sample bytes in memory or as a
 * complete WAV file on disk. FromAudioClip opens the file through CreateEmpty, which reserves a
 * 44-byte gap. ConvertAndWrite then appends the sample data after that gap, and WriteHeader seeks
 * back to fill it. That order is required because the header's RIFF length is taken from the
 * finished stream length. AudioClipToByte is separate and writes no header.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class AudioConvert
{
    public static void FromAudioClip(AudioClip audio, string path)
    {
        // The using block disposes the stream only after the header is written; the header comes
        // last so that stream.Length already includes all sample bytes.
        using (var fileStream = CreateEmpty(path))
        {
            //填入数据
            ConvertAndWrite(fileStream, audio);
            //写入wav头部数据
            WriteHeader(fileStream, audio);
        }
    }

    /// <summary>
    /// 获取wav音频数据字节流
    /// </summary>
    /// <param name="audio"></param>
    /// <returns></returns>
    public static byte[] AudioClipToByte(AudioClip audio)
    {
        float[] samples = new float[audio.samples];
        audio.GetData(samples, 0);

        var maxValue = 32767;
        byte[] bytes = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            // Each float sample is scaled to a signed 16-bit value and split into two bytes; e.g.
            // 0.5 becomes (short)16383.5 = 16383, stored at index i*2 and i*2+1.
            var b = BitConverter.GetBytes((short)(samples[i] * maxValue));
            bytes[i * 2] = b[0];
            bytes[i * 2 + 1] = b[1];
        }

        return bytes;
    }

    /// <summary>
    /// wav文件头标,44byte
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="clip"></param>
    static void WriteHeader(FileStream stream, AudioClip clip)
    {
        int hz = clip.frequency;
        int channels = clip.channels;
        int samples = clip.samples;
        // Rewinds to overwrite the 44 placeholder bytes written by CreateEmpty: 12 for RIFF, size
        // and WAVE, 24 for the fmt chunk, and 8 for the data tag and its size.
        stream.Seek(0, SeekOrigin.Begin);
        //riff
        byte[] riff = Encoding.UTF8.GetBytes("RIFF");
        stream.Write(riff, 0, 4);
        //riffLength
        byte[] riffLength = BitConverter.GetBytes(stream.Length - 8);
        stream.Write(riffLength, 0, 4);

        //wave
        byte[] wave = Encoding.UTF8.GetBytes("WAVE");
        stream.Write(wave, 0, 4);

        //fmt
        byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
        stream.Write(fmt, 0, 4);
        //fmtChunkSize
        byte[] fmtChunkSize = BitConverter.GetBytes(16);
        stream.Write(fmtChunkSize, 0, 4);
        //audioFormat
        byte[] audioFormat = BitConverter.GetBytes((ushort)1);
        stream.Write(audioFormat, 0, 2);
        //numChannels
        byte[] numChannels = BitConverter.GetBytes(channels);
        stream.Write(numChannels, 0, 2);
        //sampleRate
        byte[] sampleRate = BitConverter.GetBytes(hz);
        stream.Write(sampleRate, 0, 4);
        //byteRate
        byte[] byteRate = BitConverter.GetBytes(hz * channels * 2);
        stream.Write(byteRate, 0, 4);
        //blockAlign
        ushort blockAlign = (ushort)(channels * 2);
        stream.Write(BitConverter.GetBytes(blockAlign), 0, 2);
        //bitsPerSample
        byte[] bitsPerSample = BitConverter.GetBytes((ushort)16);
        stream.Write(bitsPerSample, 0, 2);

        //data
        byte[] data = Encoding.UTF8.GetBytes("data");
        stream.Write(data, 0, 4);
        //dataChunkSize
        byte[] dataChunkSize = BitConverter.GetBytes(samples * channels * 2);
        stream.Write(dataChunkSize, 0, 4);
    }

    /// <summary>
    ///创建wav空文件，写入44空字节
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    static FileStream CreateEmpty(string filepath)
    {
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();

        for (int i = 0; i < 44; i++) //preparing the header
        {
            fileStream.WriteByte(emptyByte);
        }
        return fileStream;
    }

    /// <summary>
    /// 数据转换，写数据
    /// </summary>
    /// <param name="fileStream"></param>
    /// <param name="clip"></param>
    static void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {
        // Holds every channel's samples, interleaved as GetData returns them, so the output length
        // is samples * channels * 2 bytes, matching dataChunkSize in WriteHeader.
        float[] samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);

        short[] intData = new short[samples.Length];

        Byte[] bytesData = new byte[samples.Length * 2];
        //bytesData array is twice the size of the floatArray, because a float converted in Int16 is 2 bytes.

        int maxValue = Int16.MaxValue;

        for (int i = 0; i < samples.Length; i++)
        {
            intData[i] = (short)(samples[i] * maxValue);

            Byte[] byteArr = new Byte[2];
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }
        fileStream.Write(bytesData, 0, bytesData.Length);
    }
}
