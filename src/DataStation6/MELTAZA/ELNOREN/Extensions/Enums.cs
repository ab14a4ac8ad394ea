/*
 * DateRange picks a day, week or month span; AppointmentStatus defaults to Undefined, its zero
 * value.
 */
namespace MELTAZA.ELNOREN.Extensions
{
    public enum DateRange
    {
        Day = 0,
        Week = 1,
        Month = 2
    }

    public enum AppointmentStatus
    {
        Undefined = 0,
        Offered = 1,
        Confirmed = 2,
        Deferred = 3,
        Canceled = 4
    }
}
