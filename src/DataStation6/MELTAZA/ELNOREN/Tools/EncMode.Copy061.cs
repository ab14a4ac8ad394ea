/*
 * Enumerates two modes, Internal and External.
 */
using MELTAZA.DB.InformationManager.Interfaces;
using System.Security.Cryptography;
namespace MELTAZA.ELNOREN.Tools
{
    public enum EncMode
    {
        Internal,
        External
    }
}
