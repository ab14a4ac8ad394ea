namespace MELTAZA.Galmevia.ARCHIVE
{
    public enum HandSide { None, Left, Right }
}
