/*
 * Drives the program against two fake PBX endpoints: a command link on the configured port and a
 * call-record feed on a fixed port. After start it checks the login, check-in and check-out
 * messages on the link. It then fires the keep-alive timer tick, expecting a record request on the
 * feed and a keep-alive on the link. Two played call records must come back as priced rows.
 * Finally it drops the link and keeps writing until a second login arrives.
 */
using System.Linq;
using Xunit;

namespace AlraLio.Tests
{
    public class SamsungTests
    {
        [Fact]
        public void Samsung_logs_in_records_calls_and_sends_check_ins_and_outs()
        {
            var link = new FakePbx();
            var calls = new FakePbx(10306);
            // Turning the TCP/IP PBX option off and this link on points the program at the
            // loopback address and the fake link's port.
            var pms = new Pms().Config("KAREL Santral TCP/IP Aktif", "0").Config("Samsung Santral Aktif", "1")
                .Config("Samsung Server Ip Adresi", "127.0.0.1").Config("Samsung Server Port", link.Port.ToString());
            var app = App.Start(pms);

            Assert.True(link.WaitFor("\u0002LOGIN|ELKT|ELKT\u0003"), link.Received);
            Assert.True(link.WaitFor("\u0002CIN|101|101|"), link.Received);
            Assert.Contains("\u0002COUT|102|102\u0003", link.Received);

            app.Ui(() => app.Form.Call("TMACK_Tick", null, System.EventArgs.Empty));
            Assert.True(calls.WaitFor("\u0002CDR\u0003"));
            Assert.Contains("\u0002ALIVE\u0003", link.Received);

            pms.Server.ForgetTokens();
            calls.Play("CDR|101|05321234567|2026-12-10 08:30:00|90");
            calls.Play("CDR|102|00441234567890|2026-12-10 09:00:00|120");
            Assert.Equal("4.5", (string)Setup.Call(pms, "101")?["PRICE"]);
            Assert.Equal("24", (string)Setup.Call(pms, "102")?["PRICE"]);
            Assert.Equal("90", (string)pms.Rows("HOTEL_CALLLOGS").First()["DURATION"]);

            // the PBX drops the link: the write that fails connects again and logs in anew (SendText)
            link.Drop();
            var samsungLink = app.Form.Get<System.Net.Sockets.TcpClient>("client");
            Assert.True(Wait.Until(() =>
            {
                try { app.Form.Call("SendText", samsungLink, "ALIVE", null, null); } catch (System.Exception) { }
                // Splitting on "LOGIN|" gives three parts only once two logins have been received:
                // the one at start and the one after reconnecting.
                return link.Received.Split(new[] { "LOGIN|" }, System.StringSplitOptions.None).Length == 3;
            }), link.Received);
            app.Stop();
        }
    }
}
