/*
 * Holds a scheduling recurrence pattern with its start time, end time and master item, and
 * converts recurrence patterns to and from XML text kept on appointments and information items.
 * Both static methods build a throwaway Schedule and XmlSerializationContext on each call, which
 * the library's LoadFrom and SaveTo need. AppointmentRecurrence turns a stored XML string into a
 * new Recurrence on an appointment. UpdateRecurrenceInformationItem serialises a pattern and
 * stores the text under the "RecurrenceItem" key.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using System;
    using System.Xml;
    using MindFusion.Scheduling;
    using MELTAZA.ELNOREN.Data;

    public class CalRecurrence {

        public CalRecurrence() {
        }
        public CalRecurrence(MindFusion.Scheduling.Recurrence recurrencePattern, System.DateTime recurrenceStartTime, System.DateTime recurrenceEndTime) {
            this.Recurrence = recurrencePattern;
            this.RecurrenceStartTime = recurrenceStartTime;
            this.RecurrenceEndTime = recurrenceEndTime;
        }

        public MindFusion.Scheduling.Item Master {
            get;
            set;
        }

        public MindFusion.Scheduling.Recurrence Recurrence {
            get;
            set;
        }

        public System.DateTime RecurrenceEndTime {
            get;
            set;
        }

        public System.DateTime RecurrenceStartTime {
            get;
            set;
        }

        /// <summary>
        /// Only fills an appointment that has no recurrence yet; a null or empty string does
        /// nothing, and malformed XML makes the InnerXml assignment throw an XmlException.
        /// </summary>
        public static void AppointmentRecurrence(CalAppointmentBase app, string itemString) {
            if (!string.IsNullOrEmpty(itemString)) {
                // Setup XML loader
                var schedule = new Schedule();
                var doc = new XmlDocument { InnerXml = itemString };
                var context = new XmlSerializationContext(schedule, doc);
                var self = (XmlElement)doc.FirstChild;
                // A monthOfYear value of zero or less on the root element means no pattern is
                // created, even when the XML parsed.
                if (app.Recurrence == null && self != null &&
                    context.ReadInt("monthOfYear", self) > 0) {
                    app.Recurrence = new Recurrence();
                    app.Recurrence.LoadFrom(self, context);
                }
            }
        }

        public static void UpdateRecurrenceInformationItem(IInformationItem appointmentItem, Recurrence recurrence, string propertyName) {
            if (appointmentItem != null && recurrence != null) {
                // Setup recurrence XML saver
                var schedule = new Schedule();
                var doc = new XmlDocument();
                var context = new XmlSerializationContext(schedule, doc);
                // The root element takes its name from propertyName, but the text is always stored
                // under "RecurrenceItem"; the stored text includes that root element.
                var root = doc.CreateElement(propertyName);
                doc.AppendChild(root);

                recurrence.SaveTo(root, context);
                appointmentItem.SetValue("RecurrenceItem", doc.InnerXml);
            }
        }
    }
}
