// Stands in for the runtime's application layer: the context, the procedure base, output and string helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;

namespace GeneXus.Application
{
   public interface IGxContext
   {
      short Gx_err { get; set; }
      IGxDataStore GetDataStore( string name );
      void SetDefaultTheme( string theme );
      void SetSubmitInitialConfig( IGxContext context );
      void StatusMessage( string message );
      void CommitDataStores( string callerName, IDataStoreProvider provider );
      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      internal Dictionary<string, GxDataStore> dataStores = new Dictionary<string, GxDataStore>();
      private string theme;

      public short Gx_err { get; set; }

      public IGxDataStore GetDataStore( string name ) { return dataStores[name]; }

      public void SetDefaultTheme( string theme ) { this.theme = theme; }

      public void SetSubmitInitialConfig( IGxContext context ) { theme = ((GxContext)context).theme; }

      public void StatusMessage( string message ) { Console.WriteLine( message ); }

      public void CommitDataStores( string callerName, IDataStoreProvider provider )
      {
         foreach ( GxDataStore store in dataStores.Values )
         {
            store.transaction?.Commit();
            store.transaction = null;
         }
      }

      // Closing a connection rolls back what it did not commit.
      public void CloseConnections( )
      {
         foreach ( GxDataStore store in dataStores.Values )
         {
            store.connection.Close();
            store.transaction = null;
         }
      }
   }
}

namespace GeneXus.Procedure
{
   public abstract class GXProcedure
   {
      protected IGxContext context;
      protected bool IsMain;

      public abstract void initialize( );

      public abstract void cleanup( );

      // A submitted procedure runs on a pool thread inside its caller's process, so this never ends the process.
      protected void exitApplication( ) { Console.Out.Flush(); }

      protected WaitCallback PropagateCulture( WaitCallback callback )
      {
         CultureInfo culture = Thread.CurrentThread.CurrentCulture;
         return state => { Thread.CurrentThread.CurrentCulture = culture; callback( state ); };
      }
   }
}

namespace GeneXus.Utils
{
   public static class GXUtil
   {
      public static void SaveToEventLog( string source, Exception e ) { Console.Error.WriteLine( source + ": " + e ); }
   }

   public static class StringUtil
   {
      public static string StringReplace( string text, string oldValue, string newValue ) { return text.Replace( oldValue, newValue ); }

      public static string RTrim( string text ) { return text.TrimEnd( ' ' ); }
   }

   public class GXBaseCollection<T> : List<T>
   {
      public GXBaseCollection( IGxContext context, string name, string nameSpace ) { }
   }
}

namespace GeneXus.Http { }

namespace GeneXus.Randomizer { }
