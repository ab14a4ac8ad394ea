/*
 * Names database system kinds by fixed integer codes, with -1 for unknown.
 */
#pragma warning disable 1570, 1584, 1591

namespace MELTAZA.ELNOREN.Data
{
    public enum DbmsSys { unknown = -1, jet = 0, sql = 1, sqlce = 2 }
}
