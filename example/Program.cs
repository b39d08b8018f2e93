// Does the desktop client's part, which is not here: connect, log in, save a text as a record and
// read the provider's records back, then the server's date.
// Arguments: server port user text
using System;
using System.Text;
using KBiUsrrdBD;

class Program
{
    static void Main(string[] args)
    {
        KBiUsrrd client = new KBiUsrrd();
        client.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        if (client.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
        {
            Console.WriteLine(error);
            client.Dispose();
            return;
        }
        client.AsignaEmpresa(new object[] { "1" });

        int errorCount, recsOut;
        object ownerData = null, parameters = DBNull.Value;
        client.AS_ApplyUpdates("Example", Encoding.UTF8.GetBytes(args[3] + "\n"), 0, out errorCount, ref ownerData);
        byte[] records = (byte[])client.AS_GetRecords("Example", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        Console.Write(Encoding.UTF8.GetString(records));
        Console.WriteLine("RecsOut " + recsOut);
        Console.WriteLine("Server date " + client.BuscarFechaServidor());
        client.Dispose();
    }
}
