/*
 * Input record for metadata initialization; it has no fields and ignores its context.
 */
using GeneXus.Application;
namespace Artech.Security.API {
   public class SdtRepositoryCreateSDT
   {
      public SdtRepositoryCreateSDT( IGxContext context )
      {
      }
   }

}
