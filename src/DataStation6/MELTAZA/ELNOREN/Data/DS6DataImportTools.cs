/*
 * Works out an import file's type and converts stored gender values. A .csv extension alone marks
 * a CSV file. For any other name, FileContents reads up to the first 8 bytes and FileTypeString
 * decodes them as UTF-8. DetermineObFileType compares that string against the known 8-character
 * signatures. If none match, it tries one last byte-pattern marker. ConvertToGender maps the
 * numeric and text encodings of gender found in data rows onto PatientGender.
 */
using MELTAZA.ELNOREN.Tools;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace MELTAZA.ELNOREN.Data
{
  public class DS6DataImportTools
  {
    #region Constructors

    public DS6DataImportTools()
    { }
    #endregion Constructors
    #region Public methods

    /// <summary>
    /// Returns unknown for a null or empty name, a missing file, or an unmatched header. Example: a
    /// file starting with "&lt;?xml version" decodes to "&lt;?xml ve" and gives DS6XFilePlain.
    /// </summary>
    public static DSFileType DetermineObFileType(string fileName)
    {
      string contents = string.Empty;
      
      DSFileType dsFileType = DSFileType.unknown;
      if (!string.IsNullOrEmpty(fileName))
      {
        // The extension test ignores case, so "jobs.CSV" is classed as CSV without opening the
        // file.
        if (string.Compare(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase) == 0)
        {
          dsFileType = DSFileType.CSVFile;
        }
        else
        {
          byte[] buffer = FileContents(fileName);
          string fileType = FileTypeString(fileName, buffer);
          if (!string.IsNullOrEmpty(fileType))
          {
            if (StringUtilities.StrEq(fileType, "BDX-File"))
              dsFileType = DSFileType.BDXFile;
            else if (StringUtilities.StrEq(fileType, "OBX-File"))
              dsFileType = DSFileType.OBXFile;
            else if (StringUtilities.StrEq(fileType, "BD4XFile"))
              dsFileType = DSFileType.BD4XFile;
            else if (StringUtilities.StrEq(fileType, "OBD-File"))
              dsFileType = DSFileType.OBDFile;
            else if (StringUtilities.StrEq(fileType, "BD5XFile"))
              dsFileType = DSFileType.BD5File;
            else if (StringUtilities.StrEq(fileType, "DS6XFile"))
              dsFileType = DSFileType.DS6XFile;
            else if (StringUtilities.StrEq(fileType, "<?xml ve"))
              dsFileType = DSFileType.DS6XFilePlain;
            else if (StringUtilities.StrEq(fileType, "OBD6File"))
              dsFileType = DSFileType.OBD6File;
            else if (buffer != null && buffer.Length > 3)
            {
              // With the 8-byte buffer, this decodes bytes 1 to 5, skipping the first byte and the
              // last two. The five decoded characters are compared against the marker below.
              contents = Encoding.UTF8.GetString(buffer, 1, buffer.Length - 3);
              string bd4FileMark = "\0\0\0\b\0";
              if (string.Compare(contents, bd4FileMark, StringComparison.OrdinalIgnoreCase) == 0)
                dsFileType = DSFileType.BD4File;
            }
          }
        }
      }
      return dsFileType;
    }

    /// <summary>
    /// Returns null when the file does not exist; otherwise it returns a buffer that is always 8
    /// bytes long. If the file is shorter than 8 bytes, the unread positions stay zero.
    /// </summary>
    private static byte[] FileContents(string fileName)
    {
      byte[] fileBytes = null;
      if (File.Exists(fileName))
      {
        var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        var reader = new BinaryReader(stream, Encoding.UTF8);
        fileBytes = new byte[8];
        reader.Read(fileBytes, 0, fileBytes.Length);
        reader.Close();
        stream.Close();
      }
      return fileBytes;
    }
    /// <summary>
    /// Decodes the whole buffer, including any zero padding. A null buffer gives an empty string,
    /// which the caller treats as unknown.
    /// </summary>
    private static string FileTypeString(string fileName, byte[] buffer)
    {
      string val = string.Empty;
      if (buffer != null)
      {
        val = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
      }
      return val;
    }

    /// <summary>
    /// DBNull, null and unrecognised types or values all give notKnown. For Int32, Int16 and Byte,
    /// 1 maps to female and 2 to male. Strings match "male" or "female" ignoring case, or exactly
    /// "2" or "1". Example: (short)2 gives male, "FEMALE" gives female, and 3 gives notKnown.
    /// </summary>
    public static PatientGender ConvertToGender(object val)
    {
      PatientGender gender = PatientGender.notKnown;
      if (val != DBNull.Value)
      {
        if (val is PatientGender)
        {
          gender = (PatientGender)val;
        }
        else if (val is Int32)
        {
          Int32 intVal = (Int32)val;
          if (intVal == 1)
            gender = PatientGender.female;
          else if (intVal == 2)
            gender = PatientGender.male;
        }
        else if (val is Int16)
        {
          // The Int16 is widened to Int32 so it can use the same 1 and 2 comparisons.
          Int32 intVal = Convert.ToInt32(val);
          if (intVal == 1)
            gender = PatientGender.female;
          else if (intVal == 2)
            gender = PatientGender.male;
        }
        else if (val is Byte)
        {
          byte byteVal = (byte)val;
          if (byteVal == 1)
            gender = PatientGender.female;
          else if (byteVal == 2)
            gender = PatientGender.male;
        }
        else if (val is string)
        {
          string strVal = (string)val;
          if (string.Compare(strVal, "male", true) == 0 || strVal == "2")
            gender = PatientGender.male;
          else if (string.Compare(strVal, "female", true) == 0 || strVal == "1")
            gender = PatientGender.female;
        }
      }
      return gender;
    }
    #endregion Public methods
  }
}
