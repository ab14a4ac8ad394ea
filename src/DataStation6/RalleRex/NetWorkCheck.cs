/*
 * Offers two helpers: a static check of whether the machine has a network connection, and a small
 * framing protocol for sending strings over a stream. ServiceAvailable records a reason in the
 * shared static ServiceStatusMessage, which the next call overwrites. StreamString writes each
 * string as a two-byte big-endian length followed by its UTF-8 bytes, and ReadString expects the
 * same layout, so both ends of the stream must use this class or the same format.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Text;

namespace RalleRex
{
    public class NetWorkCheck
    {
        /// <summary>
        /// Static, so it is shared by every caller in the process and holds only the result of the
        /// latest check.
        /// </summary>
        public static string ServiceStatusMessage { get; set; }

        public static bool ServiceAvailable()
        {
            bool returnCode = true;
            // Cleared first, so a successful check leaves it empty.
            ServiceStatusMessage = string.Empty;
            ServicePointManager.Expect100Continue = true;
            // These ServicePointManager settings are process-wide and apply to every later
            // HttpWebRequest, not only to requests made in this class.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // NetworkInterface.GetIsNetworkAvailable reports whether any network interface is up;
            // it does not test whether a particular server can be reached.
            if (!NetworkAvailable())
            {
                ServiceStatusMessage = "no network";
                returnCode = false;
            }

            return returnCode;
        }

        private static bool InternetAvailable(string uriString)
        {
            bool rsp = false;

            // The "as" cast gives null for URIs that do not create an HTTP request, such as file
            // paths, and that case returns false.
            HttpWebRequest tstWebRequest = WebRequest.Create(uriString) as HttpWebRequest;

            if (tstWebRequest != null)
            {
                HttpWebResponse httpWebResponse;
                try
                {
                    httpWebResponse = tstWebRequest.GetResponse() as HttpWebResponse;
                }
                catch (WebException webex)
                {
                    // Error status codes arrive as a WebException; taking its response still lets
                    // the status be checked, while connection failures carry no response and give
                    // null.
                    if (webex.Response is HttpWebResponse)
                    {
                        httpWebResponse = (HttpWebResponse)webex.Response;
                    }
                    else
                    {
                        httpWebResponse = null;
                    }
                }

                // Only status 200 counts as reachable; for example, a 404 or a redirect that is
                // not followed gives false.
                if ((httpWebResponse != null) && (httpWebResponse.StatusCode == HttpStatusCode.OK))
                {
                    rsp = true;
                }
                if (!string.IsNullOrEmpty(httpWebResponse?.StatusDescription))
                {
                    string statusDesc = httpWebResponse.StatusDescription;
                }
            }

            return rsp;
        }

        private static bool NetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }

    // Defines the data protocol for reading and writing strings on our stream
    public class StreamString
    {
        /// <summary>
        /// Used to decode on read; writing encodes with Encoding.UTF8 instead.
        /// </summary>
        private UTF8Encoding streamEncoding;

        public StreamString()
        {
            this.streamEncoding = new UTF8Encoding();
        }

        public StreamString(Stream pipeStream)
            : this()
        {
            this.PipeStream = pipeStream;
        }

        public Stream PipeStream { get; set; }

        public string ReadString()
        {
            string outString = string.Empty;
            if (this.PipeStream != null)
            {
                try
                {
                    // The reader is not disposed, because disposing a BinaryReader closes the
                    // stream it wraps and would end the pipe.
                    BinaryReader br = new BinaryReader(this.PipeStream);
                    // The length is two bytes, high byte first; for example, bytes 1 and 44 give 1
                    // * 256 + 44 = 300 bytes. This limits a message to 65535 bytes.
                    int len = (int)br.ReadByte() * 256;
                    len += (int)br.ReadByte();
                    // ReadBytes returns fewer bytes if the stream ends early, and that shorter
                    // buffer is still decoded.
                    byte[] inBuffer = br.ReadBytes(len);
                    outString = this.streamEncoding.GetString(inBuffer);
                }
                catch (Exception e)
                {
                    // Any read failure, such as the stream ending before the length bytes, is
                    // printed to the console and an empty string is returned.
                    Console.WriteLine(e.Message);
                }
            }
            return outString;
        }

        public int WriteString(string outString)
        {
            int len = 0;

            if (this.PipeStream != null)
            {
                if (outString != null)
                {
                    try
                    {
                        // The prefix counts encoded bytes, not characters; for example, "é" is two
                        // UTF-8 bytes, so the prefix is 0 then 2.
                        byte[] outBuffer = System.Text.Encoding.UTF8.GetBytes(outString);
                        int length = outBuffer.Length;

                        BinaryWriter bw = new BinaryWriter(this.PipeStream);
                        // The high byte is length / 256 and the low byte is length & 255, which
                        // matches the order ReadString reads them in.
                        bw.Write((byte)(length / 256));
                        bw.Write((byte)(length & 255));
                        bw.Write(outBuffer);
                        // Flushing pushes the message out at once, so a reader waiting on the pipe
                        // gets it without more writes.
                        bw.Flush();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            return len;
        }
    }
}
