namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// The unit a reminder interval is given in.
    /// </summary>
    public enum ReminderUnit
    {
        Minute,
        Hour,
        Day
    }

    /// <summary>
    /// One change made in the appointment window: the control, what changed and the new value.
    /// </summary>
    public class WinAppointmentDataChanged
    {
        public string ControlName { get; set; }
        public string WhatChanged { get; set; }
        public object Data { get; set; }
    }
}
