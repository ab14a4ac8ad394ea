/*
 * Copies files from the command line: with "-c" or "/c" and three paths, it copies the second path
 * to the third, then the first to the second. It returns 1 if either step throws, otherwise 0,
 * including when no flag is recognised.
 */
using System;
using System.IO;

namespace MELTAZA.ELNOREN.Tools
{
    public class Program
    {
        static int Main(string[] args)
        {
            int rtn = 0;
            if (args.Length > 0)
            {
                if (args[0] == "-c" || args[0] == "/c")
                {
                    try
                    {
                        // The file at args[2] is saved to args[3] before args[1] overwrites it, so
                        // "-c new cur old" leaves the prior cur in old. Fewer than four arguments
                        // throws IndexOutOfRangeException, which the catch below turns into exit
                        // code 1.
                        Console.WriteLine("Copying " + args[2] + " to " + args[3]);
                        CopyFile(args[2], args[3]);
                        Console.WriteLine("Copying " + args[1] + " to " + args[2]);
                        CopyFile(args[1], args[2]);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.ToString());
                        rtn = 1;
                    }
                }
            }
            return (rtn);
        }

        static void CopyFile(string sourcePath, string targetPath)
        {
            // A missing source is skipped without error, so Main still returns 0, and an existing
            // target is overwritten.
            if (File.Exists(sourcePath))
            {
                File.Copy(sourcePath, targetPath, true);
            }
        }
    }
}
