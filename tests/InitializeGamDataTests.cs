/*
 * Runs dp_initializegamdatainternal against the PostgreSQL database of the GAM connection string
 * and checks what it prints, what it stores and which files it writes. Each test recreates the gam
 * schema and gets its own temporary folder. Run clears the captured console output before calling
 * Main with name, password and folder. Version reads the stored GAMVersion value directly. The
 * cases cover a fresh repository, encoded credentials, a wrong password, a database error, a run
 * on a caller's context and a submitted background run.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Artech.Security.API;
using GeneXus.Application;
using GeneXus.Data;
using Npgsql;
using Xunit;

public class InitializeGamDataTests
{
   /// <summary>
   /// xUnit makes a new instance for each test, so every test writes into its own new folder.
   /// </summary>
   readonly string folder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() ) ).FullName;
   readonly StringWriter output = new StringWriter();

   public InitializeGamDataTests( )
   {
      // Dropping and recreating the schema before every test keeps rows from earlier tests out.
      // The script path is relative to the test's working directory.
      Sql( "DROP SCHEMA IF EXISTS gam CASCADE;" + File.ReadAllText( "../../../../src/gam.sql" ) );
      // Redirects program output so Run can return exactly what was printed.
      Console.SetOut( output );
   }

   static object Sql( string statement )
   {
      using ( NpgsqlConnection connection = new NpgsqlConnection( ConfigurationManager.ConnectionStrings["GAM"].ConnectionString ) )
      {
         connection.Open();
         // ExecuteScalar returns the first column of the first row, or null when there is no row.
         // Version relies on that to show a missing GAMVersion.
         return new NpgsqlCommand( statement, connection ).ExecuteScalar();
      }
   }

   static object Version( ) { return Sql( "SELECT SysParVal FROM gam.SysPar WHERE SysParId = 'GAMVersion'" ); }

   string Run( string name, string password, string folder )
   {
      // Cleared first, so each Run returns only its own output.
      output.GetStringBuilder().Clear();
      dp_initializegamdatainternal.Main( new[] { name, password, folder } );
      return output.ToString();
   }

   [Fact]
   public void FreshRepositoryIsInitialized( )
   {
      Assert.Contains( ">>> Success", Run( "", "", folder ) );
      Assert.Contains( "GAMVersion=1.0", File.ReadAllText( Path.Combine( folder, "connection.gam" ) ) );
      Assert.Equal( "1.0", Version() );
   }

   [Fact]
   public void ExistingRepositorySignsInWithDecodedCredentials( )
   {
      Run( "", "", folder );
      // The stored name contains a space while the argument below has "%20". The test expects
      // these encoded arguments to sign in successfully.
      Sql( "INSERT INTO gam.Users VALUES ('the admin', 'pass%20word')" );
      Assert.Contains( ">>> Success", Run( "the%20admin", "pass%20%20word", folder ) );
   }

   [Fact]
   public void WrongPasswordCommitsNothing( )
   {
      Run( "", "", folder );
      // Marks the version as 'old' so the check below proves the failed run committed no change.
      Sql( "UPDATE gam.SysPar SET SysParVal = 'old'" );
      // A separate folder keeps the file written by the first run from satisfying the final check.
      string other = Directory.CreateDirectory( Path.Combine( folder, "other" ) ).FullName;
      // Expects exactly the error message line followed by the error marker, with nothing else
      // printed.
      Assert.Equal( "The user name or the password is wrong.\n>>> Error\n", Run( "admin", "wrong", other ) );
      Assert.Equal( "old", Version() );
      Assert.False( File.Exists( Path.Combine( other, "connection.gam" ) ) );
   }

   [Fact]
   public void DatabaseErrorIsReportedAndNotCommitted( )
   {
      // The check constraint makes the GAMVersion upsert fail inside PostgreSQL, producing a
      // DbException. Version null then shows nothing was committed on the freshly created schema.
      Sql( "ALTER TABLE gam.SysPar ADD CONSTRAINT noversion CHECK (SysParId <> 'GAMVersion')" );
      string printed = Run( "", "", folder );
      Assert.Contains( "violates check constraint \"noversion\"\n>>> Error", printed );
      Assert.Null( Version() );
   }

   [Fact]
   public void CallerContextRunCommits( )
   {
      // The test builds the context and loads its data stores from configuration. Because Version
      // reads over its own connection, seeing "1.0" proves the run committed.
      GxContext context = new GxContext();
      DataStoreUtil.LoadDataStores( context );
      new dp_initializegamdatainternal( context ).execute( "", "", folder );
      Assert.Contains( ">>> Success", output.ToString() );
      Assert.Equal( "1.0", Version() );
      // Closes the connections the run opened on the test's own context.
      context.CloseConnections();
   }

   [Fact]
   public void SubmittedRunSucceedsInTheBackground( )
   {
      // executeSubmit returns before the work ends. The loop polls up to 300 times at 100 ms,
      // about 30 seconds, until both the output and the stored version show success.
      new dp_initializegamdatainternal().executeSubmit( "", "", folder );
      for ( int i = 0; i < 300 && !( output.ToString().Contains( ">>> Success" ) && "1.0".Equals( Version() ) ); i++ ) Thread.Sleep( 100 );
      Assert.Contains( ">>> Success", output.ToString() );
      Assert.Equal( "1.0", Version() );
   }
}
