// Does the part of the Delphi DataSnap program that creates TalbeTorTelet through COM:
// dotnet run --project examples/TormeBex.Example -- HOST PORT USER
namespace TormeBex.Example
{
    using System;
    using System.Runtime.InteropServices;

    public static class Program
    {
        /// <summary>
        /// Expects args[0] host, args[1] port and args[2] user; fewer arguments throw
        /// IndexOutOfRangeException, which is not caught because only COMException is.
        /// </summary>
        public static int Main(string[] args)
        {
            // The using block disposes the object on every exit, including the early return after
            // a refused login.
            using (TalbeTorTelet servidor = new TalbeTorTelet())
            {
                try
                {
                    servidor.Set_Appserver(args[0], args[1]);
                    object datos;
                    string error;
                    int codigo = servidor.ProgramLogin(new object[] { args[2] }, out datos, out error);
                    Console.WriteLine("ProgramLogin: " + codigo + " " + Texto(datos) + " " + error);
                    // A nonzero login code becomes the process exit code, so no further calls are
                    // made without a session.
                    if (codigo != 0)
                    {
                        return codigo;
                    }
                    object proveedores = servidor.AS_GetProviderNames();
                    Console.WriteLine("AS_GetProviderNames: " + proveedores);
                    int registros;
                    object parametros = DBNull.Value;
                    object owner = null;
                    // The provider names arrive as one comma-separated string and only the first
                    // is read; Count -1 and DBNull parameters are passed as they are.
                    object datosProveedor = servidor.AS_GetRecords(proveedores.ToString().Split(',')[0], -1, out registros, 0, null, ref parametros, ref owner);
                    Console.WriteLine("AS_GetRecords: " + Texto(datosProveedor) + " (" + registros + ")");
                    Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                    return 0;
                }
                catch (COMException ex)
                {
                    // A failed COM call prints its message and exits with 1.
                    Console.WriteLine(ex.Message);
                    return 1;
                }
            }
        }

        /// <summary>
        /// Renders nested object arrays recursively, so {1, {"b"}} prints as "[1, [b]]"; any other
        /// value goes through Convert.ToString, which gives "" for null.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }
    }
}
