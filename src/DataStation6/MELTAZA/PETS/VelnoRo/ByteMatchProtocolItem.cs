/*
 * Finds a fixed byte sequence anywhere in a byte stream and returns Next once it has been seen in
 * full. iTruthCount is the number of leading pattern bytes matched by the latest input. On a
 * mismatch, FallBack recomputes it so overlapping occurrences are not missed.
 */
using System.Text;

namespace MELTAZA.PETS.VelnoRo
{
    public class ByteMatchProtocolItem : ProtocolItem
    {
        private byte[] matchBytes;
        private int iTruthCount;


        public byte[] MatchBytes
        {
            get { return matchBytes; }
            set { matchBytes = value; }
        }

        public void SetMatchBytes(byte[] bytes)
        {
            MatchBytes = bytes;
        }

        public void SetMatchBytes(string bytes)
        {
            // ISO-8859-1 turns each character up to U+00FF into exactly one byte of the same
            // value.
            MatchBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(bytes);
        }

        public override ProtocolControl Receive(byte data)
        {
            if (data == matchBytes[iTruthCount])
            {
                iTruthCount++;
                if (iTruthCount == matchBytes.Length)
                {
                    iTruthCount = 0;
                    return ProtocolControl.Next;
                }
            }
            else
            {
                // A mismatch falls back to the longest partial match that still ends with this byte.
                iTruthCount = FallBack(data);
            }
            return ProtocolControl.None;
        }

        private int FallBack(byte data)
        {
            // Example: pattern ABAC after input ABA. A B fails against C; len 3 fails, and len 2
            // succeeds because the pattern starts with A then B, so the count becomes 2.
            for (int len = iTruthCount; len > 0; len--)
            {
                int start = iTruthCount - len + 1;
                bool ok = matchBytes[len - 1] == data;
                for (int i = 0; ok && i < len - 1; i++)
                    ok = matchBytes[start + i] == matchBytes[i];
                if (ok)
                    return len;
            }
            return 0;
        }

        public override void Reset()
        {
            iTruthCount = 0;
            base.Reset();
        }
    }
}
