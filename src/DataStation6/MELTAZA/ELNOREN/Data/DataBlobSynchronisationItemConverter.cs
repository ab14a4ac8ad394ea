/*
 * Two converters translate single values between an information-item form and a blob form. The
 * side converter maps "L" or "R" in any case to 1 or 2 and sends anything else out as 0. Coming
 * back it gives null for other values. The weight converter writes a double and reads back an int,
 * passing null through both ways.
 */
using System;


namespace MELTAZA.ELNOREN.Data
{
    public class DataBlobSyncConverterSide : IDataBlobSynchronisationItemConverter
    {
        public object ConvertToBlobValue(object informationItemValue)
        {
            int result = 0; //Indeterminate

            string enumInformationModelValue = informationItemValue as string;
            if (enumInformationModelValue != null)
            {
                if (enumInformationModelValue.ToLowerInvariant() == "l")
                {
                    result = 1; //Left
                }
                else if (enumInformationModelValue.ToLowerInvariant() == "r")
                {
                    result = 2; //Right
                }
            }
            return result;
        }

        public object ConvertToInformationItemValue(object blobValue)
        {
            string result = null;
            try
            {
                // Convert.ToInt32 throws for values it cannot convert, and the empty catch turns
                // that into a null result.
                int side = Convert.ToInt32(blobValue);

                if (side == 1)
                {
                    result = "L";
                }
                else if (side == 2)
                {
                    result = "R";
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }

    public class DataBlobSyncConverterWeight : IDataBlobSynchronisationItemConverter
    {
        public object ConvertToBlobValue(object informationItemValue)
        {
            if (informationItemValue == null)
            {
                return null;
            }

            return Convert.ToDouble(informationItemValue);
        }
        
        public object ConvertToInformationItemValue(object blobValue)
        {
            if (blobValue == null)
            {
                return null;
            }

            // Convert.ToInt32 on a double rounds to nearest with ties to even, so 72.5 comes back
            // as 72 and 73.5 as 74, and any fraction of a stored weight is lost.
            return Convert.ToInt32(blobValue);
        }
    }
}
