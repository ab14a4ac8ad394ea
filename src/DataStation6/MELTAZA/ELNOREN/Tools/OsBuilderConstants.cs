/*
 * Comparison operators, sort directions and value data types. In each enum the first member is the
 * zero default, so an unset comparison means ctEqualTo.
 */
namespace MELTAZA.ELNOREN.Tools
{
    public enum osComparisonType
    {
        ctEqualTo,
        ctGreaterThan,
        ctLessThan,
        ctNotEqualTo,
        ctLike,
        ctGreaterThanEqualTo,
        ctLessThanEqualTo
    }

    public enum sortOrder
    {
        soNone,
        soAscending,
        soDescending
    }

    public enum dataType
    {
        dtNone,
        dtInteger,
        dtDouble,
        dtBoolean,
        dtString
    }
}
