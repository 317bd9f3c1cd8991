/*
 * Empty data type that is passed as the connection list to the file writer.
 */
namespace Artech.Security.API {
   public class SdtConnection
   {
   }

}
