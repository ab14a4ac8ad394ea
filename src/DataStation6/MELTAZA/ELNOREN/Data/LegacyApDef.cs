/*
 * Holds an application definition file name with the application name and version it belongs to.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class LegacyApDef
    {
        public String ApDefFileName { get; set; }
        
    
        public String AppName { get; set; }
        public String AppVersion { get; set; }

        public LegacyApDef()
        {
         
        }

   
      
    }
}
