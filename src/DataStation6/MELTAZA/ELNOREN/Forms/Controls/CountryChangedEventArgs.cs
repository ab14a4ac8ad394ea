/*
 * Event payload carrying a country ID fixed by the constructor; the property has no setter, so
 * handlers always read the value passed in.
 */
using System;

namespace MELTAZA.ELNOREN.Forms.Controls
{
    public class CountryChangedEventArgs : EventArgs
    {

        private string countryID;

        public CountryChangedEventArgs( string countryID)
        {
            this.countryID = countryID;
        }

        public string CountryID
        {
            get
            {
                return countryID;
            }
        }
    }
}
