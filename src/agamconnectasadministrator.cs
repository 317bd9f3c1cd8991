/*
 * Checks a user name and password against gam.Users in the GAM data store and reports whether any
 * row matched. execute stores the two arguments, initialize builds an empty error list and a
 * provider over the single query cursor, and executePrivate runs the query, turns its status into
 * the result and flushes output through cleanup. Nothing here commits or closes the connection.
 */
using System;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace Artech.Security.API {
   // Signs in as the repository's administrator. A wrong name or password leaves one error.
   public class gamconnectasadministrator : GXProcedure
   {
      private bool AV10IsOK ;
      private string AV8UserName ;
      private string AV9UserPassword ;
      private GXBaseCollection<SdtErrorSDT> AV11Errors ;
      private SdtErrorSDT AV12Error ;
      private IDataStoreProvider pr_gam ;

      public gamconnectasadministrator( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( string aP0_UserName ,
                           string aP1_UserPassword ,
                           out bool aP2_IsOK ,
                           out GXBaseCollection<SdtErrorSDT> aP3_Errors )
      {
         this.AV8UserName = aP0_UserName;
         this.AV9UserPassword = aP1_UserPassword;
         initialize();
         executePrivate();
         aP2_IsOK = this.AV10IsOK;
         aP3_Errors = this.AV11Errors;
      }

      void executePrivate( )
      {
         // Cursor 0 is the only cursor; setParameters binds the name to @p1 and the password to
         // @p2.
         pr_gam.execute(0, new Object[] {AV8UserName, AV9UserPassword});
         // Status 101 means the reader returned no row, so any matching row counts as success.
         AV10IsOK = (pr_gam.getStatus(0) != 101);
         // Releases the reader so later commands can use the same connection.
         pr_gam.close(0);
         if ( ! AV10IsOK )
         {
            AV12Error = new SdtErrorSDT();
            AV12Error.gxTpr_Message = "The user name or the password is wrong.";
            AV11Errors.Add(AV12Error);
         }
         cleanup();
      }

      public override void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
         // Built on every call, so the list is empty on success and holds exactly one error on
         // failure.
         AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "artech.security");
         pr_gam = new DataStoreProvider(context, new gamconnectasadministrator__gam(), new Object[][] {new Object[] {}});
      }

   }

   public class gamconnectasadministrator__gam : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         return new Cursor[] {
          new ForEachCursor(new CursorDef("P00GC2", "SELECT UserName FROM gam.Users WHERE UserName = @p1 AND UserPassword = @p2"))
         };
      }

      /// <summary>
      /// Left empty because the caller only uses whether a row exists, not its values.
      /// </summary>
      public void getResults( int cursor , IFieldGetter rslt , Object[] buf )
      {
      }

      public void setParameters( int cursor , IFieldSetter stmt , Object[] parms )
      {
         stmt.SetParameter(1, parms[0]);
         stmt.SetParameter(2, parms[1]);
      }

      public String getDataStoreName( )
      {
         // Must name a key of the context's data stores, or building the provider fails on lookup.
         return "GAM";
      }

   }

}
