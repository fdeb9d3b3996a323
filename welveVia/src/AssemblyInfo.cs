using System;
using System.Reflection;
using System.Security.Permissions;

// Le informazioni generali relative a un assembly sono controllate dal seguente 
// set di attributi. Per apportare modifiche alle informazioni relative a un assembly
// occorre modificare i valori di tali attributi.
[assembly: AssemblyTitle("leelcoils.dll")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("GIXP")]
[assembly: AssemblyProduct("leelcoils.dll")]
[assembly: AssemblyCopyright("Copyright © GIXP")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: System.Runtime.InteropServices.ComVisible(false)]
[assembly: System.Runtime.InteropServices.Guid("db40e9ff-b7a1-477e-ad11-4b0a154ff2ee")]

// Le informazioni sulla versione di un assembly sono costituite dai seguenti quattro valori:
//
//      Versione principale
//      Versione secondaria 
//      Numero di build
//      Revisione
//
[assembly: AssemblyVersion("2.6.6.0")]
[assembly: AssemblyFileVersion("1.3.7.0")]
