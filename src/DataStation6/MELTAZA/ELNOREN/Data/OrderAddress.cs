using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The delivery address of an order, as entered in the ordering address window.
    /// </summary>
    public class OrderAddress
    {
        public string ContactName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string StateCounty { get; set; }
        public string PostcodeZIP { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// The filled lines of the address, one a line, as printed on the order.
        /// </summary>
        public override string ToString()
        {
            List<string> lines = new List<string>();
            foreach (string line in new[] { ContactName, AddressLine1, AddressLine2, City, StateCounty, PostcodeZIP, Country })
            {
                if (!string.IsNullOrEmpty(line))
                {
                    lines.Add(line);
                }
            }
            return string.Join("\n", lines);
        }
    }
}
