/*
 * Error record carrying one message text, which the sign-in check fills.
 */
namespace Artech.Security.API {
   public class SdtErrorSDT
   {
      public string gxTpr_Message { get; set; }
   }

}
