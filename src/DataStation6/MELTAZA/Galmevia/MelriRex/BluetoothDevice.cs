using System;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Represents a detected bluetooth device
    /// </summary>
    public class BluetoothDevice : IComparable<BluetoothDevice>
    {
        /// <summary>Device name</summary>
        public string Name;
        /// <summary>
        /// Stored in lower case so addresses compare alike whatever case the dongle or caller used.
        /// </summary>
        string address;
        /// <summary>Device bluetooth address like 00:07:80:4c:90:8f</summary>
        public string Address { get { return address; } set { address = value.ToLower(); } }

        /// <summary>
        /// Creates a new bluetooth device instance.
        /// </summary>
        /// <param name="name">Device name</param>
        /// <param name="address">Bluetooth address</param>
        public BluetoothDevice(string name, string address)
        {
            Name = name;
            // Goes through the property so the address is lower-cased; a null address throws here.
            Address = address;
        }

        /// <summary>
        /// Compares this object with another bluetooth device.
        /// Used to create a sorted list.
        /// </summary>
        /// <param name="obj">Bluetooth device</param>
        /// <returns>String comparison result</returns>
        public int CompareTo(BluetoothDevice obj)
        {
            // Sorts by name only, culture-sensitive; devices with equal names order as equal
            // regardless of address.
            return String.Compare(Name, obj.Name);
        }
    }
}
