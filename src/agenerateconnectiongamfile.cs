/*
 * Saves the given connection text as a file in the given folder, then flushes output through
 * cleanup.
 */
using System.IO;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace Artech.Security.API {
   // Writes the connection file connection.gam into the folder, replacing one that is there.
   public class generateconnectiongamfile : GXProcedure
   {
      public generateconnectiongamfile( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( GXBaseCollection<SdtConnection> aP0_Connections ,
                           string aP1_FolderPath ,
                           string aP2_ConnectionFile )
      {
         initialize();
         // The folder must already exist; File.WriteAllText creates or overwrites the file but
         // throws if the directory is missing.
         File.WriteAllText( Path.Combine( aP1_FolderPath, "connection.gam"), aP2_ConnectionFile);
         cleanup();
      }

      public override void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
      }

   }

}
