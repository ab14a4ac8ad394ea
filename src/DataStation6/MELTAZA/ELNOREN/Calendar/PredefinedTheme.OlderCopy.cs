/*
 * Holds one shared EvvoDor theme, built by its static field initializer.
 */
namespace MELTAZA.ELNOREN.Calendar
{
    public class PredefinedTheme
    {
        public static EvvoDor EvvoDor = new EvvoDor();
    }
}
