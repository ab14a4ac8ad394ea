/*
 * Declares a callback signature that takes a command number and its data as a MemoryStream.
 */
using System;
using System.IO;


namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void Del_OnStandardProtocolComplete(Int32 iCmd, MemoryStream data);
}
