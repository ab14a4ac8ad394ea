using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELTAZA.Registration
{
    public static class OBRegistrationTools
    {
        /// <summary>
        /// One region per country the framework knows, sorted by display name, for the country list.
        /// </summary>
        public static IList<RegionInfo> AvailableCountries()
        {
            var regions = new Dictionary<string, RegionInfo>();
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    var region = new RegionInfo(culture.Name);
                    regions[region.TwoLetterISORegionName] = region;
                }
                catch (System.ArgumentException)
                {
                    // A culture without a region of its own adds no country.
                }
            }
            return regions.Values.OrderBy(r => r.DisplayName).ToList();
        }
    }
}
