using System;
using System.Text;

using MELTAZA.ELNOREN.Forms.Controls;

namespace MELTAZA.ELNOREN.Tools
{
  /// <summary>
  /// The camera values of the image active in an imager, read from its EXIF tags. A photo whose
  /// tags name no camera maker, model and focal length cannot be calibrated (CameraType.Unknown).
  /// </summary>
  public class CameraCalibration
  {
    public enum CameraType
    {
      Unknown,
      Digital
    }

    // photos are shown and measured at 1600 pixels on the long side
    private const int MINIMUM_RESOLUTION_LONG = 1600;
    private const int MINIMUM_RESOLUTION_SHORT = 1200;

    private OBImager obImager;

    public OBImager OBImager
    {
      get
      {
        return obImager;
      }
      set
      {
        obImager = value;
      }
    }

    public CameraType Type
    {
      get
      {
        if (Text(ExifCodes.Manufacturer) == String.Empty || Text(ExifCodes.Model) == String.Empty || FocalLength <= 0)
        {
          return CameraType.Unknown;
        }

        return CameraType.Digital;
      }
    }

    public int MinimumResolutionLongDimension
    {
      get
      {
        return MINIMUM_RESOLUTION_LONG;
      }
    }

    public int MinimumResolutionShortDimension
    {
      get
      {
        return MINIMUM_RESOLUTION_SHORT;
      }
    }

    /// <summary>
    /// The focal length (mm) the photo was taken with, 0 when unknown.
    /// </summary>
    public double FocalLength
    {
      get
      {
        return Rational((int)ExifCodes.FocalLength, 0, 0);
      }
    }

    /// <summary>
    /// The lens's longest focal length (EXIF lens specification); the photo's own one when the
    /// lens does not tell.
    /// </summary>
    public double FocalLengthAtMaxTele
    {
      get
      {
        return Rational((int)ExifCodes.LensSpecification, 1, FocalLength);
      }
    }

    /// <summary>
    /// The digital zoom ratio; 1.0 when none was used (a zero or missing ratio).
    /// </summary>
    public double DigitalZoom
    {
      get
      {
        double zoom = Rational((int)ExifCodes.DigitalZoomRatio, 0, 1.0);

        return zoom == 0 ? 1.0 : zoom;
      }
    }

    private byte[] Property(int id)
    {
      return obImager == null ? null : obImager.GetExifTag(id);
    }

    private string Text(ExifCodes code)
    {
      byte[] value = Property((int)code);

      if (value == null)
      {
        return String.Empty;
      }

      return Encoding.ASCII.GetString(value).TrimEnd('\0', ' ');
    }

    // the index-th unsigned rational of the tag, or the default when it is missing or 0/0
    private double Rational(int id, int index, double defaultValue)
    {
      byte[] value = Property(id);

      if (value == null || value.Length < (index + 1) * 8)
      {
        return defaultValue;
      }

      uint numerator = BitConverter.ToUInt32(value, index * 8);
      uint denominator = BitConverter.ToUInt32(value, index * 8 + 4);

      return denominator == 0 ? defaultValue : (double)numerator / denominator;
    }
  }
}
