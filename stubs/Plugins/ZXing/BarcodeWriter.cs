// Stands in for the ZXing.Net Unity binding's BarcodeWriter: the package's writer encodes the text
// (Format, Options) and the bit matrix becomes Color32 pixels, black on white, rows from the bottom
// up as Texture2D.SetPixels32 takes them.
using UnityEngine;
using ZXing.Common;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriterGeneric
    {
        public Color32[] Write(string contents)
        {
            BitMatrix matrix = Encode(contents);
            Color32[] pixels = new Color32[matrix.Width * matrix.Height];
            Color32 foreground = new Color32(0, 0, 0, 255);
            Color32 background = new Color32(255, 255, 255, 255);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[matrix.Width * (matrix.Height - 1 - y) + x] = matrix[x, y] ? foreground : background;
            return pixels;
        }
    }
}
