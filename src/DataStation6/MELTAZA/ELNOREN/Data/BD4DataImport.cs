/*
 * Imports an exported job file into the information store. Load filters out unknown and DS6XFile
 * types. JobImport then decrypts the file into a DataSet, using a tag string chosen by file type,
 * and keeps it in FileData. JobImportBdxFileV2 hands that set to a new ImportBdxFilesV2 seeded
 * with the caller's next order id. The result is a list holding at most one imported job item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBProxy=MELTAZA.ELNOREN.Data.DataBlobProxy;

namespace MELTAZA.ELNOREN.Data
{
  public class BD4DataImport
  {
    #region Constructors

    public BD4DataImport()
    {
    }
    public BD4DataImport(string fileName)
    {
      FileName = fileName;
    }

    #endregion Constructors

    #region Properties

    public string FileName { get; set; }
    public DataSet FileData { get; private set; }

    #endregion Properties

    #region Public methods

    /// <summary>
    /// FileName is overwritten even when nothing is imported. The list is empty for an unknown or
    /// DS6XFile type, or when the import yields null. Any NotSupportedException from JobImport is
    /// not caught here.
    /// </summary>
    public List<IInformationItem> Load(string fileName, DSFileType fileType, int nextOrderId)
    {
      List<IInformationItem> list = new List<IInformationItem>();

      FileName = fileName;

      if (fileType != DSFileType.unknown && fileType != DSFileType.DS6XFile )
      {
        IInformationItem importedJob = JobImport(fileName, fileType, false, nextOrderId);
        if (importedJob != null)
        {
          list.Add(importedJob);
        }
      }
      return list;
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// BD4XFile and BD5File follow the same path and differ only in the tag passed to decryption.
    /// OBXFile and BD4File throw. Any other type returns null and leaves FileData untouched.
    /// </summary>
    private IInformationItem JobImport(string fileName, DSFileType fileType, bool suppressImportWarnings, int nextOrderId)
    {
      IInformationItem jobItem = null;

      IInformationManager informationManager = InformationManager.GetInstance();
      if (fileType == DSFileType.BD4XFile)
      {
        // FileData is assigned before the import runs, so it still holds the decrypted set when
        // the import returns null.
        FileData = DS6DataExportSecurity.DecryptDataSet(fileName, "BD4XFile");
        jobItem = JobImportBdxFileV2(FileData, informationManager, nextOrderId);
      }
      else if (fileType == DSFileType.BD5File)
      {
        FileData = DS6DataExportSecurity.DecryptDataSet(fileName, "BD5XFile");
        jobItem = JobImportBdxFileV2(FileData, informationManager, nextOrderId);
      }
      else if (fileType == DSFileType.unknown || fileType == DSFileType.OBXFile || fileType == DSFileType.BD4File)
      {
        throw new NotSupportedException("Importing files created by Data Station 4 is currently not supported.");
      }
      return jobItem;
    }
    private bool JobImportBdxFile(DataSet ds)
    {
      bool success = false;
      if (ds != null)
      {
        int tableCount = ds.Tables.Count;
      }
      return success;
    }
    /// <summary>
    /// A null set, or one with no tables, returns null without creating an importer. Otherwise
    /// NextOrderID must be set before Import is called.
    /// </summary>
    private IInformationItem JobImportBdxFileV2(DataSet ds, IInformationManager informationManager, int nextOrderId)
    {
      IInformationItem jobItem = null;
      if (ds != null && ds.Tables.Count > 0)
      {
        ImportBdxFilesV2 bdxfile = new ImportBdxFilesV2(informationManager);
        bdxfile.NextOrderID = nextOrderId;
        jobItem = bdxfile.Import(ds);
      }
      return jobItem;
    }
    #endregion
  }
}
