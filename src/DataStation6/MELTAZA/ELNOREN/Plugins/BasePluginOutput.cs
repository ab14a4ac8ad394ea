/*
 * Collects the messages and buttons a plugin hands back for display, and works out their order and
 * their overall status. UserMessages keeps UserMessage and UserMessageBoxButton entries in private
 * lists in the order they were added. The Sorted views copy those lists and sort the copies by
 * DisplayOrder through the two comparers. OverallStatus either folds every message's
 * ValidityIndicator through CombineStatuses or returns a value set explicitly, and assigning it
 * switches automatic calculation off.
 */
using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Stores its values as WPF dependency properties so they can be bound, and as a
    /// DependencyObject it must be read and written on the thread that created it.
    /// </summary>
    public class UserMessage : System.Windows.DependencyObject, MELTAZA.ELNOREN.Plugins.IUserMessage
    {
        /// <summary>
        /// Registered without metadata, so each property starts at its type's default: null text,
        /// DisplayOrder 0, AllowMerging false, ValidityIndicator 0.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MessageTextProperty = 
            System.Windows.DependencyProperty.Register("MessageText", typeof(string), typeof(MELTAZA.ELNOREN.Plugins.UserMessage));

        public string MessageText
        {
            get { return (string)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty DisplayOrderProperty =
            System.Windows.DependencyProperty.Register("DisplayOrder", typeof(double), typeof(MELTAZA.ELNOREN.Plugins.UserMessage));

        public double DisplayOrder
        {
            get { return (double)GetValue(DisplayOrderProperty); }
            set { SetValue(DisplayOrderProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty SourcePluginProperty =
            System.Windows.DependencyProperty.Register("SourcePlugin", typeof(IDSPlugin), typeof(MELTAZA.ELNOREN.Plugins.UserMessage));

        public IDSPlugin SourcePlugin
        {
            get { return (IDSPlugin)GetValue(SourcePluginProperty); }
            set { SetValue(SourcePluginProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty AllowMergingProperty =
            System.Windows.DependencyProperty.Register("AllowMerging", typeof(bool), typeof(MELTAZA.ELNOREN.Plugins.UserMessage));

        public bool AllowMerging
        {
            get { return (bool)GetValue(AllowMergingProperty); }
            set { SetValue(AllowMergingProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ValidityIndicatorProperty =
            System.Windows.DependencyProperty.Register("ValidityIndicator", typeof(ValidityStatus), typeof(MELTAZA.ELNOREN.Plugins.UserMessage));

        public ValidityStatus ValidityIndicator
        {
            get { return (ValidityStatus)GetValue(ValidityIndicatorProperty); }
            set { SetValue(ValidityIndicatorProperty, value); }
        }

        /// <summary>
        /// Gives the enum name, a colon and the text; a null MessageText leaves just the status and
        /// ": ".
        /// </summary>
        public override string ToString()
        {
            return ValidityIndicator + ": " + MessageText;
        }
    }

    /// <summary>
    /// Uses plain auto-properties rather than dependency properties, so it has no thread affinity
    /// and raises no change notifications.
    /// </summary>
    public class UserMessageBoxButton : MELTAZA.ELNOREN.Plugins.IUserMessageBoxButton
    {
        public string Key
        {
            get;
            set;
        }
        public string DisplayText
        {
            get;
            set;
        }

        public double DisplayOrder
        {
            get;
            set;
        }
    }

    public class UserMessages : System.Windows.DependencyObject, IUserMessages
    {
        public static readonly System.Windows.DependencyProperty HeaderProperty =
            System.Windows.DependencyProperty.Register("Header", typeof(string), typeof(MELTAZA.ELNOREN.Plugins.UserMessages));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Messages hands out this live list, so callers can add or remove entries directly without
        /// going through AddMessage.
        /// </summary>
        private List<IUserMessage> messages = new List<IUserMessage>();
        public System.Collections.Generic.IList<IUserMessage> Messages
        {
            get{return messages;}
        }

        public System.Collections.Generic.IList<IUserMessage> SortedMessages
        {
            get
            {
                // Sorts a copy so the stored list keeps insertion order; List.Sort is unstable, so
                // messages with equal DisplayOrder may come out in any relative order.
                List<IUserMessage> retval = new List<IUserMessage>(messages);
                retval.Sort(new MessageDisplayOrderComparer());
                return retval;
            }
        }

        public int Count
        {
            get
            {
                return messages.Count;
            }
        }

        /// <summary>
        /// Only creates the message; it is not in the list until passed to AddMessage.
        /// </summary>
        public IUserMessage NewMessage()
        {
            return new UserMessage();
        }
        public void AddMessage(IUserMessage message)
        {
            messages.Add(message);
        }

        /// <summary>
        /// The new message keeps DisplayOrder 0 and AllowMerging false; it is returned so the
        /// caller can set those afterwards.
        /// </summary>
        public IUserMessage AddMessage(string messagetext, ValidityStatus validityIndicator)
        {
            IUserMessage message = NewMessage();
            message.MessageText = messagetext;
            message.ValidityIndicator = validityIndicator;
            AddMessage(message);
            return message;
        }


        private List<IUserMessageBoxButton> buttons = new List<IUserMessageBoxButton>();
        
        public IUserMessageBoxButton NewButton()
        {
            return new UserMessageBoxButton();
        }

        /// <summary>
        /// Adds without checking Key, so duplicates are possible here, unlike with the string
        /// overload below.
        /// </summary>
        public void AddButton(IUserMessageBoxButton button)
        {
            buttons.Add(button);
        }

        public IUserMessageBoxButton AddButton(string key, string displayText)
        {
            // Keys are compared case-sensitively. If the key already exists, the existing button
            // comes back unchanged, e.g. AddButton("ok", "OK") then AddButton("ok", "Okay")
            // returns the first button, still showing "OK".
            if (buttons.FirstOrDefault(x => x.Key == key) == null)
            {
                IUserMessageBoxButton newbutton = NewButton();
                newbutton.Key = key;
                newbutton.DisplayText = displayText;
                AddButton(newbutton);
                return newbutton;
            }
            else
            {
                return buttons.FirstOrDefault(x => x.Key == key);
            }
        }

        public IList<IUserMessageBoxButton> Buttons
        {
            get { return buttons; }
        }

        public IList<IUserMessageBoxButton> SortedButtons
        {
            get
            {
                List<IUserMessageBoxButton> retval = new List<IUserMessageBoxButton>(buttons);
                retval.Sort(new ButtonDisplayOrderComparer());
                return retval;
            }
        }
        /// <summary>
        /// The list is created with the object, so in practice this is true once any button has
        /// been added.
        /// </summary>
        public bool HasCustomButtons
        {
            get
            {
                return buttons != null && buttons.Count > 0;
            }
        }

        /// <summary>
        /// Returned by OverallStatus only if AutoCalculateOverallStatus is turned off before any
        /// value has been assigned.
        /// </summary>
        private ValidityStatus explicitOverallStatus = (ValidityStatus)(-1);
        
        private bool autoCalculateOverallStatus = true;

        public ValidityStatus OverallStatus 
        { 
            get
            {
                if (AutoCalculateOverallStatus)
                {
                    return GetCalculatedOverallStatus();
                }
                else
                {
                    return explicitOverallStatus;
                }
            }
            set
            {
                explicitOverallStatus = value;
                autoCalculateOverallStatus = false; //A manual change means we don't do automatic recalculations.
            }
        }

        /// <summary>
        /// Returns null when there are no messages. Otherwise texts are joined in DisplayOrder with
        /// newlines, e.g. "B" at order 2 and "A" at order 1 give "A", newline, "B". A null text at
        /// the start is skipped without a newline.
        /// </summary>
        public string MergedMessages
        {
            get
            {
                string retval = null;
                foreach (IUserMessage message in SortedMessages)
                {
                    if (retval == null)
                    {
                        retval = message.MessageText;
                    }
                    else
                    {
                        retval = retval + Environment.NewLine + message.MessageText;
                    }
                }
                return retval;
            }
        }
        /// <summary>
        /// Starts at status 0 and combines messages in insertion order, so an empty list yields 0.
        /// </summary>
        private ValidityStatus GetCalculatedOverallStatus()
        {
            ValidityStatus retval = 0;
            foreach (IUserMessage message in Messages)
            {
                retval = MELTAZA.ELNOREN.Data.StandardEnumerationHelpers.CombineStatuses(retval, message.ValidityIndicator);
            }

            return retval;
        }

        /// <summary>
        /// Setting this back to true resumes calculation; the explicit value is kept and is
        /// returned again if calculation is later turned off.
        /// </summary>
        public bool AutoCalculateOverallStatus
        {
            get
            {
                return autoCalculateOverallStatus;
            }
            set
            {
                autoCalculateOverallStatus = value;
            }
        }

    }

    /// <summary>
    /// Orders nulls before any message, then sorts by ascending DisplayOrder; equal orders compare
    /// as 0.
    /// </summary>
    public class MessageDisplayOrderComparer:Comparer<MELTAZA.ELNOREN.Plugins.IUserMessage>
    {
        public override int Compare(IUserMessage x, IUserMessage y)
        {
            int retval = 0;
            if (x == null && y == null)
            {
                retval = 0;
            }
            else if (x == null)
            {
                retval = -1;
            }
            else if (y == null)
            {
                retval = 1;
            }
            else
            {
                if (x.DisplayOrder < y.DisplayOrder)
                {
                    retval = -1;
                }
                else if (x.DisplayOrder > y.DisplayOrder)
                {
                    retval = 1;
                }
                else
                {
                    retval = 0;
                }
            }
            return retval;
        }
    }

    /// <summary>
    /// Uses the same rules as the message comparer; buttons made by AddButton(key, text) all have
    /// DisplayOrder 0 and so tie unless it is set.
    /// </summary>
    public class ButtonDisplayOrderComparer : Comparer<IUserMessageBoxButton>
    {
        public override int Compare(IUserMessageBoxButton x, IUserMessageBoxButton y)
        {
            int retval = 0;
            if (x == null && y == null)
            {
                retval = 0;
            }
            else if (x == null)
            {
                retval = -1;
            }
            else if (y == null)
            {
                retval = 1;
            }
            else
            {
                if (x.DisplayOrder < y.DisplayOrder)
                {
                    retval = -1;
                }
                else if (x.DisplayOrder > y.DisplayOrder)
                {
                    retval = 1;
                }
                else
                {
                    retval = 0;
                }
            }
            return retval;
        }
    }


}
