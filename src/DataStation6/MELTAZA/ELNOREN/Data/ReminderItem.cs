using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An item the reminder found: the information item it is about, and its subject, remark and
    /// due date as the derived class reads them.
    /// </summary>
    public abstract class ReminderItem
    {
        /// <summary>
        /// Gets or sets the information item this reminder is about.
        /// </summary>
        public IInformationItem InformationItem { get; set; }

        public string Subject { get { return GetSubject(); } }

        public string Remark { get { return GetRemark(); } }

        public string DueDate { get { return GetDueDate(); } }

        public DateTime DueDateTime { get { return GetDueDateTime(); } }

        protected abstract string GetDueDate();

        protected abstract DateTime GetDueDateTime();

        protected abstract string GetRemark();

        protected abstract string GetSubject();

        protected T ItemPropertyValue<T>(string propertyName)
        {
            return ItemPropertyValue<T>(InformationItem, propertyName);
        }

        /// <summary>
        /// Reads a property of the item as T; default(T) when the item or value is missing or
        /// does not convert.
        /// </summary>
        protected static T ItemPropertyValue<T>(IInformationItem item, string propertyName)
        {
            object value = item != null ? item.GetValue(propertyName, null) : null;
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
