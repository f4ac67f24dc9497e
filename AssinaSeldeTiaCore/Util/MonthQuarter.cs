/*
 * Month and quarter enums numbered from 1, so casts match calendar numbering, e.g. (Month)3 is
 * March.
 */
namespace AssinaSeldeTiaCore.Util
{
    public enum Month
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December

    }

    public enum Quarter
    {
        First = 1,
        Second,
        Third,
        Fourth

    }

}
