/*
 * Plain data holder for device-list options: one flag and two trim counts.
 */
namespace MELTAZA.Galmevia.MelriRex
{
	public class DeviceListOptions
	{
		public bool SerialNumOnly;
        public int TrimLeft;
        public int TrimRight;
	}
}
