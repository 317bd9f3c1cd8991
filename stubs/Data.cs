// Stands in for the runtime's data layer: data stores on PostgreSQL through Npgsql, and the cursors run on them.
using System;
using System.Configuration;
using System.Data;
using GeneXus.Application;
using GeneXus.Data.NTier;
using Npgsql;

namespace GeneXus.Data
{
   public interface IGxDataStore { }

   public class GxDataStore : IGxDataStore
   {
      internal NpgsqlConnection connection;
      internal NpgsqlTransaction transaction;

      internal NpgsqlCommand NewCommand( string statement )
      {
         if ( transaction == null )
         {
            if ( connection.State != ConnectionState.Open ) connection.Open();
            transaction = connection.BeginTransaction();
         }
         return new NpgsqlCommand( statement, connection, transaction );
      }
   }

   public static class DataStoreUtil
   {
      // Each connection string of the settings whose provider is Npgsql is a data store.
      public static void LoadDataStores( IGxContext context )
      {
         foreach ( ConnectionStringSettings setting in ConfigurationManager.ConnectionStrings )
         {
            if ( setting.ProviderName == "Npgsql" )
               ((GxContext)context).dataStores[setting.Name] = new GxDataStore { connection = new NpgsqlConnection( setting.ConnectionString ) };
         }
      }
   }

   public static class GxErrorMask
   {
      public const int GX_NOMASK = 1;
      public const int GX_MASKLOOPLOCK = 2;
   }
}

namespace GeneXus.Data.NTier
{
   public interface IDataStoreProvider
   {
      void execute( int cursor );
      void execute( int cursor, Object[] parms );
      int getStatus( int cursor );
      void close( int cursor );
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
      void getResults( int cursor, IFieldGetter rslt, Object[] buf );
      void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
      String getDataStoreName( );
   }

   public class DataStoreHelperBase { }

   public interface ICursor { }

   public interface IFieldGetter
   {
      string getString( int column, int length );
   }

   public interface IFieldSetter
   {
      void SetParameter( int index, object value );
   }

   public class CursorDef
   {
      internal string statement;

      public CursorDef( string name, string statement, params Object[] options ) { this.statement = statement; }
   }

   // Parameter i of a cursor's statement is written @pi.
   public class Cursor : ICursor, IFieldGetter, IFieldSetter
   {
      internal CursorDef def;
      internal NpgsqlCommand command;
      internal NpgsqlDataReader reader;
      internal int status;

      public Cursor( CursorDef def ) { this.def = def; }

      public string getString( int column, int length ) { return reader.IsDBNull( column - 1 ) ? "" : reader.GetString( column - 1 ); }

      public void SetParameter( int index, object value ) { command.Parameters.AddWithValue( "p" + index, value ); }
   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base( def ) { }
   }

   public class UpdateCursor : Cursor
   {
      public UpdateCursor( CursorDef def ) : base( def ) { }
   }

   public class DataStoreProvider : IDataStoreProvider
   {
      private IDataStoreHelper helper;
      private Object[][] buffers;
      private GxDataStore store;
      private ICursor[] cursors;

      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
      {
         this.helper = helper;
         this.buffers = buffers;
         store = (GxDataStore)context.GetDataStore( helper.getDataStoreName() );
         cursors = helper.getCursors();
      }

      public void execute( int cursor ) { execute( cursor, new Object[0] ); }

      // A ForEachCursor reads its first row into the cursor's buffers; status 101 means no row came back.
      public void execute( int cursor, Object[] parms )
      {
         Cursor c = (Cursor)cursors[cursor];
         c.command = store.NewCommand( c.def.statement );
         helper.setParameters( cursor, c, parms );
         if ( c is ForEachCursor )
         {
            c.reader = c.command.ExecuteReader();
            c.status = c.reader.Read() ? 0 : 101;
            if ( c.status == 0 ) helper.getResults( cursor, c, buffers[cursor] );
         }
         else
         {
            c.command.ExecuteNonQuery();
         }
      }

      public int getStatus( int cursor ) { return ((Cursor)cursors[cursor]).status; }

      public void close( int cursor ) { ((Cursor)cursors[cursor]).reader?.Close(); }
   }
}

namespace GeneXus.Data.ADO { }

namespace GeneXus.Data.NTier.ADO { }
