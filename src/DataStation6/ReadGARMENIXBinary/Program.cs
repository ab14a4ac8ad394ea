/*
 * Checks a file's header, a length character of 9 followed by nine characters containing "MYO",
 * and only then reads two blocks, each a 32-bit length and that many bytes; any exception ends the
 * read silently.
 */
using System;
using System.Linq;
using System.IO;

namespace ReadGARMENIXBinary
{
    static class ReadGARMENIX
    {
        static void main(string fileName)
        {
            Object obj = null;
            int nLen = 0;
            byte[] databuf = null;
            BinaryReader file = null;
            try
            {
                file = new BinaryReader(File.Open(fileName, FileMode.Open));

                // Read() decodes one character with the reader's encoding and returns its code, or
                // -1 at end of stream, so an empty file fails the check below.
                nLen = file.Read();
                if (nLen == 9)
                {
                    Char[] cBufA = new Char[9];
                    while (nLen > 0)
                    {
                        // As nLen counts down from 9 to 1, the index runs 0 to 8, filling the
                        // buffer in file order.
                        cBufA[9 - nLen] = (char)file.Read();
                        nLen--;
                    }
                    obj = new string(cBufA);
                    if (!((String)obj).Contains("MYO"))
                    {
                        obj = null;
                    }
                }
                // fermeture du fichier en cours d'erreur 
                if (obj == null)
                {
                    file.Close();
                    return;
                }

                // Lecture nb programmes
                nLen = file.ReadInt32();
                // Zero or negative lengths skip the block.
                if (nLen > 0)
                {
                    databuf = new byte[nLen];
                    file.Read(databuf, 0, nLen);
                }

                // Lecture nb programmes
                nLen = file.ReadInt32();
                databuf = null;
                if (nLen > 0)
                {
                    databuf = new byte[nLen];
                    file.Read(databuf, 0, nLen);

                    file.Close();
                }
            }
            catch (Exception)
            {
            }
            if (file != null)
            {
                file.Close();
            }
        }
    }
}
