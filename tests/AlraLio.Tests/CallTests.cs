using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlraLio.Tests
{
    public static class Setup
    {
        // The program started with the PMS stand-in's settings, its PBX link pointed at pbx
        public static App Pbx(Pms pms, FakePbx pbx, string flag = null, bool cinCout = false)
        {
            // With a flag, Karel is switched off and that format's flag is switched on. Without
            // one, the Karel setting stays as seeded, which the Karel tests expect.
            if (flag != null)
                pms.Config("KAREL Santral TCP/IP Aktif", "0").Config(flag, "1");
            // Check-in and check-out sending stays off unless a test asks for it.
            pms.Config("Santral Server Port", pbx.Port.ToString()).Config("Cin/Cout Gönder", cinCout ? "1" : "0");
            return App.Start(pms);
        }

        // Logged in, no PBX link opened
        public static App Quiet(Pms pms) => App.Start(pms.Config("KAREL Santral TCP/IP Aktif", "0"));

        // Karel fixed-width call line at the default positions of CentralFields.json
        public static string KarelCall(string extension, string phone, string duration, string kontor = "00000") =>
            Line.Fixed(95, 0, "K", 2, "10/12/26", 11, "08:30:00", 20, "08:31:30", 29, duration, 38, extension, 56, "001", 65, kontor, 80, phone);

        public static JObject Call(Pms pms, string extension) => pms.WaitRow("HOTEL_CALLLOGS", r => (string)r["EXTENSION"] == extension);
    }

    public class CallTests
    {
        [Fact]
        public void Karel_call_lines_become_priced_call_log_rows()
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx);

            pbx.Play(Setup.KarelCall("101", "05321234567", "00:01:30"));
            var row = Setup.Call(pms, "101");
            Assert.NotNull(row);
            Assert.Equal("05321234567", (string)row["CALLERPHONE"]);
            Assert.Equal("90", (string)row["DURATION"]);
            // 90 seconds at the domestic rate of 3 a minute: 3 × 90 / 60 = 4.5.
            Assert.Equal("4.5", (string)row["PRICE"]);
            Assert.Equal("Mehmet", (string)row["CALLERNAME"]);
            Assert.Equal("Demir", (string)row["CALLERSURNAME"]);
            // The fake PBX must receive an ACK byte (0x06) after the record.
            Assert.True(pbx.WaitFor("\u0006"), "no ACK after the record");
            app.Stop();
        }

        /// <summary>
        /// Every case lasts 120 seconds, which gives abroad 12 × 2 = 24 and domestic 3 × 2 = 6.
        /// With a nonzero kontör count, the price is the count times the rate: 3 × 3 = 9 and 2 × 12
        /// = 24.
        /// </summary>
        [Theory]
        [InlineData("00441234567890", "00:02:00", "00000", "24")]   // abroad: 12,00 a minute
        [InlineData("00905321234567", "00:02:00", "00000", "6")]    // 0090 is domestic
        [InlineData("05321234567", "00:02:00", "00003", "9")]       // kontör count × domestic price
        [InlineData("00441234567890", "00:02:00", "00002", "24")]   // kontör count × abroad price
        public void Karel_prices_follow_the_kontor_rules(string phone, string duration, string kontor, string price)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx);

            pbx.Play(Setup.KarelCall("102", phone, duration, kontor));
            Assert.Equal(price, (string)Setup.Call(pms, "102")?["PRICE"]);
            app.Stop();
        }

        [Fact]
        public void Karel_positions_come_from_CentralFields_json()
        {
            string file = FrmMain.AppFilePath(@"\CentralFields.json");
            string shipped = File.ReadAllText(file);
            var fields = JObject.Parse(shipped);
            // The line below puts 201 at column 40 instead of 38, so the row appears only if the
            // program takes the positions from the file.
            fields["Dahili Başlangıç"] = "40";
            fields["Dahili Bitiş"] = "4";
            File.WriteAllText(file, fields.ToString());
            try
            {
                var pms = new Pms();
                var pbx = new FakePbx();
                var app = Setup.Pbx(pms, pbx);
                pbx.Play(Line.Fixed(95, 0, "K", 2, "10/12/26", 11, "08:30:00", 29, "00:01:30", 40, "201", 65, "00000", 80, "05321234567"));
                Assert.NotNull(Setup.Call(pms, "201"));
                app.Stop();
            }
            finally
            {
                // Restores the shipped file even when an assertion fails, so later tests see the
                // default positions.
                File.WriteAllText(file, shipped);
            }
        }

        /// <summary>
        /// Each row gives the flag, whether lines go framed through Play or raw with CR LF, the
        /// lines, and the expected values. Alcatel's 00130 and Avaya's DU90 both mean 90 seconds.
        /// </summary>
        public static readonly object[][] TcpFormats =
        {
            // LG: fixed width, sent as plain lines; "//" lines are skipped
            new object[] { "Lg Santral Aktif", false, new[] { "// LG SMDR", Line.Fixed(70, 5, "101", 18, "00:01:30", 27, "10/12/26 08:30:00", 46, "05321234567", 61, "00000") }, "101", "05321234567", "90", "4.5" },
            // Alcatel: J lines, duration as mmmss
            new object[] { "ALCATEL Santral TCP/IP Aktif", true, new[] { Line.Fixed(95, 0, "J", 2, "10/12/26", 11, "08:30:00", 29, "00130", 38, "102", 80, "05321234567") }, "102", "05321234567", "90", "4.5" },
            // NEC: POT lines
            new object[] { "NEC Santral TCP/ IP Aktif", false, new[] { Line.Fixed(72, 0, "POT", 9, "08:30", 15, "10/12", 26, "00:01:30", 35, "103", 46, "05321234567", 66, "0.00") }, "103", "05321234567", "90", "4.5" },
            // Avaya over TCP
            new object[] { "Avaya Santral Aktif", true, new[] { "PS|RN104|P#0001|DD05321234567|DU90|MP0|DA261210|TI083000|" }, "104", "05321234567", "90", "4.5" },
            // 3CX: comma-separated, Ext. prefixes
            new object[] { "3cx Santral Aktif", true, new[] { "Call 1,2026-12-10 08:30:00,00:01:30,x,y,z,w,Ext.105,05321234567,end" }, "105", "05321234567", "90", "4.5" },
        };

        [Theory]
        [MemberData(nameof(TcpFormats))]
        public void Each_TCP_format_becomes_a_call_log_row(string flag, bool framed, string[] lines, string extension, string phone, string duration, string price)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var cinCout = new FakePbx();
            // A second fake listener stands at the Samsung address and port.
            pms.Config("Samsung Server Ip Adresi", "127.0.0.1").Config("Samsung Server Port", cinCout.Port.ToString());
            var app = Setup.Pbx(pms, pbx, flag);

            foreach (string line in lines)
            {
                // The ACK count is taken before each line, so the wait ends only on this line's
                // ACK.
                int acks = pbx.Received.Count(c => c == '\u0006');
                if (framed) pbx.Play(line); else pbx.SendRaw(line + "\r\n");
                Wait.Until(() => pbx.Received.Count(c => c == '\u0006') > acks, 5000); // one line a read, as a PBX sends them
            }
            var row = Setup.Call(pms, extension);
            app.Stop();
            Assert.NotNull(row);
            Assert.Equal(phone, ((string)row["CALLERPHONE"]).Trim());
            Assert.Equal(duration, (string)row["DURATION"]);
            Assert.Equal(price, (string)row["PRICE"]);
            // Exactly one row is expected, so the skipped // line must not add one.
            Assert.Single(pms.Rows("HOTEL_CALLLOGS"));
            app.Stop();
        }
    }
}
