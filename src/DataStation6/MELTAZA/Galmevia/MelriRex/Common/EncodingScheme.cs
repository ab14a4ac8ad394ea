/*
 * Holds the ISO-8859-1 encoding name as a shared string constant.
 */
namespace MELTAZA.Galmevia.MelriRex.Common
{
    public static class EncodingScheme
    {
        public const string Iso8859_1 = "iso-8859-1";
    }
}
