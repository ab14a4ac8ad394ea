/*
 * Hand side values; HAND_LEFT and HAND_RIGHT are aliases of Left and Right.
 */
namespace MELTAZA.Galmevia.ARCHIVE
{
    public enum HandSide { None, Left, Right, HAND_LEFT = Left, HAND_RIGHT = Right }
}
