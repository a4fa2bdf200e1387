// Does the COM host's part (there is no COM here): Host.exe protocol location user password
using System;
using System.Text;

using KSlMaconBD;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Reads protocol, location, user and password from args[0] to args[3], so fewer than four
        /// arguments throw before any call; returns 1 when the login is refused and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            // The using block disposes the KSlMacon when it ends, including on the early return
            // after a refused login.
            using (KSlMacon macon = new KSlMacon())
            {
                macon.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                if (macon.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine("Login refused: " + error);
                    return 1;
                }
                Console.WriteLine("Logged in as " + ((object[])dataOut)[0]);
                Console.WriteLine("Server date: " + macon.BuscarFechaServidor());

                int count = macon.Generic(new object[] { "uno", "dos" }, out dataOut);
                Console.WriteLine("Generic: " + count + " -> " + string.Join(", ", (object[])dataOut));

                int errors;
                object ownerData = "", parameters = DBNull.Value;
                // The same ownerData object is passed by ref to both provider calls, so whatever
                // the first call leaves in it goes on to the second.
                macon.AS_ApplyUpdates("dspClientes", Encoding.UTF8.GetBytes("packet of " + args[2]), -1, out errors, ref ownerData);
                object packet = macon.AS_GetRecords("dspClientes", -1, out count, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + count + " packet(s): " + Encoding.UTF8.GetString((byte[])packet));
            }
            return 0;
        }
    }
}
