/*
 * Output of metadata initialization; its connection-file text starts as "" and the context is
 * ignored.
 */
using GeneXus.Application;
namespace Artech.Security.API {
   public class SdtRepositoryCreateNewSDT
   {
      public SdtRepositoryCreateNewSDT( IGxContext context )
      {
         gxTpr_Connectionfile = "";
      }

      public string gxTpr_Connectionfile { get; set; }
   }

}
