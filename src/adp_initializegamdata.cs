/*
 * Initializes a GAM repository from an administrator name, a password and a folder for the
 * generated connection file. The entry points store those inputs and call initialize, which must
 * run first because it builds the data store providers and buffers that executePrivate reads.
 * executePrivate checks gam.SysPar for a GAMVersion row, and signs in as administrator only when
 * that row exists. It then creates the repository metadata, writes the connection file, and either
 * commits or prints the error. The two helper classes define the cursors for the GAM and Default
 * providers; only the Default one holds a query.
 */
using System;
using System.Threading;
using System.EnterpriseServices;
using GeneXus.Application;
using GeneXus.Http;
using System.Xml.Serialization;
using GeneXus.Data;
using GeneXus.Data.ADO;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Randomizer;
using GeneXus.Utils;
using System.Web.Services.Protocols;
namespace Artech.Security.API {
   public class dp_initializegamdatainternal : GXProcedure
   {
      /// <summary>
      /// Set when the GAMVersion row is found; decides whether the administrator sign-in runs.
      /// </summary>
      private bool AV12gamExists ;
      /// <summary>
      /// Starts true and is overwritten by each called procedure, so it holds the outcome of the
      /// last step that ran.
      /// </summary>
      private bool AV13IsOK ;
      /// <summary>
      /// The raw inputs (names with a p) are kept apart from the decoded copies that the called
      /// procedures receive.
      /// </summary>
      private string AV14pAdminUserName ;
      private string AV8AdminUserName ;
      private string AV15pAdminUserPass ;
      private string AV9AdminUserPass ;
      private string AV20pConnectionGamFilePath ;
      private string AV19ConnectionGamFilePath ;
      private string AV10ErrorMessage ;
      private GXBaseCollection<SdtErrorSDT> AV11Errors ;
      private SdtRepositoryCreateSDT AV16RepositoryCreate ;
      private SdtRepositoryCreateNewSDT AV18RepositoryNewOut ;
      private GXBaseCollection<SdtConnection> AV21Connections ;
      private String scmdbuf ;
      private IDataStoreProvider pr_gam ;
      private IDataStoreProvider pr_default ;
      private IGxDataStore dsGAM ;
      private IGxDataStore dsDefault ;
      /// <summary>
      /// Single-slot buffers that the Default helper's getResults fills for each fetched row.
      /// </summary>
      private String[] P00JA2_A36SysParId ;
      private String[] P00JA2_A37SysParVal ;
      private String A36SysParId ;
      private String A37SysParVal ;

      public static void Main( string[] args )
      {
         // Any missing argument is passed as an empty string.
         new dp_initializegamdatainternal().execute( args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : "") ;
      }

      /// <summary>
      /// Standalone use: builds its own context and sets IsMain, so cleanup closes the connections.
      /// </summary>
      public dp_initializegamdatainternal( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Modern");
      }

      /// <summary>
      /// Shares the caller's context; IsMain stays false, so cleanup leaves the connections open.
      /// </summary>
      public dp_initializegamdatainternal( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( string aP0_pAdminUserName ,
                           string aP1_pAdminUserPass ,
                           string aP2_pConnectionGamFilePath )
      {
         this.AV14pAdminUserName = aP0_pAdminUserName;
         this.AV15pAdminUserPass = aP1_pAdminUserPass;
         this.AV20pConnectionGamFilePath = aP2_pConnectionGamFilePath;
         initialize();
         executePrivate();
      }

      public void executeSubmit( string aP0_pAdminUserName ,
                                 string aP1_pAdminUserPass ,
                                 string aP2_pConnectionGamFilePath )
      {
         dp_initializegamdatainternal objdp_initializegamdatainternal;
         // The run gets a fresh standalone instance that takes the caller's settings, and is
         // initialized before it is queued, so the worker thread only has to call executePrivate.
         objdp_initializegamdatainternal = new dp_initializegamdatainternal();
         objdp_initializegamdatainternal.AV14pAdminUserName = aP0_pAdminUserName;
         objdp_initializegamdatainternal.AV15pAdminUserPass = aP1_pAdminUserPass;
         objdp_initializegamdatainternal.AV20pConnectionGamFilePath = aP2_pConnectionGamFilePath;
         objdp_initializegamdatainternal.context.SetSubmitInitialConfig(context);
         objdp_initializegamdatainternal.initialize();
         ThreadPool.QueueUserWorkItem( PropagateCulture(new WaitCallback( executePrivateCatch )),objdp_initializegamdatainternal);
      }

      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((dp_initializegamdatainternal)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            // The exception is logged and rethrown, so the worker still fails.
            GXUtil.SaveToEventLog("GeneXus 15 U12 - Trunk", e);
            throw;
         }
      }

      void executePrivate( )
      {
         AV12gamExists = false;
         AV13IsOK = true;
         AV19ConnectionGamFilePath = AV20pConnectionGamFilePath;
         // Decodes %20 to a space but keeps a doubled %20%20 as one literal %20, by first swapping
         // it for a marker. Example: a%20b%20%20c becomes a b%20c.
         AV8AdminUserName = StringUtil.StringReplace( StringUtil.StringReplace( StringUtil.StringReplace( AV14pAdminUserName, "%20%20", "__#|#__#|#__#|#__"), "%20", " "), "__#|#__#|#__#|#__", "%20");
         AV9AdminUserPass = StringUtil.StringReplace( StringUtil.StringReplace( StringUtil.StringReplace( AV15pAdminUserPass, "%20%20", "__#|#__#|#__#|#__"), "%20", " "), "__#|#__#|#__#|#__", "%20");
         /* Using cursor P00JA2 */
         pr_default.execute(0);
         // Status 101 ends the cursor, so with no row the loop body never runs and the flag stays
         // false; otherwise the break stops it after the first row.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A36SysParId = P00JA2_A36SysParId[0];
            A37SysParVal = P00JA2_A37SysParVal[0];
            AV12gamExists = true;
            break;
         }
         // The cursor is closed before the GAM procedures run on the same context.
         pr_default.close(0);
         if ( AV12gamExists )
         {
            new gamconnectasadministrator(context ).execute(  AV8AdminUserName,  AV9AdminUserPass, out  AV13IsOK, out  AV11Errors) ;
            if ( ! AV13IsOK ) AV10ErrorMessage = AV11Errors[0].gxTpr_Message;
         }
         if ( AV13IsOK )
         {
            // The repository create input is passed as initialize left it.
            new gaminitmetadata(context ).execute(  AV16RepositoryCreate, out  AV18RepositoryNewOut, out  AV13IsOK, out  AV10ErrorMessage) ;
            // An empty or all-blank path falls back to the current folder.
            if ( String.IsNullOrEmpty(StringUtil.RTrim( AV19ConnectionGamFilePath)) )
            {
               AV19ConnectionGamFilePath = ".";
            }
            // This runs right after the metadata step, whatever result that step gave; the final
            // check then reports it.
            new generateconnectiongamfile(context ).execute(  AV21Connections,  AV19ConnectionGamFilePath,  AV18RepositoryNewOut.gxTpr_Connectionfile) ;
         }
         if ( AV13IsOK )
         {
            context.StatusMessage( ">>> Success");
            // Only the Default provider is committed, and only on success; on error nothing is
            // committed here.
            context.CommitDataStores( "dp_initializegamdatainternal", pr_default);
         }
         else
         {
            context.StatusMessage( AV10ErrorMessage);
            context.StatusMessage( ">>> Error");
         }
         cleanup();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Always ends with exitApplication, and closes connections only for a standalone run.
      /// </summary>
      public override void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      public override void initialize( )
      {
         AV19ConnectionGamFilePath = "";
         AV8AdminUserName = "";
         AV9AdminUserPass = "";
         scmdbuf = "";
         // One element each, since getResults writes only index 0.
         P00JA2_A36SysParId = new String[] {""} ;
         P00JA2_A37SysParVal = new String[] {""} ;
         A36SysParId = "";
         A37SysParVal = "";
         // The errors collection is filled only by the administrator sign-in, whose message the
         // error output prints as ErrorMessage.
         AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "artech.security");
         AV16RepositoryCreate = new SdtRepositoryCreateSDT(context);
         AV18RepositoryNewOut = new SdtRepositoryCreateNewSDT(context);
         AV10ErrorMessage = "";
         AV21Connections = new GXBaseCollection<SdtConnection>( context, "Connection", "");
         pr_gam = new DataStoreProvider(context, new dp_initializegamdatainternal__gam(),
            new Object[][] {
            }
         );
         // The outer array follows cursor order and the inner array follows buffer order: buffer 0
         // receives the id and buffer 1 the value.
         pr_default = new DataStoreProvider(context, new dp_initializegamdatainternal__default(),
            new Object[][] {
                new Object[] {
               P00JA2_A36SysParId, P00JA2_A37SysParVal
               }
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

   }

   /// <summary>
   /// Marks the interface for queued COM+ calls; its method has the same parameters as execute.
   /// </summary>
   [System.EnterpriseServices.InterfaceQueuing]
   public interface Iadp_initializegamdataQC
   {
      void execute( string aP0_pAdminUserName,
                   string aP1_pAdminUserPass,
                   string aP2_pConnectionGamFilePath );
   }

   /// <summary>
   /// Supplies the GAM provider with no cursors, since this procedure runs no statements of its own
   /// there.
   /// </summary>
   public class dp_initializegamdatainternal__gam : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Static, so every instance shares one set of definitions, built on the first getCursors
      /// call.
      /// </summary>
      private static CursorDef[] def;

      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          };
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            def= new CursorDef[] {
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
      }

      public String getDataStoreName( )
      {
         return "GAM";
      }

   }

   /// <summary>
   /// Holds the single GAMVersion lookup that executePrivate opens as cursor 0.
   /// </summary>
   public class dp_initializegamdatainternal__default : DataStoreHelperBase, IDataStoreHelper
   {
      private static CursorDef[] def;

      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         };
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP00JA2 ;
            prmP00JA2 = new Object[] {
            } ;
            // The filter is a literal, so the cursor takes no parameters, and setParameters has
            // nothing to bind.
            def= new CursorDef[] {
                new CursorDef("P00JA2", "SELECT SysParId, SysParVal FROM gam.SysPar WHERE SysParId = ( 'GAMVersion') ORDER BY SysParId ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00JA2,1,0,false,true )
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Reads column 1 with length 30 and column 2 with length 254 into the buffers
               // registered in initialize.
               case 0 :
                  ((String[]) buf[0])[0] = rslt.getString(1, 30);
                  ((String[]) buf[1])[0] = rslt.getString(2, 254);
                  return;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
      }

      public String getDataStoreName( )
      {
         return "GAM";
      }

   }

}
