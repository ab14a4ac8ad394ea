/*
 * Bundles email addresses, aliases, an order group ID and several send, fax and delivery flags as
 * WPF dependency properties, so each value can be bound and reports changes through the property
 * system. Each property is registered with no metadata, which makes the defaults null for strings,
 * false for flags and 0 for MinProductionTime, and each CLR wrapper just calls GetValue or
 * SetValue. As a DependencyObject, an instance can only be read or written from the thread that
 * created it.
 */
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
    public class OrderGroupEmail : DependencyObject
    {
        public OrderGroupEmail()
        {
            // Stores a local value equal to the registered default of false, so IsCustomEdit reads
            // the same as without this line, but the property now counts as locally set.
            IsCustomEdit = false;
        }

        /// <summary>
        /// Bindings and XAML resolve the registered name "EmailAddress", so it must stay equal to
        /// the wrapper's name; registering the same name twice for this owner throws when the type
        /// initialises.
        /// </summary>
        public static readonly DependencyProperty EmailAddressProperty = DependencyProperty.Register("EmailAddress", typeof(string), typeof(OrderGroupEmail));
        public string EmailAddress
        {
            get
            {
                return (string)GetValue(EmailAddressProperty);
            }
            set
            {
                SetValue(EmailAddressProperty, value);
            }
        }

        /// <summary>
        /// String with a null default; the (string) cast in the wrapper accepts null.
        /// </summary>
        public static readonly DependencyProperty OrderTypeDescriptionProperty = DependencyProperty.Register("OrderTypeDescription", typeof(string), typeof(OrderGroupEmail));
        public string OrderTypeDescription
        {
            get
            {
                return (string)GetValue(OrderTypeDescriptionProperty);
            }
            set
            {
                SetValue(OrderTypeDescriptionProperty, value);
            }
        }

        /// <summary>
        /// Alias and address are separate values with no link enforced between them, so either can
        /// be set while the other stays null.
        /// </summary>
        public static readonly DependencyProperty EmailAliasProperty = DependencyProperty.Register("EmailAlias", typeof(string), typeof(OrderGroupEmail));

        public string EmailAlias
        {
            get
            {
                return (string)GetValue(EmailAliasProperty);
            }
            set
            {
                SetValue(EmailAliasProperty, value);
            }
        }

        /// <summary>
        /// CC address and CC alias follow the same pattern as EmailAddress and EmailAlias, each
        /// defaulting to null.
        /// </summary>
        public static readonly DependencyProperty CCAddressProperty = DependencyProperty.Register("CCAddress", typeof(string), typeof(OrderGroupEmail));

        public string CCAddress
        {
            get
            {
                return (string)GetValue(CCAddressProperty);
            }
            set
            {
                SetValue(CCAddressProperty, value);
            }
        }

        public static readonly DependencyProperty CCAliasProperty = DependencyProperty.Register("CCAlias", typeof(string), typeof(OrderGroupEmail));

        public string CCAlias
        {
            get
            {
                return (string)GetValue(CCAliasProperty);
            }
            set
            {
                SetValue(CCAliasProperty, value);
            }
        }


        /// <summary>
        /// The (bool) cast in the getter cannot fail on null, because the property system rejects
        /// null for a bool-typed property.
        /// </summary>
        public static readonly DependencyProperty IsCustomEditProperty = DependencyProperty.Register("IsCustomEdit", typeof(bool), typeof(OrderGroupEmail));

        public bool IsCustomEdit
        {
            get
            {
                return (bool)GetValue(IsCustomEditProperty);
            }
            set
            {
                SetValue(IsCustomEditProperty, value);
            }
        }

        /// <summary>
        /// Held as text rather than a number, with a null default.
        /// </summary>
        public static readonly DependencyProperty OrderGroupIDProperty = DependencyProperty.Register("OrderGroupID", typeof(string), typeof(OrderGroupEmail));

        public string OrderGroupID
        {
            get
            {
                return (string)GetValue(OrderGroupIDProperty);
            }
            set
            {
                SetValue(OrderGroupIDProperty, value);
            }
        }

        /// <summary>
        /// SendByEmail and SendByFax are independent flags, so both can be true or both false;
        /// nothing in this class keeps them exclusive.
        /// </summary>
        public static readonly DependencyProperty SendByEmailProperty = DependencyProperty.Register("SendByEmail", typeof(bool), typeof(OrderGroupEmail));

        public bool SendByEmail
        {
            get
            {
                return (bool)GetValue(SendByEmailProperty);
            }
            set
            {
                SetValue(SendByEmailProperty, value);
            }
        }

        public static readonly DependencyProperty SendByFaxProperty = DependencyProperty.Register("SendByFax", typeof(bool), typeof(OrderGroupEmail));

        public bool SendByFax
        {
            get
            {
                return (bool)GetValue(SendByFaxProperty);
            }
            set
            {
                SetValue(SendByFaxProperty, value);
            }
        }

        /// <summary>
        /// Registered as Int32 so the unboxing cast in the getter matches; passing a value of
        /// another type to SetValue directly throws ArgumentException.
        /// </summary>
        public static readonly DependencyProperty MinProductionTimeProperty =
           DependencyProperty.Register("MinProductionTime",        // Name of the Property.
                                       typeof(Int32),              // Type of the Property.
                                       typeof(OrderGroupEmail));

        public int MinProductionTime
        {
            get
            {
                return (Int32)GetValue(MinProductionTimeProperty);
            }
            set
            {
                SetValue(MinProductionTimeProperty, value);
            }
        }

        /// <summary>
        /// Independent flag, default false.
        /// </summary>
        public static readonly DependencyProperty IsCustomJobProperty = DependencyProperty.Register("IsCustomJob", typeof(bool), typeof(OrderGroupEmail));

        public bool IsCustomJob
        {
            get
            {
                return (bool)GetValue(IsCustomJobProperty);
            }
            set
            {
                SetValue(IsCustomJobProperty, value);
            }
        }

        /// <summary>
        /// Independent flag, default false.
        /// </summary>
        public static readonly DependencyProperty PartialDeliveryAllowedProperty = DependencyProperty.Register("PartialDeliveryAllowed", typeof(bool), typeof(OrderGroupEmail));

        public bool PartialDeliveryAllowed
        {
            get
            {
                return (bool)GetValue(PartialDeliveryAllowedProperty);
            }
            set
            {
                SetValue(PartialDeliveryAllowedProperty, value);
            }
        }

        public static readonly DependencyProperty ShippingDateChooserProperty = DependencyProperty.Register("ShippingDateChooser", typeof(bool), typeof(OrderGroupEmail));

        public bool ShippingDateChooser
        {
            get
            {
                return (bool)GetValue(ShippingDateChooserProperty);
            }
            set
            {
                SetValue(ShippingDateChooserProperty, value);
            }
        }

        /// <summary>
        /// Not consulted by SendByFax or any other member here, so the two flags can hold any
        /// combination.
        /// </summary>
        public static readonly DependencyProperty FaxAllowedProperty = DependencyProperty.Register("FaxAllowed", typeof(bool), typeof(OrderGroupEmail));

        public bool FaxAllowed
        {
            get
            {
                return (bool)GetValue(FaxAllowedProperty);
            }
            set
            {
                SetValue(FaxAllowedProperty, value);
            }
        }
    }
}
