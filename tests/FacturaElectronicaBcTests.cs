/*
 * These xUnit tests drive facturaelectronica_bc against a throwaway SQLite file. For each test,
 * the constructor builds that file from facturaelectronica.sql plus two invoices, and Dispose
 * deletes it. The tests call the public LoadKey, Check, SetMode, GetMode and Errors. Field reads
 * private attributes through reflection, and Call runs non-public methods, so those tests depend
 * on the generated member names.
 */
using System;
using System.IO;
using System.Reflection;
using GeneXus.Application;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using Xunit;

public class FacturaElectronicaBcTests : IDisposable
{
   /// <summary>
   /// Alta has no time of day, so the stub binds it as yyyy-MM-dd text, which matches the
   /// FEFechaAlta text inserted below.
   /// </summary>
   private static readonly DateTime Alta = new DateTime(2026, 1, 5);
   /// <summary>
   /// GetTempFileName creates an empty file, and SQLite opens an empty file as a new database.
   /// </summary>
   private readonly string file = Path.GetTempFileName();
   private readonly facturaelectronica_bc bc;

   public FacturaElectronicaBcTests( )
   {
      using ( SqliteConnection connection = new SqliteConnection("Data Source=" + file) )
      {
         connection.Open();
         SqliteCommand command = connection.CreateCommand();
         // Both rows share EmpresaId and FEFechaAlta and differ only in FECabId (7 and 8), so key
         // 9 is always missing.
         command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "facturaelectronica.sql")) +
            "INSERT INTO FacturaElectronica (EmpresaId, FEFechaAlta, FECabId, FEEMIRznSoc, FETOTMntTotal, FECabAptaResumen, FEQRImageName, FEQRImageType)" +
            " VALUES (1, '2026-01-05', 7, 'Primera SA', 10, 0, 'qr7.png', 'png'), (1, '2026-01-05', 8, 'Segunda SRL', 1234.5, 1, 'qr8.png', 'png');";
         command.ExecuteNonQuery();
      }
      // The setup connection is disposed by the using block before bc opens its own connection.
      bc = new facturaelectronica_bc(new GxContext("Data Source=" + file));
   }

   public void Dispose( )
   {
      File.Delete(file);
   }

   private Object Field( string name )
   {
      // GetField returns null for an unknown name, so a misspelt attribute fails with
      // NullReferenceException rather than an assertion.
      return typeof(facturaelectronica_bc).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bc);
   }

   private void Call( string name )
   {
      // Invoke passes no arguments, so only parameterless methods can be called this way.
      typeof(facturaelectronica_bc).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(bc, null);
   }

   [Fact]
   public void LoadKeyReadsAnExistingInvoiceForUpdate( )
   {
      bc.LoadKey(new Object[] {(short)1, Alta, 8L});
      Assert.Equal("UPD", bc.GetMode());
      Assert.Equal(0, bc.Errors());
      Assert.Equal("Segunda SRL", Field("A15FEEMIRznSoc"));
      Assert.Equal(1234.5m, Field("A48FETOTMntTotal"));
      Assert.Equal(true, Field("A224FECabAptaResumen"));
      // The n fields are null flags; the stub sets them from whether the column read as DBNull.
      Assert.Equal(true, Field("n5FEIDDocSerie"));
      Assert.Equal("png", Field("A314FEQRImage_Filetype"));
      Assert.Equal("qr8.png", Field("A314FEQRImage_Filename"));
   }

   [Fact]
   public void LoadKeyOfAMissingInvoiceEmptiesTheNonKeyAttributes( )
   {
      bc.LoadKey(new Object[] {(short)1, Alta, 8L});
      // Loading 8 first means the empty values after 9 show that the attributes were cleared, not
      // merely never set.
      bc.LoadKey(new Object[] {(short)1, Alta, 9L});
      Assert.Equal("INS", bc.GetMode());
      Assert.Equal(1, bc.Errors());
      Assert.Equal("", Field("A15FEEMIRznSoc"));
      Assert.Equal(0m, Field("A48FETOTMntTotal"));
      Assert.Equal(false, Field("A224FECabAptaResumen"));
   }

   [Fact]
   public void CheckFindsTheKeyAndPicksTheCheckByMode( )
   {
      bc.LoadKey(new Object[] {(short)1, Alta, 8L});
      bc.Check();
      Assert.Equal("UPD", bc.GetMode());
      Assert.Equal(0, bc.Errors());
      bc.SetMode("DLT");
      bc.Check();
      Assert.Equal("DLT", bc.GetMode());
      Assert.Equal(0, bc.Errors());
      bc.SetMode("INS");
      bc.Check();
      Assert.Equal(1, bc.Errors());
      // The error count goes back to 0 on the next Check, so Errors reflects only the latest call.
      bc.LoadKey(new Object[] {(short)1, Alta, 9L});
      bc.Check();
      Assert.Equal("INS", bc.GetMode());
      Assert.Equal(0, bc.Errors());
      bc.SetMode("DLT");
      bc.Check();
      Assert.Equal(1, bc.Errors());
   }

   [Fact]
   public void ScanKeyReadsTheInvoiceThenEndsInTheSameMode( )
   {
      bc.LoadKey(new Object[] {(short)1, Alta, 7L});
      bc.ScanKeyStart0173();
      Assert.Equal((short)1, Field("RcdFound73"));
      Assert.Equal("Primera SA", Field("A15FEEMIRznSoc"));
      Assert.Equal("png", Field("A314FEQRImage_Filetype"));
      Assert.Equal("qr7.png", Field("A314FEQRImage_Filename"));
      Call("ScanKeyNext0173");
      Assert.Equal((short)0, Field("RcdFound73"));
      // Reading past the single row leaves the mode as UPD, which LoadKey set.
      Assert.Equal("UPD", bc.GetMode());
      Call("ScanKeyEnd0173");
   }
}
