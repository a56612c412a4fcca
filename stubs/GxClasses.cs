// Stand-in for the GeneXus runtime (GxClasses), which no registry serves: only the members that
// facturaelectronica_bc calls, with its data store on SQLite through Microsoft.Data.Sqlite.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GeneXus.Application;
using Microsoft.Data.Sqlite;

namespace GeneXus.Application
{
   public interface IGxContext
   {
      string ConnectionString { get; }
   }

   public class GxContext : IGxContext
   {
      public GxContext( string connectionString )
      {
         ConnectionString = connectionString;
      }

      public string ConnectionString { get; }
   }
}

namespace GeneXus.Http
{
   public class GXHttpHandler
   {
      protected IGxContext context;

      protected Object getParm( Object[] obj, int index )
      {
         return obj[index];
      }
   }
}

namespace GeneXus.Utils
{
   public interface IGxSilentTrn
   {
      void LoadKey( Object[] obj );
      void Check( );
      void SetMode( string lMode );
      string GetMode( );
      short Errors( );
   }

   public static class StringUtil
   {
      public static int StrCmp( string left, string right )
      {
         return string.CompareOrdinal(left.TrimEnd(), right.TrimEnd());
      }
   }
}

namespace GeneXus.Data.NTier
{
   public interface IDataStoreProvider
   {
      void execute( int cursor, Object[] parms );
      void readNext( int cursor );
      short getStatus( int cursor );
      void close( int cursor );
   }

   public interface IDataStoreHelper
   {
      CursorDef[] getCursors( );
   }

   public class CursorDef
   {
      public CursorDef( string name, string stmt )
      {
         Name = name;
         Stmt = stmt;
      }

      public string Name { get; }
      public string Stmt { get; }
   }

   // Reads each cursor's rows into the buffer fields <cursor name>_A<n><Column> and _n<n><Column> of buffers.
   public class DataStoreProvider : IDataStoreProvider
   {
      private readonly SqliteConnection connection;
      private readonly CursorDef[] cursors;
      private readonly Object buffers;
      private readonly SqliteDataReader[] readers;
      private readonly short[] status;

      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object buffers )
      {
         connection = new SqliteConnection(context.ConnectionString);
         connection.Open();
         cursors = helper.getCursors();
         this.buffers = buffers;
         readers = new SqliteDataReader[cursors.Length];
         status = new short[cursors.Length];
      }

      public void execute( int cursor, Object[] parms )
      {
         close(cursor);
         SqliteCommand command = connection.CreateCommand();
         command.CommandText = cursors[cursor].Stmt;
         string[] names = Regex.Matches(command.CommandText, @"@\w+").Select(m => m.Value).Distinct().ToArray();
         for ( int i = 0; i < names.Length; i++ )
         {
            Object parm = parms[i] is DateTime date && date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : parms[i];
            command.Parameters.AddWithValue(names[i], parm);
         }
         readers[cursor] = command.ExecuteReader();
         readNext(cursor);
      }

      public void readNext( int cursor )
      {
         SqliteDataReader reader = readers[cursor];
         status[cursor] = (short)(reader.Read() ? 0 : 101);
         if ( status[cursor] == 101 )
         {
            return;
         }
         string prefix = cursors[cursor].Name + "_";
         foreach ( FieldInfo field in buffers.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) )
         {
            if ( ! field.Name.StartsWith(prefix) )
            {
               continue;
            }
            Object value = reader[field.Name.Substring(prefix.Length + 1).TrimStart("0123456789".ToCharArray())];
            Type type = field.FieldType.GetElementType();
            Array buffer = Array.CreateInstance(type, 1);
            if ( field.Name[prefix.Length] == 'n' )
            {
               buffer.SetValue(value is DBNull, 0);
            }
            else if ( value is DBNull )
            {
               buffer.SetValue(type == typeof(string) ? "" : Activator.CreateInstance(type), 0);
            }
            else
            {
               buffer.SetValue(Convert.ChangeType(value, type, CultureInfo.InvariantCulture), 0);
            }
            field.SetValue(buffers, buffer);
         }
      }

      public short getStatus( int cursor )
      {
         return status[cursor];
      }

      public void close( int cursor )
      {
         readers[cursor]?.Dispose();
         readers[cursor] = null;
      }
   }
}

namespace GeneXus.Resources { }
namespace GeneXus.Data { }
namespace GeneXus.Data.NTier.ADO { }
namespace GeneXus.WebControls { }
namespace GeneXus.Http.Client { }
namespace GeneXus.Procedure { }
namespace GeneXus.XML { }
namespace GeneXus.Search { }
namespace GeneXus.Encryption { }
namespace GeneXus.Mail { }
