/*
 * Drives the main form's outgoing PBX commands (check-in, check-out and wake-up) against a
 * FakePbx. It checks both the bytes the fake receives and the rows the Pms server ends up with.
 * One test runs the whole cycle through Setup.Pbx. The others use Direct, which sets a single PBX
 * flag on a logged-in form and hands it a raw TcpClient to the fake, then call the form's private
 * send methods by reflection. Expected frames are built here with the same checksum helpers the
 * program must match.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlraLio.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Adds every char code, keeps the low byte and prints it in unpadded uppercase hex: "G
        /// 101" sums to 71+32+49+48+49 = 249, giving "F9"; a total of 10 would give the single
        /// digit "A".
        /// </summary>
        static string Sum(string s) => ((byte)s.Sum(c => c)).ToString("X");                  // Karel checksum: byte sum
        /// <summary>
        /// Xors every char code and prints the result in unpadded uppercase hex: for "G 101",
        /// 0x47^0x20^0x31^0x30^0x31 = 0x57, so "57".
        /// </summary>
        static string Xor(string s) => s.Aggregate(0, (x, c) => x ^ c).ToString("X");         // Alcatel CRC: xor

        [Fact]
        public void The_cycle_sends_check_outs_check_ins_and_wake_ups_to_a_Karel_PBX()
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx, cinCout: true);

            string checkout = "K102 A 102 Smith John          [LNG]    [PSWD] 4     9.00      0\r\n";
            // Ends with Environment.NewLine rather than "\r\n", so the expected frame and its
            // checksum follow the platform's line end.
            string checkin = "K101 A 101 Yilmaz Ahmet        [LNG]    [PSWD] 4     9.00      0" + Environment.NewLine;
            string wakeup = "K101 I 101 \r\n";
            // Each frame is STX, text, checksum, ETX, and the checksum covers the trailing line
            // end too. The check-out and check-in frames are only checked with Contains after the
            // wake-up frame arrives, so both must already have been received by then.
            Assert.True(pbx.WaitFor("\u0002" + wakeup + Sum(wakeup) + "\u0003"), pbx.Received);
            Assert.Contains("\u0002" + checkout + Sum(checkout) + "\u0003", pbx.Received);
            Assert.Contains("\u0002" + checkin + Sum(checkin) + "\u0003", pbx.Received);
            // The + "" turns the JSON value into a string for the compare; the wake-up row must
            // drop to STATUS "0" once sent.
            Assert.True(Wait.Until(() => pms.Rows("HOTEL_WAKEUPCALL")[0]["STATUS"] + "" == "0"));
            var sent = pms.Rows("HOTEL_INTERFACE_CHECKIN").Select(r => (string)r["RESID"]).ToArray();
            // Only RESID 5001 is recorded as checked in; the check-out line leaves no row.
            Assert.Equal(new[] { "5001" }, sent);
            app.Stop();
        }

        // Logged in, no PBX link of its own: the flags set as Form1_Shown sets them, the PBX link handed in
        static (Pms, FakePbx, App, TcpClient) Direct(string flag)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Quiet(pms);
            // KarelSantralAktif is cleared before flag is set, so Direct("KarelSantralAktif") ends
            // with it at "1", and every other flag leaves it at "0".
            app.Form.Set("KarelSantralAktif", "0");
            app.Form.Set(flag, "1");
            // The link to the fake is opened here and stored in the form's client field, so the
            // form's own connect logic plays no part.
            var client = new TcpClient("127.0.0.1", pbx.Port);
            app.Form.Set("client", client);
            return (pms, pbx, app, client);
        }

        [Theory]
        [InlineData("AlcatelSantralAktif", "\u0002A   101 Yilmaz Ahmet        1      101 4     9.00      0{XOR}\u0003")]
        [InlineData("threeCxAktif", "\u0005\u0002CHK1   101\u0003\u0005\u0002NAM1 {NAME}  101\u0003")]
        [InlineData("AlcadIpTvAktif", "<message><command>checkin</command><name>YILMAZ AHMET</name><room>101</room><pms_id>5001</pms_id><language>EN</language></message>")]
        public void Check_in_command_of_each_PBX(string flag, string expected)
        {
            var (pms, pbx, app, client) = Direct(flag);
            // The link goes in as the first argument; afterwards a row with RESID 5001 must exist
            // in HOTEL_INTERFACE_CHECKIN.
            app.Form.Call("CheckInGonder", client, null);

            // {XOR} becomes the xor of the text between STX and the checksum, and {NAME} the
            // upper-case name padded to 21 characters.
            expected = expected.Replace("{XOR}", Xor("A   101 Yilmaz Ahmet        1      101 4     9.00      0")).Replace("{NAME}", "YILMAZ AHMET".PadRight(21));
            Assert.True(pbx.WaitFor(expected, 5000), pbx.Received);
            Assert.Contains(pms.Rows("HOTEL_INTERFACE_CHECKIN"), r => (string)r["RESID"] == "5001");
        }

        [Theory]
        [InlineData("AlcatelSantralAktif", "\u0002D  102{XOR}\u0003")]
        [InlineData("threeCxAktif", "\u0005\u0002CHK0 102  \u0003")]
        [InlineData("AlcadIpTvAktif", "<pms_id>5002</pms_id>")]
        public void Check_out_command_of_each_PBX(string flag, string expected)
        {
            var (pms, pbx, app, client) = Direct(flag);
            // The check-out command is taken from the PMS key "Cout Komutu". With "D[ROOMNO]", the
            // expected text has the room as "  102" after D.
            pms.Config("Cout Komutu", "D[ROOMNO]");
            app.Form.Call("CheckOutGonder", client, null);

            Assert.True(pbx.WaitFor(expected.Replace("{XOR}", Xor("D  102")), 5000), pbx.Received);
            // After check-out, no row for RESID 5002 may remain in HOTEL_INTERFACE_CHECKIN.
            Assert.DoesNotContain(pms.Rows("HOTEL_INTERFACE_CHECKIN"), r => (string)r["RESID"] == "5002");
        }

        [Theory]
        [InlineData("999", "K101 G 101 07:30\r\n")]
        [InlineData("2", "K101 I 101 \r\n")]
        public void Wake_up_command_of_each_status(string status, string command)
        {
            var (pms, pbx, app, client) = Direct("KarelSantralAktif");
            pms.Table("HOTEL_WAKEUPCALL")[0]["STATUS"] = status;
            app.Form.Call("SendWakeUp", null, null);     // no link: nothing sent, the call stays unsent
            Assert.Equal(status, pms.Rows("HOTEL_WAKEUPCALL")[0]["STATUS"] + "");
            app.Form.Call("SendWakeUp", client, null);

            Assert.True(pbx.WaitFor("\u0002" + command + Sum(command) + "\u0003", 5000), pbx.Received);
            Assert.Equal("0", pms.Rows("HOTEL_WAKEUPCALL")[0]["STATUS"] + "");
        }

        [Fact]
        public void The_timer_sends_wake_ups_where_no_PBX_branch_returns_first()
        {
            var (pms, pbx, app, client) = Direct("KarelSantralAktif");
            // With ControlCommandActive at "0", the tick is expected to go on to its wake-up step.
            app.Form.Set("ControlCommandActive", "0");
            // TMACK_Tick runs on the UI thread through App.Ui, where a WinForms timer tick would
            // run.
            app.Ui(() => app.Form.Call("TMACK_Tick", null, EventArgs.Empty));

            // The invariant culture keeps "/" as the date separator under tr-TR. Room 101 at 07:30
            // today gives "G 101 dd/MM/yy 0730 0730", framed with the xor checksum rather than the
            // byte sum.
            string date = DateTime.Today.ToString("dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture);
            string command = "G 101 " + date + " 0730 0730";
            Assert.True(pbx.WaitFor("\u0002" + command + Xor(command) + "\u0003", 10000), pbx.Received);
            Assert.Contains("H101 101", pbx.Received);
            // A wake-up sent by the timer leaves STATUS "1", while SendWakeUp above leaves "0".
            Assert.True(Wait.Until(() => pms.Rows("HOTEL_WAKEUPCALL")[0]["STATUS"] + "" == "1"));
        }

        [Fact]
        public void The_cycle_sends_on_the_link_it_is_handed_when_the_forms_link_is_unset()
        {
            var (pms, pbx, app, client) = Direct("KarelSantralAktif");
            app.Form.Set("client", null);
            // SendCommand runs on its own background thread, so the test can keep waiting even if
            // the call never returns. It must send on the client passed in, since the form's field
            // is null.
            new System.Threading.Thread(() => app.Form.SendCommand(client, null, false)) { IsBackground = true }.Start();

            string checkin = "K101 A 101 Yilmaz Ahmet        [LNG]    [PSWD] 4     9.00      0" + Environment.NewLine;
            Assert.True(pbx.WaitFor("\u0002" + checkin + Sum(checkin) + "\u0003"), pbx.Received);
        }
    }
}
