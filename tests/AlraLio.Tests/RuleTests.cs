/*
 * Checks the form's helper rules directly. These cover where settings are read from, how
 * durations, names, delimiters and checksums are computed, how API URLs are built, how a refused
 * login token is handled, and how other call-record formats become call log rows. Each case starts
 * a quiet app against a fresh Pms, then calls the form's members on the test thread, directly or
 * through Reflect. Flags reach the form through its private fields, set with Reflect.Set.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using AlraLio.Library;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlraLio.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Settings_come_from_Parameters_json_beside_the_exe_else_from_the_PMS()
        {
            var pms = new Pms();
            var app = Setup.Quiet(pms);
            // The tenant and section arguments are fixed; fallback is returned when the key is
            // found nowhere.
            Func<string, string, string> read = (key, fallback) => app.Form.ReadExeIni("1001", "EASYPMS", "SANTRAL", key, fallback);

            // With no Parameters.json present, values come from the PMS, written with a decimal
            // comma.
            Assert.Equal("3,00", read("Yurt İçi Kontör Fiyatı", "0"));
            Assert.Equal("9", read("Tanımsız Anahtar", "9"));

            // After ForgetTokens, the server refuses the old token, so the read must log in again;
            // loginToken then changes.
            pms.Server.ForgetTokens();
            string token = app.Form.Get<string>("loginToken");
            Assert.Equal("12,00", read("Yurt Dışı Kontör Fiyatı", "0"));
            Assert.NotEqual(token, app.Form.Get<string>("loginToken"));

            string file = FrmMain.AppFilePath(@"\Parameters.json");
            // A file beside the exe with one key wins over the PMS for that key. A key it lacks
            // falls back to "0", not the PMS's "12,00".
            File.WriteAllText(file, "{ \"Yurt İçi Kontör Fiyatı\": \"7,00\" }");
            try
            {
                Assert.Equal("7,00", read("Yurt İçi Kontör Fiyatı", "0"));
                Assert.Equal("0", read("Yurt Dışı Kontör Fiyatı", "0"));
            }
            finally
            {
                // Deleted, so later reads go to the PMS again.
                File.Delete(file);
            }
            Assert.Equal("O", app.Form.JsonReadFile(@"\CentralFields.json", "Room Status Kodu"));
            // A key missing from CentralFields.json gives null.
            Assert.Null(app.Form.JsonReadFile(@"\CentralFields.json", "Tanımsız Anahtar"));
        }

        [Theory]
        [InlineData("", "", "00:01:30", "90")]
        [InlineData("", "", "01:00:05", "3605")]
        [InlineData("", "1", "01:30", "90")]
        [InlineData("1", "", "00130", "90")]
        [InlineData("1", "", "45", "45")]
        public void SureHesapla_turns_each_duration_form_into_seconds(string alcatel, string serial, string duration, string seconds)
        {
            // Worked cases: with neither flag set, "00:01:30" is 60+30 = 90 and "01:00:05" is
            // 3600+5 = 3605. With the serial flag, "01:30" is 90. With the Alcatel flag, "00130"
            // is 90 and "45" is 45.
            var form = Setup.Quiet(new Pms()).Form;
            form.Set("AlcatelSantralAktif", alcatel);
            form.Set("SerialPortAktif", serial);
            Assert.Equal(seconds, form.SureHesapla(duration));
        }

        [Theory]
        [InlineData("Mehmet Demir", "Mehmet", "Demir")]
        [InlineData("Ali Veli Kaya", "Ali Veli", "Kaya")]
        [InlineData("Cher", "Cher", "")]
        public void GetNameAndSurname_takes_the_last_word_as_the_surname(string full, string name, string surname)
        {
            // The last word is the surname and the words before it the name; a single word gives
            // an empty surname.
            Assert.Equal(new[] { name, surname }, full.GetNameAndSurname());
        }

        [Theory]
        [InlineData("GorusmeIsle")]
        [InlineData("CheckInGonder")]
        [InlineData("processCommand")]
        [InlineData("SendWakeUp")]
        public void A_refused_token_means_a_new_login_and_the_request_again(string job)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Quiet(pms);
            app.Form.Set("KarelSantralAktif", "1");
            var client = new TcpClient("127.0.0.1", pbx.Port);
            app.Form.Set("client", client);
            string token = app.Form.Get<string>("loginToken");
            // After this, each job must log in again and repeat its request, which the job's
            // result and the changed token both show.
            pms.Server.ForgetTokens();

            if (job == "GorusmeIsle")
            {
                // A framed call from extension 201 must become a call row carrying the caller name
                // from the PMS.
                app.Form.GorusmeIsle("\u0002" + Setup.KarelCall("201", "05321234567", "00:01:30") + "\r\n\u0003");
                Assert.Equal("Mehmet", (string)Setup.Call(pms, "201")?["CALLERNAME"]);
            }
            else if (job == "CheckInGonder")
            {
                app.Form.Call("CheckInGonder", client, null);
                Assert.Contains(pms.Rows("HOTEL_INTERFACE_CHECKIN"), r => (string)r["RESID"] == "5001");
            }
            else if (job == "SendWakeUp")
            {
                app.Form.Call("SendWakeUp", client, null);
                Assert.Equal("0", pms.Rows("HOTEL_WAKEUPCALL")[0]["STATUS"] + "");
            }
            else
            {
                // The LS record must get an answer starting "LA|DA", and exactly one AVAYA_IPPBX
                // row must be stored.
                Assert.StartsWith("LA|DA", app.Form.processCommand("LS|DA261210|TI083000|"));
                Assert.Single(pms.Rows("AVAYA_IPPBX"));
            }
            Assert.NotEqual(token, app.Form.Get<string>("loginToken"));
        }

        [Fact]
        public void Split_cuts_at_each_delimiter_and_CRCBUL2_is_the_xor_byte()
        {
            var form = Setup.Quiet(new Pms()).Form;
            var parts = new System.Collections.Generic.List<string>();
            // Split fills the list passed in: "PS|RN101|DU45" gives three parts.
            form.Split("|", "PS|RN101|DU45", parts);
            Assert.Equal(new[] { "PS", "RN101", "DU45" }, parts);
            // CRCBUL2 returns the xor as a byte: 0x57, or 87, for "G 101".
            Assert.Equal((byte)"G 101".Aggregate(0, (x, c) => x ^ c), form.CRCBUL2("G 101"));
        }

        [Fact]
        public void getApiUrl_joins_the_PMS_address_and_the_request_and_get_reads_the_answer()
        {
            var pms = new Pms();
            var form = Setup.Quiet(pms).Form;
            // Url ends with "/", so Action and Object are appended as "Select/HOTEL_ROOM".
            Assert.Equal(pms.Url + "Select/HOTEL_ROOM", form.getApiUrl("{ \"Action\":\"Select\", \"Object\":\"HOTEL_ROOM\" }"));
            // get is called with an empty body and the base URL, and its answer must contain
            // "Success".
            Assert.Contains("Success", (string)form.Call("get", "", pms.Url));
        }

        [Fact]
        public void Other_call_forms_become_call_log_rows()
        {
            var pms = new Pms();
            var app = Setup.Quiet(pms);

            // Santral Port Aktif = x: the |-separated form
            app.Form.Set("SerialPortAktif", "x");
            // Split on "|": extension 301 is at index 5, the number at 6, and the price comes from
            // "ct=4.50". The date "10/12/26" is read day first, giving "2026-12-10".
            app.Form.GorusmeIsle("a|b|001|c|d|301|05321234567|e|f|ct=4.50|10/12/26|08:30:00");
            var row = Setup.Call(pms, "301");
            Assert.Equal("4.50", (string)row["PRICE"]);
            Assert.Equal("2026-12-10 08:30:00.000", (string)row["CALLTIME"]);
            Assert.Equal("Mehmet", (string)row["CALLERNAME"]);

            // Avaya over the serial port: fixed width
            app.Form.Set("SerialPortAktif", "1");
            app.Form.Set("AvayaSantralAktif", "1");
            app.Form.Set("KarelSantralAktif", "0");
            // A 70-character line with the extension at 5, the duration at 18, the number at 46
            // and "00000" at 61; "00:01:30" must give 90 seconds.
            app.Form.GorusmeIsle(Line.Fixed(70, 5, "302", 18, "00:01:30", 46, "05321234567", 61, "00000"));
            row = Setup.Call(pms, "302");
            Assert.Equal("90", (string)row["DURATION"]);
            Assert.Equal("4.5", (string)row["PRICE"]);
        }
    }
}
