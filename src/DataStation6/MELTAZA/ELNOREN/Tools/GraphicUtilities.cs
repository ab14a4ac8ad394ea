using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace MELTAZA.ELNOREN.Tools
{
  public class GraphicUtilities
  {
    private GraphicUtilities()
    {
    }

    /// <summary>
    /// A copy of the image in the given size, drawn bicubic when highQuality, else bilinear.
    /// </summary>
    public static Image ResampleImage(Image image, int width, int height, bool highQuality)
    {
      Bitmap resampled = new Bitmap(width, height, PixelFormat.Format24bppRgb);

      using (Graphics g = Graphics.FromImage(resampled))
      {
        g.InterpolationMode = highQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
        g.DrawImage(image, 0, 0, width, height);
      }

      return resampled;
    }

    /// <summary>
    /// The image's bytes in its own file format; a JPEG is encoded with the given quality (0..100)
    /// and keeps its EXIF tags. A bitmap made in memory is given as PNG.
    /// </summary>
    public static byte[] ConvertImageToByteArray(Image image, int jpegQuality)
    {
      MemoryStream stream = new MemoryStream();

      if (image.RawFormat.Guid == ImageFormat.Jpeg.Guid)
      {
        ImageCodecInfo jpegCodec = null;

        foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
        {
          if (codec.FormatID == ImageFormat.Jpeg.Guid)
          {
            jpegCodec = codec;
          }
        }

        EncoderParameters parameters = new EncoderParameters(1);
        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)jpegQuality);

        image.Save(stream, jpegCodec, parameters);

        return WithExif(stream.ToArray(), image.PropertyItems);
      }

      ImageFormat format = image.RawFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : new ImageFormat(image.RawFormat.Guid);

      image.Save(stream, format);

      return stream.ToArray();
    }

    // Puts the tags back as an EXIF segment after the start of image where the encoder left them
    // out; camera tags go into the EXIF directory, the others into the first one.
    private static byte[] WithExif(byte[] jpeg, PropertyItem[] items)
    {
      for (int pos = 2; pos + 10 <= jpeg.Length && jpeg[pos] == 0xFF && jpeg[pos + 1] != 0xDA; pos += 2 + ((jpeg[pos + 2] << 8) | jpeg[pos + 3]))
      {
        if (jpeg[pos + 1] == 0xE1 && Encoding.ASCII.GetString(jpeg, pos + 4, 4) == "Exif")
        {
          return jpeg;
        }
      }

      ArrayList mainTags = new ArrayList(), exifTags = new ArrayList();

      foreach (PropertyItem item in items)
      {
        // no GPS or interoperability tags, thumbnail, GDI+ own tags, pointers or long maker notes
        if (item.Id < 0x100 || item.Id == 0x201 || item.Id == 0x202 || (item.Id >= 0x5000 && item.Id < 0x6000) ||
          item.Id == 0x8769 || item.Id == 0x8825 || item.Id == 0xA005 || item.Id >= 0xC000 || item.Value == null || item.Value.Length > 1024)
        {
          continue;
        }

        (item.Id >= 0x829A ? exifTags : mainTags).Add(item);
      }

      if (mainTags.Count + exifTags.Count == 0)
      {
        return jpeg;
      }

      IComparer byId = new TagOrder();
      mainTags.Sort(byId);
      exifTags.Sort(byId);

      MemoryStream tiff = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(tiff);

      writer.Write(new byte[] { (byte)'I', (byte)'I', 0x2A, 0 });
      writer.Write(8);

      int exifDirectory = WriteDirectory(writer, mainTags, 8, exifTags.Count > 0);

      if (exifTags.Count > 0)
      {
        WriteDirectory(writer, exifTags, exifDirectory, false);
      }

      byte[] body = tiff.ToArray();
      int length = 2 + 6 + body.Length;

      if (length > 0xFFFF)
      {
        return jpeg;
      }

      MemoryStream result = new MemoryStream();

      result.Write(jpeg, 0, 2);
      result.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
      result.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
      result.Write(body, 0, body.Length);
      result.Write(jpeg, 2, jpeg.Length - 2);

      return result.ToArray();
    }

    // Writes one directory at offset with its values after it, the first one with a pointer to the
    // EXIF directory; returns the offset just after it.
    private static int WriteDirectory(BinaryWriter writer, ArrayList tags, int offset, bool pointsToExif)
    {
      int count = tags.Count + (pointsToExif ? 1 : 0);
      int valueOffset = offset + 2 + count * 12 + 4;
      MemoryStream values = new MemoryStream();

      writer.Write((short)count);

      foreach (PropertyItem item in tags)
      {
        writer.Write((ushort)item.Id);
        writer.Write(item.Type);
        writer.Write(item.Value.Length / TypeSize(item.Type));

        if (item.Value.Length <= 4)
        {
          byte[] inline = new byte[4];
          Array.Copy(item.Value, inline, item.Value.Length);
          writer.Write(inline);
        }
        else
        {
          writer.Write(valueOffset + (int)values.Length);
          values.Write(item.Value, 0, item.Value.Length);

          if (values.Length % 2 == 1)
          {
            values.WriteByte(0);
          }
        }
      }

      int end = valueOffset + (int)values.Length;

      if (pointsToExif)
      {
        writer.Write((ushort)0x8769);
        writer.Write((short)4);
        writer.Write(1);
        writer.Write(end);
      }

      writer.Write(0);
      writer.Write(values.ToArray());

      return end;
    }

    private static int TypeSize(short type)
    {
      switch (type)
      {
        case 3: return 2;
        case 4: case 9: return 4;
        case 5: case 10: return 8;
        default: return 1;
      }
    }

    private class TagOrder : IComparer
    {
      public int Compare(object x, object y)
      {
        return ((PropertyItem)x).Id.CompareTo(((PropertyItem)y).Id);
      }
    }
  }
}
