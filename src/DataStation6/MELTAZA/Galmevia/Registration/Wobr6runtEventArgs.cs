using System;

namespace MELTAZA.Galmevia.Registration
{
   
   /// <summary>
   /// Event arguments class for ORB6RUNT events. 
   /// </summary>
   public class Wobr6runtEventArgs : EventArgs
   {
      /// <summary>
      /// Int64 here although the wrapper's ErrorString takes an int code.
      /// </summary>
      private Int64 lErrCode;
      private String strErrString;

      public Wobr6runtEventArgs()
      {
         // Default arguments carry code 0 and an empty message.
         lErrCode = 0;
         strErrString = String.Empty;
      }
      
      public Wobr6runtEventArgs(Int64 lErrCode, String strErrString)
      {
         this.lErrCode = lErrCode;
         this.strErrString = strErrString;
      }

      /// <summary>
      /// The error code associated with the event.
      /// </summary>
      /// <value></value>
      public Int64 ErrCode { get { return lErrCode; } }
      /// <summary>
      /// The error string associated with the error code above.
      /// </summary>
      /// <value></value>
      public String ErrString { get { return strErrString; } }
   }
}
