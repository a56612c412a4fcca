// Does the part of the GeneXus runtime that calls a business component: creates facturaelectronica_bc on a
// SQLite database, loads an invoice by its key, then checks it, in the given mode if one is given.
// Usage: <database file> <EmpresaId> <FEFechaAlta as yyyy-MM-dd> <FECabId> [INS|UPD|DLT]
using System;
using System.Globalization;
using GeneXus.Application;
using GeneXus.Programs;
using GeneXus.Utils;

IGxSilentTrn bc = new facturaelectronica_bc(new GxContext("Data Source=" + args[0]));
// The key goes in the order EmpresaId, FEFechaAlta, FECabId, with the date at midnight.
bc.LoadKey(new Object[] {short.Parse(args[1]), DateTime.ParseExact(args[2], "yyyy-MM-dd", CultureInfo.InvariantCulture), long.Parse(args[3])});
Console.WriteLine($"LoadKey: mode {bc.GetMode()}, errors {bc.Errors()}");
if ( args.Length > 4 )
{
   // Overrides the mode LoadKey chose, UPD for a found invoice and INS otherwise.
   bc.SetMode(args[4]);
}
bc.Check();
Console.WriteLine($"Check: mode {bc.GetMode()}, errors {bc.Errors()}");
