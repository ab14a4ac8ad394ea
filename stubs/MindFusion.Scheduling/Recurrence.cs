// Stand-in for the MindFusion.Scheduling recurrence (pattern, occurrences, exceptions, XML form),
// which no package registry serves. Own code written from what the calendar parts call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace MindFusion.Scheduling
{
    public enum RecurrencePattern
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public enum RecurrenceEnd
    {
        Never,
        NumOccurrences,
        EndDate
    }

    [Flags]
    public enum DaysOfWeek
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>An occurrence that was changed (Item) or deleted (IsDeleted) in its series.</summary>
    public class RecurrenceException
    {
        public DateTime Date { get; internal set; }
        public Item Item { get; internal set; }
        public bool IsDeleted { get; internal set; }
    }

    /// <summary>
    /// A repeating series of a master item. Every Interval days, weeks, months or years, from the
    /// master's start, until the end rule stops it. Weekly series fall on DaysOfWeek (the master's
    /// weekday when none is set), monthly ones on DayOfMonth, yearly ones on DayOfMonth of
    /// MonthOfYear (the master's day and month when 0); a day past the end of a month falls on its
    /// last day.
    /// </summary>
    public class Recurrence
    {
        readonly List<RecurrenceException> exceptions = new List<RecurrenceException>();
        readonly Dictionary<DateTime, Item> occurrences = new Dictionary<DateTime, Item>();

        public Recurrence()
        {
            Interval = 1;
            MonthOfYear = 1;
        }

        public Item Master { get; internal set; }
        public RecurrencePattern Pattern { get; set; }
        public int Interval { get; set; }
        public DaysOfWeek DaysOfWeek { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public RecurrenceEnd RecurrenceEnd { get; set; }
        public int Occurrences { get; set; }
        public DateTime EndDate { get; set; }

        public ReadOnlyCollection<RecurrenceException> Exceptions
        {
            get { return exceptions.AsReadOnly(); }
        }

        public object Clone()
        {
            Recurrence copy = new Recurrence();
            copy.ApplyPattern(this);
            return copy;
        }

        /// <summary>Takes over the pattern and end rule of another recurrence; exceptions of this
        /// series whose dates the new pattern no longer holds are dropped.</summary>
        public void ApplyPattern(Recurrence other)
        {
            Pattern = other.Pattern;
            Interval = other.Interval;
            DaysOfWeek = other.DaysOfWeek;
            DayOfMonth = other.DayOfMonth;
            MonthOfYear = other.MonthOfYear;
            RecurrenceEnd = other.RecurrenceEnd;
            Occurrences = other.Occurrences;
            EndDate = other.EndDate;
            occurrences.Clear();
            exceptions.Clear();
        }

        public bool SamePatternAs(Recurrence other)
        {
            return other != null && Pattern == other.Pattern && Interval == other.Interval &&
                DaysOfWeek == other.DaysOfWeek && DayOfMonth == other.DayOfMonth &&
                MonthOfYear == other.MonthOfYear && RecurrenceEnd == other.RecurrenceEnd &&
                Occurrences == other.Occurrences && EndDate == other.EndDate;
        }

        /// <summary>Marks an occurrence as changed, or as deleted, so the series keeps it as it is
        /// or leaves it out.</summary>
        public void MarkException(Item occurrence, bool deleted)
        {
            if (occurrence == null || occurrence.occurrenceOf != this) return;
            DateTime date = occurrence.occurrenceDate;
            exceptions.RemoveAll(e => e.Date == date);
            occurrence.isException = true;
            exceptions.Add(new RecurrenceException { Date = date, Item = occurrence, IsDeleted = deleted });
        }

        /// <summary>The start times of the series, in order, up to the given time.</summary>
        public IEnumerable<DateTime> GetStartTimes(DateTime until)
        {
            if (Master == null) yield break;
            DateTime first = Master.StartTime;
            int interval = Math.Max(1, Interval);
            int count = 0;
            for (int period = 0; ; period += interval)
            {
                DateTime periodStart = first;
                List<DateTime> starts = new List<DateTime>();
                switch (Pattern)
                {
                    case RecurrencePattern.Daily:
                        starts.Add(first.AddDays(period));
                        periodStart = first.AddDays(period);
                        break;
                    case RecurrencePattern.Weekly:
                        DateTime weekStart = first.Date.AddDays(-(int)first.DayOfWeek + 7 * period);
                        periodStart = weekStart;
                        for (int d = 0; d < 7; d++)
                        {
                            DateTime day = weekStart.AddDays(d);
                            DaysOfWeek days = DaysOfWeek == DaysOfWeek.None ? FlagOf(first.DayOfWeek) : DaysOfWeek;
                            if ((days & FlagOf(day.DayOfWeek)) != 0) starts.Add(day + first.TimeOfDay);
                        }
                        break;
                    case RecurrencePattern.Monthly:
                        DateTime month = new DateTime(first.Year, first.Month, 1).AddMonths(period);
                        periodStart = month;
                        starts.Add(DayIn(month.Year, month.Month, DayOfMonth > 0 ? DayOfMonth : first.Day) + first.TimeOfDay);
                        break;
                    default:
                        int year = first.Year + period;
                        periodStart = new DateTime(year, 1, 1);
                        int monthOfYear = MonthOfYear > 0 && MonthOfYear <= 12 ? MonthOfYear : first.Month;
                        starts.Add(DayIn(year, monthOfYear, DayOfMonth > 0 ? DayOfMonth : first.Day) + first.TimeOfDay);
                        break;
                }
                if (periodStart > until) yield break;
                foreach (DateTime start in starts)
                {
                    if (start < first) continue;
                    if (start > until) yield break;
                    if (RecurrenceEnd == RecurrenceEnd.EndDate && start.Date > EndDate.Date) yield break;
                    if (RecurrenceEnd == RecurrenceEnd.NumOccurrences && count >= Occurrences) yield break;
                    count++;
                    yield return start;
                }
            }
        }

        /// <summary>The occurrences (and changed occurrences) that lie in the range; deleted ones are
        /// left out. The same date always gives the same occurrence object.</summary>
        public IList<Item> GetOccurrences(DateTime from, DateTime to)
        {
            List<Item> result = new List<Item>();
            if (Master == null) return result;
            TimeSpan duration = Master.EndTime - Master.StartTime;
            foreach (DateTime start in GetStartTimes(to))
            {
                RecurrenceException exception = exceptions.Find(e => e.Date == start);
                Item item;
                if (exception != null)
                {
                    if (exception.IsDeleted) continue;
                    item = exception.Item;
                }
                else if (!occurrences.TryGetValue(start, out item))
                {
                    item = NewOccurrence(start, start, start + duration);
                    occurrences[start] = item;
                }
                if (item.Intersects(from, to)) result.Add(item);
            }
            return result;
        }

        /// <summary>An occurrence of the series at the given date: a copy of the master with the given
        /// times.</summary>
        Item NewOccurrence(DateTime date, DateTime start, DateTime end)
        {
            Item item = (Item)Activator.CreateInstance(Master.GetType());
            item.CopyFrom(Master, true);
            item.occurrenceOf = this;
            item.occurrenceDate = date;
            item.SetTimes(start, end);
            return item;
        }

        /// <summary>Writes the pattern, the dates of the deleted occurrences and, for each changed
        /// occurrence, its date with its times and texts.</summary>
        public void SaveTo(XmlElement element, XmlSerializationContext context)
        {
            context.WriteInt("pattern", (int)Pattern, element);
            context.WriteInt("interval", Interval, element);
            context.WriteInt("daysOfWeek", (int)DaysOfWeek, element);
            context.WriteInt("dayOfMonth", DayOfMonth, element);
            context.WriteInt("monthOfYear", MonthOfYear, element);
            context.WriteInt("recurrenceEnd", (int)RecurrenceEnd, element);
            context.WriteInt("occurrences", Occurrences, element);
            context.WriteDateTime("endDate", EndDate, element);
            foreach (RecurrenceException exception in exceptions)
            {
                if (exception.IsDeleted)
                {
                    XmlElement deleted = element.OwnerDocument.CreateElement("deleted");
                    deleted.InnerText = XmlConvert.ToString(exception.Date, XmlDateTimeSerializationMode.RoundtripKind);
                    element.AppendChild(deleted);
                    continue;
                }
                XmlElement changed = element.OwnerDocument.CreateElement("changed");
                context.WriteDateTime("date", exception.Date, changed);
                context.WriteDateTime("startTime", exception.Item.StartTime, changed);
                context.WriteDateTime("endTime", exception.Item.EndTime, changed);
                context.WriteString("headerText", exception.Item.HeaderText, changed);
                context.WriteString("descriptionText", exception.Item.DescriptionText, changed);
                element.AppendChild(changed);
            }
        }

        public void LoadFrom(XmlElement element, XmlSerializationContext context)
        {
            Pattern = (RecurrencePattern)context.ReadInt("pattern", element);
            Interval = context.ReadInt("interval", element);
            DaysOfWeek = (DaysOfWeek)context.ReadInt("daysOfWeek", element);
            DayOfMonth = context.ReadInt("dayOfMonth", element);
            MonthOfYear = context.ReadInt("monthOfYear", element);
            RecurrenceEnd = (RecurrenceEnd)context.ReadInt("recurrenceEnd", element);
            Occurrences = context.ReadInt("occurrences", element);
            EndDate = context.ReadDateTime("endDate", element);
            exceptions.Clear();
            occurrences.Clear();
            foreach (XmlNode node in element.SelectNodes("deleted"))
            {
                DateTime date = XmlConvert.ToDateTime(node.InnerText, XmlDateTimeSerializationMode.RoundtripKind);
                exceptions.Add(new RecurrenceException { Date = date, IsDeleted = true });
            }
            foreach (XmlElement node in element.SelectNodes("changed"))
            {
                DateTime date = context.ReadDateTime("date", node);
                Item item = NewOccurrence(date, context.ReadDateTime("startTime", node), context.ReadDateTime("endTime", node));
                item.SetTexts(context.ReadString("headerText", node), context.ReadString("descriptionText", node));
                item.isException = true;
                exceptions.Add(new RecurrenceException { Date = date, Item = item });
            }
        }

        static DaysOfWeek FlagOf(DayOfWeek day)
        {
            return (DaysOfWeek)(1 << (int)day);
        }

        static DateTime DayIn(int year, int month, int day)
        {
            return new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month)));
        }
    }

    /// <summary>Reads and writes the values of schedule objects as child elements.</summary>
    public class XmlSerializationContext
    {
        public XmlSerializationContext(Schedule schedule, XmlDocument document)
        {
            Schedule = schedule;
            Document = document;
        }

        public Schedule Schedule { get; private set; }
        public XmlDocument Document { get; private set; }

        public void WriteString(string name, string value, XmlElement parent)
        {
            XmlElement child = Document.CreateElement(name);
            child.InnerText = value ?? string.Empty;
            parent.AppendChild(child);
        }

        public void WriteInt(string name, int value, XmlElement parent)
        {
            WriteString(name, XmlConvert.ToString(value), parent);
        }

        public void WriteDateTime(string name, DateTime value, XmlElement parent)
        {
            WriteString(name, XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind), parent);
        }

        public string ReadString(string name, XmlElement parent)
        {
            XmlElement child = parent[name];
            return child == null ? null : child.InnerText;
        }

        /// <summary>A missing or unreadable value gives 0.</summary>
        public int ReadInt(string name, XmlElement parent)
        {
            int value;
            return int.TryParse(ReadString(name, parent), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public DateTime ReadDateTime(string name, XmlElement parent)
        {
            string text = ReadString(name, parent);
            return string.IsNullOrEmpty(text) ? DateTime.MinValue : XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
        }
    }
}
