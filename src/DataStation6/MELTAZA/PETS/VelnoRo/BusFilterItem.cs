/*
 * Describes one device-search filter: comma-separated terms tested against a source name, plus how
 * long the search waits on this filter. Match splits and trims the terms and combines their
 * case-insensitive substring tests according to MatchMethod. An Exclusive MatchMode inverts the
 * result. The item is written and read through ISerializable under fixed keys.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace MELTAZA.PETS.VelnoRo
{
    [Serializable]
    public class BusFilterItem : ISerializable, ICloneable
    {
        #region Properties
        private String Name_ = "BusFilterItem";
        private int WaitTime_ = 7000;
        private string Filter_ = "";
        public string Filter
        {
            get { return Filter_; }
            set { Filter_ = value; }
        }

        public int WaitTime
        {
            get { return WaitTime_; }
            set
            {
                // The container uses WaitTime as a timer interval in milliseconds, so zero or
                // negative values are rejected.
                if (value <= 0)
                {
                    throw (new System.Exception("Wert muss größer als 0 sein!"));
                }
                WaitTime_ = value;
            }
        }

        private MatchMode MatchMode_;
        public MatchMode MatchMode
        {
            get { return MatchMode_; }
            set
            {
                MatchMode_ = value;
            }
        }

        private MatchMethod MatchMethod_;
        public MatchMethod MatchMethod
        {
            get { return MatchMethod_; }
            set
            {
                MatchMethod_ = value;
            }
        }

        public string Name
        {
            get { return Name_; }
            set { Name_ = value; }
        }
        #endregion

		#region Abfrageroutine

		#region Match
		public virtual bool Match(string source)
		{
			
			String[] arr = Filter.Split(new char[]{','});
			if (arr.Length == 0)
				arr = new String[]{Filter};

			for (int i = 0; i < arr.Length; i++)
			{
				arr[i] = arr[i].TrimStart(new char[]{' '});
				arr[i] = arr[i].TrimEnd(new char[]{' '});
			}

			bool retValue = false;
			for (int i= 0; i < arr.Length;i++)
			{
				// A term matches when it occurs anywhere in the name, ignoring case, or when it is
				// "*". Example: Filter "COM1, usb" against "USB-Serial" is true for any method but
				// And; with And, the failing "com1" ends the loop with false.
				if (source.ToLower().Contains(arr[i].ToLower()) || (arr[i] == "*"))
				{
					retValue = true;
				}
				else if (this.MatchMethod_ == MatchMethod.And)
				{
					retValue = false;
					break;
				}
			}

			// In exclusive mode a filter selects the names its terms do not match.
			if (MatchMode == MatchMode.Exclusive)
				retValue=!retValue;

			return retValue;
		}



		
		#endregion
		#endregion

		#region Zugriff &#65533;ber den formatter
		public BusFilterItem()
		{
		}

		#region ctor(SerializationInfo info, StreamingContext context)
		/// <summary>
		/// Reads the keys written by GetObjectData, and WaitTime goes through its setter. Any
		/// failure is swallowed: values read before it are kept and the rest stay at their
		/// defaults. Name is not stored, so it comes back as the default.
		/// </summary>
		public BusFilterItem(SerializationInfo info, StreamingContext context)
		{
			try
			{
				double dversion = info.GetDouble("version");
				this.Filter = info.GetString("Filter");
				this.WaitTime = info.GetInt32("WaitTime");
				MatchMode_ = (MatchMode) info.GetValue("MatchMode",typeof(MatchMode));
				MatchMethod_ = (MatchMethod) info.GetValue("MatchMethod",typeof(MatchMethod));
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region ISerializable Member
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			double dversion = 1.0;
			info.AddValue("version",dversion);
			info.AddValue("Filter", this.Filter);
			info.AddValue("WaitTime", this.WaitTime);
			info.AddValue("MatchMode",this.MatchMode_);
			info.AddValue("MatchMethod",this.MatchMethod_);
		}
		#endregion
		#endregion
		#region ICloneable Member

		public object Clone()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	}


}
