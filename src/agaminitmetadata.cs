/*
 * Stores the version "1.0" under the key GAMVersion in gam.SysPar and builds connection-file text
 * naming the GAM store and that version. initialize resets the error message and creates the
 * output record, and executePrivate runs the upsert. A database error becomes IsOK false plus its
 * message. The transaction the data store opens for the command is not committed here.
 */
using System;
using System.Data.Common;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
namespace Artech.Security.API {
   // Writes the GAMVersion row and hands back the text of the repository's connection file.
   public class gaminitmetadata : GXProcedure
   {
      private bool AV8IsOK ;
      private string AV9ErrorMessage ;
      private string AV10GAMVersion ;
      private SdtRepositoryCreateNewSDT AV11RepositoryNewOut ;
      private IDataStoreProvider pr_gam ;

      public gaminitmetadata( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( SdtRepositoryCreateSDT aP0_RepositoryCreate ,
                           out SdtRepositoryCreateNewSDT aP1_RepositoryNewOut ,
                           out bool aP2_IsOK ,
                           out string aP3_ErrorMessage )
      {
         initialize();
         executePrivate();
         aP1_RepositoryNewOut = this.AV11RepositoryNewOut;
         aP2_IsOK = this.AV8IsOK;
         aP3_ErrorMessage = this.AV9ErrorMessage;
      }

      void executePrivate( )
      {
         // Starts true, so only a caught DbException can make the result false.
         AV8IsOK = true;
         AV10GAMVersion = "1.0";
         try
         {
            pr_gam.execute(0, new Object[] {"GAMVersion", AV10GAMVersion});
            // Runs only after the upsert succeeds. For version 1.0 it gives
            // "DataStore=GAM\nGAMVersion=1.0\n". On failure the text stays "" from the record's
            // constructor.
            AV11RepositoryNewOut.gxTpr_Connectionfile = "DataStore=GAM\nGAMVersion=" + AV10GAMVersion + "\n";
         }
         catch ( DbException e )
         {
            AV8IsOK = false;
            AV9ErrorMessage = e.Message;
         }
         cleanup();
      }

      public override void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
         // Reset so a successful run returns "" rather than a message from an earlier call.
         AV9ErrorMessage = "";
         AV11RepositoryNewOut = new SdtRepositoryCreateNewSDT(context);
         pr_gam = new DataStoreProvider(context, new gaminitmetadata__gam(), new Object[][] {new Object[] {}});
      }

   }

   public class gaminitmetadata__gam : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         // Inserts the row on a fresh repository and updates it on an existing one.
         return new Cursor[] {
          new UpdateCursor(new CursorDef("P00GI2", "INSERT INTO gam.SysPar(SysParId, SysParVal) VALUES(@p1, @p2) ON CONFLICT (SysParId) DO UPDATE SET SysParVal = EXCLUDED.SysParVal"))
         };
      }

      public void getResults( int cursor , IFieldGetter rslt , Object[] buf )
      {
      }

      public void setParameters( int cursor , IFieldSetter stmt , Object[] parms )
      {
         // parms[0] is the SysParId key and parms[1] the value, matching @p1 and @p2 in the
         // statement.
         stmt.SetParameter(1, parms[0]);
         stmt.SetParameter(2, parms[1]);
      }

      public String getDataStoreName( )
      {
         return "GAM";
      }

   }

}
