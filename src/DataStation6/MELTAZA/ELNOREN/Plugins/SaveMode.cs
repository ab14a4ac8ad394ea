/*
 * Bit flags for save behaviour, held in a 16-bit short so that several can be combined with
 * bitwise OR.
 */
using System;

namespace MELTAZA.ELNOREN.Plugins
{
    [Flags]
    public enum SaveMode : short
    {
        smSaveNormal = 0x01,
        smSaveAsNew = 0x02,
        smEmailNow = 0x04,
        smSaveXML = 0x08,
        smDsShutDown = 0x10,
        smUserInteract = 0x20,
        smChangJobRef = 0x40,
        smSavePrint = 0x80,
        smSaveManufacture = 0x100,

        /// <summary>
        /// No flag set: a plain save without the sent-for-manufacture check.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// These aliases reuse the sm bits, so Save | CopyToNew is 0x03, the same as smSaveNormal |
        /// smSaveAsNew.
        /// </summary>
        Save = smSaveNormal,
        CopyToNew = smSaveAsNew,
        SaveAllServersOff = smDsShutDown,
        SaveAsRequiredForManufacturedJobs = smSaveManufacture,
        DoNotSaveIfNew = 0x200,
        LegacyAutoDetect = 0x400
    }
   
}
