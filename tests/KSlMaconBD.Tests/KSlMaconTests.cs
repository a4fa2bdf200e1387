/*
 * Starts a fresh KSlMaconService on a free loopback port for each xUnit test, points a KSlMacon at
 * it, and aborts the host on teardown. Most tests log in, make one call and compare the result
 * with what the service derives from the input. Server faults reach the test as a COMException
 * carrying the fault's text. Local exceptions come as a COMException whose message starts with the
 * exception's type name. RestartServer drops the session under a logged-in KSlMacon to test
 * reconnection: the retried read logs in again, and the other calls report the inactivity text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;

using AppServer;
using KSlMaconBD;
using Xunit;

namespace KSlMaconBD.Tests
{
    // Each test hosts the stand-in's service on its own loopback port and drives KSlMacon as the
    // COM host does: Set_Appserver, ProgramLogin, then the call.
    public class KSlMaconTests : IDisposable
    {
        private const string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private readonly string address;
        private ServiceHost host;
        private readonly KSlMacon macon = new KSlMacon();

        public KSlMaconTests()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so KSlMaconService.Open can listen on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/KSlMacon";
            listener.Stop();
            host = KSlMaconService.Open(address);
            // Each test starts with KSlMacon pointed at this host but not logged in, which the
            // ActualizarSalidas test relies on.
            macon.Set_Appserver("net.tcp", address);
        }

        public void Dispose()
        {
            host.Abort();
        }

        private int Login(string user, string password, out object dataOut, out string error)
        {
            return macon.ProgramLogin(new object[] { user, password }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", "secreto", out dataOut, out error));
        }

        /// <summary>
        /// Closes the host, which ends the server side of macon's session and its login, then opens
        /// a new host on the same address, so macon's next call meets a dead channel.
        /// </summary>
        private void RestartServer()
        {
            host.Close();
            host = KSlMaconService.Open(address);
        }

        [Fact]
        public void ProgramLogin_ReturnsServerCodeDataAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("ana", "", out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);

            Assert.Equal(0, Login("ana", "secreto", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void Generic_SendsInputAndDBNullAsOneEmptyString()
        {
            Login();
            object dataOut;
            Assert.Equal(2, macon.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);

            // DBNull in place of the input array reaches the server as an array holding one empty
            // string, so the count is 1.
            Assert.Equal(1, macon.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerDate()
        {
            Login();
            // Only a window of one minute either way is checked, since the date comes from the
            // server's clock.
            Assert.InRange(macon.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer_WhoseFaultComesAsCOMException()
        {
            COMException e = Assert.Throws<COMException>(() => macon.ActualizarSalidas("NMPROG01"));
            Assert.Equal("ActualizarSalidas: se requiere ingresar (ProgramLogin) antes", e.Message);
            Login();
            macon.ActualizarSalidas("NMPROG01");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathPerProgram()
        {
            Login();
            object dataOut;
            // Each program name is prefixed with the user type and the user code, so P1 with A and
            // 42 gives A/42/P1.
            macon.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "42", out dataOut);
            Assert.Equal(new object[] { "A/42/P1", "A/42/P2" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsServerResult()
        {
            Login();
            Assert.Equal(3, macon.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_AndEjecutarSQL_RunOnServer()
        {
            Login();
            macon.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, macon.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // The company set by AsignaEmpresa is kept in the session and comes back beside the
            // statement.
            Assert.Equal(new object[] { "select 1", "EMP01" }, dataOut);

            Assert.Equal(1, macon.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void ApplyUpdatesThenGetRecords_ReturnsPacket()
        {
            Login();
            int errors, recs;
            object ownerData = "", parameters = DBNull.Value;
            byte[] packet = Encoding.UTF8.GetBytes("datos");
            // The service returns null here, which KSlMacon hands back as DBNull.Value.
            Assert.Equal(DBNull.Value, macon.AS_ApplyUpdates("dspA", packet, -1, out errors, ref ownerData));
            Assert.Equal(0, errors);

            Assert.Equal(packet, macon.AS_GetRecords("dspA", -1, out recs, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recs);
            // A DBNull Params goes out as one "" and a null CommandText as "", and Params comes back "".
            Assert.Equal("[\"\", [\"\"]]", ownerData);
            Assert.Equal("", parameters);

            Assert.Equal("dspA", macon.AS_GetProviderNames());
        }

        [Fact]
        public void OtherProviderCalls_AnswerFromInput()
        {
            Login();
            object ownerData = "od", parameters = "p";
            // As with Generic, DBNull data is sent as one empty string and is formatted as [""].
            Assert.Equal("dspA: [\"\"]", macon.AS_DataRequest("dspA", DBNull.Value));
            Assert.Equal("dspA: [\"x\"]", macon.AS_DataRequest("dspA", new object[] { "x" }));
            Assert.Equal("dspA: \"od\"", macon.AS_GetParams("dspA", ref ownerData));
            Assert.Equal("fila", macon.AS_RowRequest("dspA", "fila", 1, ref ownerData));
            macon.AS_Execute("dspA", "delete from t", ref parameters, ref ownerData);
            Assert.Equal("delete from t", ownerData);
        }

        [Fact]
        public void Dispose_ClosesChannel()
        {
            Login();
            macon.Dispose();
            // After Dispose the call fails locally, and the ObjectDisposedException comes back as
            // a COMException whose message starts with its full type name.
            COMException e = Assert.Throws<COMException>(() => macon.GenerarRMT(new object[0]));
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, e.Message);
        }

        [Fact]
        public void WrongInputType_ReachesCallerNamingExceptionType()
        {
            Login();
            object dataOut;
            string error;
            // A string or an int where an object array is expected fails in KSlMacon with
            // InvalidCastException, whose full name and two spaces begin the message.
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => macon.EjecutarSQL("select 1", out dataOut, out error)).Message);
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => macon.GenerarRMT(5)).Message);
        }

        [Fact]
        public void LostConnection_RetriedCallsReconnectAndLogInAgain()
        {
            Login();
            RestartServer();
            object ownerData = "", parameters = DBNull.Value;
            int recs;
            // The first attempt fails because the host restarted; AS_GetRecords reconnects, logs
            // in again and repeats the call, and gets null because the new session has no packet
            // for dspA.
            Assert.Null(macon.AS_GetRecords("dspA", -1, out recs, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void LostConnection_OtherCallsReportIt()
        {
            // The host logs in, the server restarts, the call fails, and the host connects again.
            Func<Action, string> failureAfterRestart = call =>
            {
                Login();
                RestartServer();
                string message = Assert.Throws<COMException>(() => call()).Message;
                // Set_Appserver opens a new channel, so the next use of the lambda starts from a
                // fresh session before it logs in.
                macon.Set_Appserver("net.tcp", address);
                return message;
            };
            object dataOut, parameters = "", ownerData = "";
            string error;
            int errors;
            Assert.EndsWith(InactivityMessage, failureAfterRestart(() => macon.Generic(new object[0], out dataOut)));

            // Mono reports the lost server as a time-out, after which the server may already have
            // applied an update or run a statement, so neither is sent again.
            Assert.Equal("System.TimeoutException" + InactivityMessage, failureAfterRestart(() => macon.AS_ApplyUpdates("dspA", new byte[1], -1, out errors, ref ownerData)));
            // EjecutarSQL's message has two spaces after the type name, unlike AS_ApplyUpdates and
            // AS_Execute, where the type name runs straight into the inactivity text.
            Assert.Equal("System.TimeoutException  " + InactivityMessage, failureAfterRestart(() => macon.EjecutarSQL(new object[] { "update t set a = 1" }, out dataOut, out error)));
            Assert.Equal("System.TimeoutException" + InactivityMessage, failureAfterRestart(() => macon.AS_Execute("dspA", "x", ref parameters, ref ownerData)));
        }

        [Fact]
        public void ProgramLogin_ServerGone_ReturnsZeroWithErrorText()
        {
            Login();
            host.Close();
            object dataOut;
            string error;
            // Unlike the other calls, ProgramLogin does not throw when the server is gone: it
            // returns 0, sets dataOut to the integer 0 and puts a non-empty text in error.
            Assert.Equal(0, Login("ana", "secreto", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
