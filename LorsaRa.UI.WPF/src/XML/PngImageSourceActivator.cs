/*
 * Rebuilds an ImageData from deserialized PNG bytes and their pixel size, returning null when no
 * "PngBytes" value is present. It reports that it cannot fill properties, and FillProperties
 * throws NotSupportedException.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using System;
using System.Windows.Media.Imaging;

namespace LorsaRa.UI.WPF.XML
{
 public class PngImageSourceActivator : IObjectActivator
 {
  public bool CanFillProperties
  {
   get { return false; }
  }

  public object CreateObject(IDeserializationData data)
  {
   byte[] pngBytes = data.GetPropertyValue<byte[]>("PngBytes", null);
   if (pngBytes != null)
   {
    int decodePixelWidth = data.GetPropertyValue<int>("DecodePixelWidth", 0);
    int decodePixelHeight = data.GetPropertyValue<int>("DecodePixelHeight", 0);

    // When both stored sizes are non-zero, they are used as they are. Otherwise the bytes are
    // decoded once to read the real pixel size, and the stream is disposed only after PixelWidth
    // and PixelHeight have been read.
    if (decodePixelWidth == 0 || decodePixelHeight == 0)
    {
     BitmapImage bitmapImage = new BitmapImage();
     bitmapImage.BeginInit();
     bitmapImage.DecodePixelWidth = data.GetPropertyValue<int>("DecodePixelWidth", 0);
     bitmapImage.DecodePixelHeight = data.GetPropertyValue<int>("DecodePixelHeight", 0);
     bitmapImage.StreamSource = new System.IO.MemoryStream(pngBytes);
     bitmapImage.EndInit();
     decodePixelWidth = bitmapImage.PixelWidth;
     decodePixelHeight = bitmapImage.PixelHeight;
     bitmapImage.StreamSource.Dispose();
    }

    return new ImageData(decodePixelWidth, decodePixelHeight, pngBytes);
   }

   return null;
  }

  public void FillProperties(IDeserializationData data, object item)
  {
   throw new NotSupportedException();
  }
 }
}
