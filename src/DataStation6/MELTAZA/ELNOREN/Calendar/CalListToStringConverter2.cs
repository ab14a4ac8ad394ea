/*
 * WPF value converter that turns a CalAppointment into display text for bindings. It gives one
 * line per contact, formatted as last name, comma, first name, or the appointment's header text
 * when it has no contacts. Converting back is not supported.
 */
using MindFusion.Scheduling.Wpf;
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    public class CalListToStringConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            // Any value that is not a CalAppointment, including null, yields an empty string.
            CalAppointment Item = value as CalAppointment;
            if (Item != null)
            {

                // Contacts take precedence; the header text is used only when the list is empty,
                // and it gets no trailing newline.
                if (Item.Contacts.Count > 0)
                {
                    for (int count = 0; count < Item.Contacts.Count; count++)
                    {

                        string name = String.Empty;
                        string lastName = Item.Contacts[count].LastName;
                        string firstName = Item.Contacts[count].FirstName;

                        // Examples: last "Smith" and first "Ann" give "Smith, Ann"; only one of
                        // them gives that name alone; neither gives an empty name, which is
                        // skipped.
                        if (!String.IsNullOrEmpty(lastName))
                        {
                            name += lastName;
                        }

                        if (!String.IsNullOrEmpty(firstName) && (name.Length > 0))
                        {
                            name += ", " + firstName;
                        }
                        else if (!String.IsNullOrEmpty(firstName))
                        {
                            name += firstName;
                        }

                        if (!String.IsNullOrEmpty(name))
                        {
                            // AppendLine leaves a newline after every name, including the last
                            // one.
                            stringBuilder.AppendLine(name);
                        }

                    }
                }
                else
                    stringBuilder.Append(Item.HeaderText);
            }

            return stringBuilder.ToString();
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way.
            throw new NotSupportedException();
        }
    }
}
