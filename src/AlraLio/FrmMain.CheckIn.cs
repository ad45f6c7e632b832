/*
 * Reads pending telephone check-in records from a JSON web service, builds a check-in command for
 * each record in the format of every enabled switch or IPTV integration, and sends it over the
 * shared TCP client, the serial port or a dedicated connection. After all records are sent, it
 * posts each one back as an Insert into HOTEL_INTERFACE_CHECKIN and logs any rejection. The flags
 * ending in "Aktif" are compared with "1" and pick the branches, and several branches can run for
 * the same record. Form-level fields such as OdaNo, MisafirAdi, Kno, DahiliNo, CheckInKomutu and
 * SendCmd are overwritten for each record, so they only hold the last record's values afterwards.
 * A timer handler sends periodic control or keep-alive frames for the active switch type, and a
 * helper writes bytes to a TCP client and returns one reply read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AlraLio.Models;
using AlraLio.Library;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Sends the raw text typed in txtKomutTest as a test command, to the serial port and to
        /// the TCP client independently, so both receive it when both exist.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            var cmd = txtKomutTest.Text;
            if (cmd != null && SP != null)
            {
                // When cbAck is ticked, a lone Msg_ACK character goes out on the serial port
                // before the framed command.
                if (cbAck.Checked)
                {
                    SendText(null, Convert.ToChar(Msg_ACK).ToString(), null, SP);
                }
                // On the serial path, ticking CBCS appends the CRCBUL checksum between the command
                // text and Msg_ETX; otherwise the text is framed with no checksum.
                if (CBCS.Checked)
                    SendText(null, Convert.ToChar(Msg_STX) + cmd + CRCBUL(cmd) + Convert.ToChar(Msg_ETX), null,
                        SP);
                else
                    SendText(null, Convert.ToChar(Msg_STX) + cmd + Convert.ToChar(Msg_ETX), null, SP);
            }

            if (client != null)
            {
                // On the TCP path, CBCS takes priority and appends KarelCheckSum, cbxCrc appends
                // CRCBUL, and with neither ticked the text is sent framed with no checksum.
                if (CBCS.Checked)
                    SendText(client, Convert.ToChar(Msg_STX) + cmd + KarelCheckSum(cmd) + Convert.ToChar(Msg_ETX));
                else if (cbxCrc.Checked)
                    SendText(client, Convert.ToChar(Msg_STX) + cmd + CRCBUL(cmd) + Convert.ToChar(Msg_ETX));
                else
                    SendText(client, Convert.ToChar(Msg_STX) + cmd + Convert.ToChar(Msg_ETX));
            }
        }

        #region TCP  Komutlar


        /// <summary>
        /// Runs the whole check-in cycle: query, per-record send, then write-back.
        /// CheckInGonderiliyor is set to true while records are being sent and is reset at the end,
        /// in the no-connection branch and in the outer catch.
        /// </summary>
        private void CheckInGonder(TcpClient client = null, SerialPort serialPort = null)
        {
            List<int> arrint = new List<int>();
            string cmd = "";
            string cmd2 = "";
            string cmd3 = "";

            // File read through JsonReadFile for the guest-name length and room-number length
            // settings used in the first switch branch.
            string CentralListPath = "\\CentralFields.json";

            try
            {
                // The digits 0 to 9; every occurrence of each one is removed from guest names
                // before they are padded into fixed-width switch fields.
                List<int> arr = new List<int>();
                arr.Add(0);
                arr.Add(1);
                arr.Add(2);
                arr.Add(3);
                arr.Add(4);
                arr.Add(5);
                arr.Add(6);
                arr.Add(7);
                arr.Add(8);
                arr.Add(9);

                Random rnd = new Random();

                txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "-->CheckIn komutu gönderiliyor... " + Environment.NewLine;
                // Work starts only if either the TCP client or the serial port field is set;
                // otherwise the else branch logs a connection failure. The client parameter is
                // checked here, but the serial test uses the SP field, not the serialPort
                // parameter.
                if (client != null || SP != null)
                {
                    // Selects up to 9999 rows of type PHONE for this hotel from
                    // QA_HOTEL_INTERFACE_CHECKIN, authenticated with the current loginToken.
                    // TotalCount is requested so an empty result can be detected.
                    var postResult = post(@"{
                     ""Action"":""Select"",
                     ""Object"":""QA_HOTEL_INTERFACE_CHECKIN"",
                     ""Select"":[""ROOMNO"",""GUESTNAME"",""EXTENSION"",""RESID"",""RESID"",""ROOMNO"",""GNAME"",""LNAME"",""TITLE"",""NATIONALITY"",""NATIONALITY2"",""GENDER"",""BIRTHDATE"",""VIPTYPEID"",""PHONE"",""EMAIL""],
                     ""Where"": [{ ""Column"":""TYPE"", ""Operator"":""="" , ""Value"": ""PHONE"" },{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" }],
                     ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                     ""TotalCount"": true,
                     ""LoginToken"":""" + loginToken + @"""}", "", "");

                    // Any reply that is "401", contains "not found" or "LoginToken", or is not
                    // wrapped in braces is treated as an expired session. The code logs in again,
                    // waits one second and repeats the query exactly once.
                    if (postResult == "401" || postResult.Contains("not found") || postResult.Contains("LoginToken") ||
                        (!(postResult.StartsWith("{") && postResult.EndsWith("}")) ||
                         postResult == "LoginToken is invalid"))
                    {
                        login(HotelId, _User, _Password);
                        Thread.Sleep(1000);
                        postResult = post(@"{
                            ""Action"":""Select"",
                            ""Object"":""QA_HOTEL_INTERFACE_CHECKIN"",
                            ""Select"":[""ROOMNO"",""GUESTNAME"",""EXTENSION"",""RESID"",""RESID"",""ROOMNO"",""GNAME"",""LNAME"",""TITLE"",""NATIONALITY"",""NATIONALITY2"",""GENDER"",""BIRTHDATE"",""VIPTYPEID"",""PHONE"",""EMAIL""],
                            ""Where"": [{ ""Column"":""TYPE"", ""Operator"":""="" , ""Value"": ""PHONE"" },{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" }],
                            ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                            ""TotalCount"": true,
                            ""LoginToken"":""" + loginToken + @"""}", "", "");
                    }

                    // If the retried reply still is not valid JSON, Parse throws and the outer
                    // catch reports the error, ending the cycle.
                    JObject job = JObject.Parse(postResult);
                    var tc = job["TotalCount"];
                    var TotalCount = Convert.ToInt32(tc.ToString() ?? "0");

                    // With no rows to process, the method logs the hotel id and returns before any
                    // command is sent or any row is written back.
                    if (TotalCount == 0)
                    {
                        AddLog("CheckIn yapılacak kayıt bulunamadı. Hotel Code:" + HotelId, txtCInOutIslemleri);
                        return;
                    }

                    CheckInGonderiliyor = true;
                    // The first result set holds the rows; each is read by index i in the loop
                    // below.
                    JArray recordList = (JArray)job["ResultSets"][0];

                    List<HOTEL_INTERFACE_CHECKIN> CheckInList = new List<HOTEL_INTERFACE_CHECKIN>();
                    var ListCount = recordList.Count();

                    // The template comes from the SANTRAL section under "Cin Komutu". The quoted
                    // default applies when no value is configured, and it carries [ROOMNO],
                    // [GUESTNAME], [LNG] and [PSWD] placeholders.
                    CheckInKomutu = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Cin Komutu",
                        "A [ROOMNO] [GUESTNAME][LNG]    [PSWD] 4     9.00      0");

                    CheckInList.Clear();
                    string roomno = "";

                    for (int i = 0; i <= ListCount - 1; i++)
                    {
                        // The template is re-read on every iteration because the previous record's
                        // branch replaced its placeholders in place. Without this, the second
                        // record would reuse the first record's filled-in command.
                        CheckInKomutu = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Cin Komutu",
                            "A [ROOMNO] [GUESTNAME][LNG]    [PSWD] 4     9.00      0");
                        var randomValue = rnd.Next(1000, 9999);

                        // Copies the current row into form fields and locals; a missing column
                        // makes the indexer return null, and calling ToString on it throws into
                        // the outer catch.
                        OdaNo = job["ResultSets"][0][i]["ROOMNO"].ToString();
                        MisafirAdi = job["ResultSets"][0][i]["GUESTNAME"].ToString();
                        DahiliNo = job["ResultSets"][0][i]["EXTENSION"].ToString() ?? "";
                        Kno = job["ResultSets"][0][i]["RESID"].ToString();
                        var lName = job["ResultSets"][0][i]["LNAME"].ToString();
                        var gName = job["ResultSets"][0][i]["GNAME"].ToString();
                        var gender = job["ResultSets"][0][i]["GENDER"].ToString();
                        var birthDate = job["ResultSets"][0][i]["BIRTHDATE"].ToString();
                        var nationality = job["ResultSets"][0][i]["NATIONALITY"].ToString();
                        var viptypeid = job["ResultSets"][0][i]["VIPTYPEID"].ToString();
                        var phone = job["ResultSets"][0][i]["PHONE"].ToString();
                        var email = job["ResultSets"][0][i]["EMAIL"].ToString();
                        var country = job["ResultSets"][0][i]["NATIONALITY"].ToString();
                        // Birth dates are normalised to dd.MM.yyyy for the IPTV message. A value
                        // DateTime.Parse cannot read is replaced by today's date in the same
                        // format.
                        try
                        {
                            DateTime b = DateTime.Parse(birthDate);
                            birthDate = b.ToString("dd.MM.yyyy");
                        }
                        catch (Exception)
                        {
                            birthDate = DateTime.Now.ToString("dd.MM.yyyy");
                        }

                        roomno = OdaNo.Trim();
                        roomno = "0101";

                        // This branch is taken when KarelSantralAktif (trimmed) or SerialPortAktif
                        // is "1"; only when both fail is the AlcatelSantralAktif branch
                        // considered.
                        if (KarelSantralAktif.Trim() == "1" || SerialPortAktif == "1")
                        {
                            // misafir adı alanı boş olamaz. Bu yüzden bu şekilde kontrol edildi
                            if (string.IsNullOrEmpty(MisafirAdi))
                                MisafirAdi = "No Guest Name";

                            // The name goes through ConvertTRCharToENChar before the digits and
                            // separator characters are stripped.
                            MisafirAdi = ConvertTRCharToENChar(MisafirAdi);

                            // For example, "Ali2 Veli" becomes "Ali Veli", because every digit
                            // found in the name is removed.
                            for (int j = 0; j < arr.Count(); j = j + 1)
                            {
                                if (MisafirAdi.Any(x => x.ToString() == arr[j].ToString()))
                                    MisafirAdi = MisafirAdi.Replace(arr[j].ToString(), "");
                            }

                            // Strips slashes, quotes, dashes, dots, pipes, the frame characters
                            // Msg_STX and Msg_ETX, and line breaks or tabs, so none of them appear
                            // inside the framed command.
                            MisafirAdi = MisafirAdi.Replace("\\", "");
                            MisafirAdi = MisafirAdi.Replace("/", "");
                            MisafirAdi = MisafirAdi.Replace("'", "");
                            MisafirAdi = MisafirAdi.Replace("\"", "");
                            MisafirAdi = MisafirAdi.Replace("-", "");
                            MisafirAdi = MisafirAdi.Replace(".", "");
                            MisafirAdi = MisafirAdi.Replace("|", "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_STX)), "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_ETX)), "");
                            MisafirAdi = MisafirAdi.Replace("\r", "");
                            MisafirAdi = MisafirAdi.Replace("\n", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            // Pads the name with trailing spaces up to the "Misafir Adı Uzunluk"
                            // setting, or 20 when that read yields null. For example, "Ali Veli"
                            // (8 chars) becomes 8 chars plus 12 spaces.
                            if (MisafirAdi.Length < Convert.ToInt32(JsonReadFile(CentralListPath, "Misafir Adı Uzunluk") ?? "20"))
                                while (MisafirAdi.Length <
                                       Convert.ToInt32(
                                           JsonReadFile(CentralListPath,
                                               "Misafir Adı Uzunluk") ?? "20"))
                                {
                                    MisafirAdi = MisafirAdi + " ";
                                }

                            // Names longer than the configured width are cut to exactly that
                            // width, so the field always ends up at the configured length.
                            if (MisafirAdi.Length > Convert.ToInt32(
                                JsonReadFile(CentralListPath, "Misafir Adı Uzunluk") ?? "20"))
                                MisafirAdi = MisafirAdi.Substring(0,
                                    Convert.ToInt32(
                                        JsonReadFile(CentralListPath, "Misafir Adı Uzunluk") ?? "20"));
                            // Room numbers are padded only when "Oda Numarası Uzunluk" has a
                            // value. "&" is appended first and then turned into spaces, so with a
                            // width of 4, "12" becomes "12&&" and then "12  ".
                            if (!string.IsNullOrEmpty(JsonReadFile(CentralListPath, "Oda Numarası Uzunluk")))
                                while (OdaNo.Length < Convert.ToInt32(JsonReadFile(CentralListPath, "Oda Numarası Uzunluk") ?? "4"))
                                {
                                    OdaNo = OdaNo + "&";
                                }

                            OdaNo = OdaNo.Replace("&", " ");


                            // Both placeholder styles ([MADI1]/[ODANO] and [GUESTNAME]/[ROOMNO])
                            // are filled in, so either kind of template works. [LNG] and [PSWD]
                            // are not replaced in this branch.
                            CheckInKomutu = CheckInKomutu.Replace("[MADI1]", MisafirAdi);
                            CheckInKomutu = CheckInKomutu.Replace("[ODANO]", OdaNo);
                            CheckInKomutu = CheckInKomutu.Replace("[GUESTNAME]", MisafirAdi).Replace("[ROOMNO]", OdaNo);
                            // Prefixes "K", the first three characters of the padded room number
                            // and a space. A room number shorter than three characters makes
                            // Substring throw, which ends the whole cycle in the outer catch.
                            CheckInKomutu = "K" + OdaNo.Substring(0, 3) + " " + CheckInKomutu;
                            CheckInKomutu = CheckInKomutu + Environment.NewLine;
                            // KarelCheckSum is computed over the command including the trailing
                            // newline, and the result is framed as Msg_STX + command + checksum +
                            // Msg_ETX.
                            CheckInKomutu = Convert.ToChar(Msg_STX) + CheckInKomutu +
                                            KarelCheckSum(CheckInKomutu) + Convert.ToChar(Msg_ETX);
                            SendCmd = CheckInKomutu;
                            SendText(client, SendCmd, null, SP);
                            // Waits half a second after each record before moving on to the next
                            // step.
                            Thread.Sleep(500);
                        }
                        else if (AlcatelSantralAktif == "1")
                        {
                            // Left-pads the room number with spaces to five characters, for
                            // example "101" becomes "  101". The padded value also fills [PSWD].
                            if (OdaNo.Length < 5)
                                while (OdaNo.Length < 5)
                                {
                                    OdaNo = OdaNo.Insert(0, " ");
                                }

                            CheckInKomutu = CheckInKomutu.Replace("[ROOMNO]", OdaNo);
                            // [LNG] is always set to "1" in this branch.
                            CheckInKomutu = CheckInKomutu.Replace("[LNG]", "1");
                            CheckInKomutu = CheckInKomutu.Replace("[PSWD]", OdaNo);
                            if (string.IsNullOrEmpty(MisafirAdi))
                                MisafirAdi = "No Guest Name";

                            MisafirAdi = ConvertTRCharToENChar(MisafirAdi);

                            for (int j = 0; j < arr.Count(); j = j + 1)
                            {
                                if (MisafirAdi.Any(x => x.ToString() == arr[j].ToString()))
                                    MisafirAdi = MisafirAdi.Replace(arr[j].ToString(), "");
                            }

                            MisafirAdi = MisafirAdi.Replace("\\", "");
                            MisafirAdi = MisafirAdi.Replace("/", "");
                            MisafirAdi = MisafirAdi.Replace("'", "");
                            MisafirAdi = MisafirAdi.Replace("\"", "");
                            MisafirAdi = MisafirAdi.Replace("-", "");
                            MisafirAdi = MisafirAdi.Replace(".", "");
                            MisafirAdi = MisafirAdi.Replace("|", "");
                            MisafirAdi = MisafirAdi.Replace("-", "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_STX)), "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_ETX)), "");
                            MisafirAdi = MisafirAdi.Replace("\r", "");
                            MisafirAdi = MisafirAdi.Replace("\n", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");

                            // The guest-name field here is fixed at 20 characters regardless of
                            // the JSON setting: shorter names get trailing spaces and longer names
                            // are truncated.
                            if (MisafirAdi.Length < 20)
                                while (MisafirAdi.Length < 20)
                                {
                                    MisafirAdi = MisafirAdi + " ";
                                }

                            if (MisafirAdi.Length > 20)
                                MisafirAdi = MisafirAdi.Substring(0, 20);

                            CheckInKomutu = CheckInKomutu.Replace("[GUESTNAME]", ConvertTRCharToENChar(MisafirAdi));
                            // The command is only checksummed and sent when KarelSantralAktif is
                            // "0" or blank. It goes through the TCP client only, since the serial
                            // argument is null.
                            if (KarelSantralAktif.Trim() == "0" || KarelSantralAktif.Trim() == "")
                            {
                                var checkSum = CRCBUL(CheckInKomutu);
                                CheckInKomutu = Convert.ToChar(Msg_STX) + CheckInKomutu  + checkSum + Convert.ToChar(Msg_ETX);
                                SendCmd = CheckInKomutu;
                                // Waits two seconds before each send in this branch.
                                Thread.Sleep(2000);
                                SendText(client, SendCmd, null, null);
                            }
                        }

                        // NecSantralAktif is checked independently of the branches above. It fills
                        // the template and sets SendCmd but sends nothing itself.
                        if (NecSantralAktif == "1")
                        {
                            CheckInKomutu = CheckInKomutu.Replace("[ROOMNO]", OdaNo);
                            if (MisafirAdi.Length > 20)
                                MisafirAdi = MisafirAdi.Substring(0, 20);
                            else if (MisafirAdi.Length < 20)
                            {
                                while (MisafirAdi.Length < 20) MisafirAdi = MisafirAdi + " ";
                            }

                            // The 20-character name is split by GetNameAndSurname, and the first
                            // two array elements fill [GUESTNAME] and [GUESTSURNAME].
                            string[] names = Library.AlraLioExtension.GetNameAndSurname(MisafirAdi);
                            CheckInKomutu = CheckInKomutu.Replace("[GUESTNAME]", ConvertTRCharToENChar(names[0]));
                            CheckInKomutu = CheckInKomutu.Replace("[GUESTSURNAME]", ConvertTRCharToENChar(names[1]));
                            SendCmd = CheckInKomutu;
                        }

                        // Ignores the configured template and builds a pipe-separated record from
                        // the reservation id, the room number and a 20-character "LNAME GNAME"
                        // string. CRCBUL of that text is appended, and it is sent only on the
                        // serial port.
                        if (AvayaSantralAktif == "1")
                        {
                            MisafirAdi = lName + " " + gName;
                            MisafirAdi = ConvertTRCharToENChar(MisafirAdi);
                            MisafirAdi = TrTemizle(MisafirAdi);
                            while (MisafirAdi.Length < 20) MisafirAdi = MisafirAdi + " ";
                            if (MisafirAdi.Length > 20) MisafirAdi = MisafirAdi.Substring(0, 20);
                            CheckInKomutu = "GI|G#[KNO]|RN[ODANO]|GSN|GLEA|GN[MADI1]|SF|";
                            CheckInKomutu = CheckInKomutu.Replace("[KNO]", Kno);
                            CheckInKomutu = CheckInKomutu.Replace("[ODANO]", OdaNo);
                            CheckInKomutu = CheckInKomutu.Replace("[MADI1]", MisafirAdi);
                            CheckInKomutu = CheckInKomutu + CRCBUL(CheckInKomutu);
                            AddLog("CheckIn Avaya Cmd: " + CheckInKomutu, txtCInOutIslemleri);
                            SendText(null, CheckInKomutu, null, SP);
                        }

                        // Resets the command and builds two frames per record, using the extension
                        // number instead of the room number.
                        if (threeCxAktif == "1")
                        {

                            CheckInKomutu = "";
                            cmd3 = "";
                            // misafir adı alanı boş olamaz. Bu yüzden bu şekilde kontrol edildi
                            if (string.IsNullOrEmpty(MisafirAdi))
                                MisafirAdi = "No Guest Name";

                            MisafirAdi = ConvertTRCharToENChar(MisafirAdi);

                            for (int j = 0; j < arr.Count(); j = j + 1)
                            {
                                if (MisafirAdi.Any(x => x.ToString() == arr[j].ToString()))
                                    MisafirAdi = MisafirAdi.Replace(arr[j].ToString(), "");
                            }

                            MisafirAdi = MisafirAdi.Replace("\\", "");
                            MisafirAdi = MisafirAdi.Replace("/", "");
                            MisafirAdi = MisafirAdi.Replace("'", "");
                            MisafirAdi = MisafirAdi.Replace("\"", "");
                            MisafirAdi = MisafirAdi.Replace("-", "");
                            MisafirAdi = MisafirAdi.Replace(".", "");
                            MisafirAdi = MisafirAdi.Replace("|", "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_STX)), "");
                            MisafirAdi = MisafirAdi.Replace(Convert.ToString(Convert.ToChar(Msg_ETX)), "");
                            MisafirAdi = MisafirAdi.Replace("\r", "");
                            MisafirAdi = MisafirAdi.Replace("\n", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            MisafirAdi = MisafirAdi.Replace("\t", "");
                            if (threeCxAktif == "1")
                            {
                                if (MisafirAdi.Length > 20)
                                    MisafirAdi = MisafirAdi.Substring(0, 20);

                                MisafirAdi = TrTemizle(MisafirAdi);

                                // After truncation to 20 and TrTemizle, the name is padded to 21
                                // characters. The extension is left-padded to 5 characters, so
                                // "12" becomes "   12".
                                if (MisafirAdi.Length < 21)
                                    while (MisafirAdi.Length < 21)
                                    {
                                        MisafirAdi = MisafirAdi + " ";
                                    }

                                if (DahiliNo.Length < 5)
                                    while (DahiliNo.Length < 5)
                                    {
                                        DahiliNo = " " + DahiliNo;
                                    }

                                // Each frame is preceded by a single \x05 byte. The CHK1 frame
                                // carries only the extension, and the NAM1 frame carries the
                                // 21-character name followed directly by the 5-character
                                // extension.
                                SendText(client, "\x05", null, null);

                                cmd3 = Convert.ToChar(Msg_STX) + "CHK1" + " " + DahiliNo + Convert.ToChar(Msg_ETX);
                                AddLog(cmd3, txtLogs);
                                SendText(client, cmd3, null, null);

                                SendText(client, "\x05", null, null);

                                cmd3 = Convert.ToChar(Msg_STX) + "NAM1" + " " + MisafirAdi + DahiliNo + Convert.ToChar(Msg_ETX);
                                SendText(client, cmd3, null, null);
                                AddLog("Cin komutu: " + cmd3, txtBilgiAkisi);

                                CheckInKomutu = cmd3;
                            }
                        }

                        // Hands the whole response and the row index to Smg.SendCin, which reads
                        // the row itself, then pauses one second.
                        if (SamsungYeniAktif == "1")
                        {
                            Smg.SendCin(job,i);

                            Thread.Sleep(1000);
                        }

                        // Builds a small XML message (command, name, room, pms_id, language fixed
                        // to EN) with XmlDocument and sends its OuterXml on the shared TCP client.
                        if (AlcadIpTvAktif == "1")
                        {
                            XmlDocument xmlAcIptv = new XmlDocument();
                            XmlElement messageA = (XmlElement)xmlAcIptv.AppendChild(xmlAcIptv.CreateElement("message"));
                            messageA.AppendChild(xmlAcIptv.CreateElement("command")).InnerText = "checkin";
                            messageA.AppendChild(xmlAcIptv.CreateElement("name")).InnerText = (TrTemizle(lName + " " + gName).Replace("/","").Replace("\\","").Replace(".","").Replace("'",""));
                            messageA.AppendChild(xmlAcIptv.CreateElement("room")).InnerText = OdaNo;
                            messageA.AppendChild(xmlAcIptv.CreateElement("pms_id")).InnerText = Kno;
                            messageA.AppendChild(xmlAcIptv.CreateElement("language")).InnerText = "EN";

                            var alcadIptvMessage = xmlAcIptv.OuterXml;
                            SendText(client, alcadIptvMessage);

                            AddLog(alcadIptvMessage);
                        }

                        // The list keeps the name and room number as they stand after whichever
                        // branches ran, so padded or sanitised values are what get written back
                        // later.
                        CheckInList.Add(new HOTEL_INTERFACE_CHECKIN()
                        {
                            GUESTNAME = MisafirAdi,
                            HOTELID = HotelId.ToString(),
                            RESID = Kno,
                            ROOMNO = OdaNo,
                            TYPE = "PHONE"
                        });

                        txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "--> " + MisafirAdi + " kişisi checkin yapıldı. Oda no: " + OdaNo + Environment.NewLine;
                        txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "--> CheckIn Komutu: " + CheckInKomutu + Environment.NewLine;
                        // Opens a separate TCP connection for each record and waits at most 3000
                        // ms for it; on timeout it only logs and closes, and the remaining steps
                        // for this record are skipped.
                        if (PlayRoomIpTvAktif == "1")
                        {
                            var tcp = new TcpClient();
                            IAsyncResult result = tcp.BeginConnect("192.168.40.10", 35001, null, null); bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(3000));
                            if (!success)
                            {
                                AddLog("Ip tv bağlantısı sağlanamadı...", txtLogs);
                                tcp.Close();

                            }
                            else
                            {
                                // The gender value "0" maps to Male and anything else to Female;
                                // any non-empty VIPTYPEID becomes "1" and an empty one "0".
                                if (gender.Trim() == "0")
                                { gender = "Male"; }
                                else
                                { gender = "Female"; }

                                if (string.IsNullOrEmpty(viptypeid))
                                {
                                    viptypeid = "0";
                                }
                                else
                                { viptypeid = "1"; }

                                // The message is assembled by string concatenation, so field
                                // values are inserted as they are, without XML escaping. The
                                // language element is the lower-cased NATIONALITY value.
                                var xmlMessageICT = "<message><command>checkin</command><room>" + OdaNo + "</room><pms_id>"
                                    + Kno + "</pms_id><name>" + TrTemizle(lName) + " " + TrTemizle(gName) + "</name><language>"
                                    + nationality.ToLower() + "</language><vip>" + viptypeid + "</vip><country>" + country + "</country><email>"
                                    + email + "</email><mobilephone>" + phone + "</mobilephone><birthdate>" + birthDate + "</birthdate><noadult>true</noadult><parentalcode></parentalcode><groupname>Normal</groupname><gender>" + gender + "</gender></message>";

                                SendText(tcp, xmlMessageICT);
                                AddLog(OdaNo + " nolu oda için Iptv cin komutu gönderildi", txtCInOutIslemleri);
                                // EndConnect completes the asynchronous connect. Failures there or
                                // while closing the stream are swallowed so that tcp.Close still
                                // runs.
                                try
                                {
                                    tcp.EndConnect(result);
                                    tcp.GetStream().Close();
                                }
                                catch { }
                                tcp.Close();

                                // Fills the query template with the extension number and room
                                // number, then puts the escaped gName in [SOYAD] and the escaped
                                // lName in [AD], and issues a GET whose result is not inspected.
                                var icHatServisiUri =
                                    "http://10.12.12.99/yonetim/service/zentator.php?action=cin&exten=[ICHAT]&room=[ODANO]&name=[SOYAD]%20[AD]";
                                icHatServisiUri = icHatServisiUri.Replace("[ICHAT]", DahiliNo);
                                icHatServisiUri = icHatServisiUri.Replace("[ODANO]", OdaNo);
                                icHatServisiUri = icHatServisiUri.Replace("[SOYAD]", Uri.EscapeDataString(gName));
                                icHatServisiUri = icHatServisiUri.Replace("[AD]", Uri.EscapeDataString(lName));
                                var icHatPostResult =
                                    get("", icHatServisiUri);
                            }
                        }
                    }

                    txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "-->CheckIn komutu gönderildi. " + Environment.NewLine;

                    arrint.Clear();

                    string sendResultString = "";

                    // Write-back runs only after every record has been sent. Each row is posted
                    // separately, so one failure does not stop the rest.
                    for (int i = 0; i <= CheckInList.Count() - 1; i++)
                    {
                        try
                        {
                            sendResultString = "";

                            // JsonConvert.ToString turns each value into a quoted, escaped JSON
                            // string literal, so names containing quotes cannot break the Insert
                            // body.
                            var sendResult = @"{
                        ""Action"":""Insert"",
                        ""Object"":""HOTEL_INTERFACE_CHECKIN"",
                        ""Row"":{""RESID"":" + JsonConvert.ToString(CheckInList[i].RESID) + @", ""ROOMNO"": " + JsonConvert.ToString(CheckInList[i].ROOMNO) + @",""GUESTNAME"": " + JsonConvert.ToString(CheckInList[i].GUESTNAME) + @" ,""HOTELID"": " + JsonConvert.ToString(HotelId.ToString()) + @" },
                        ""LoginToken"":""" + loginToken + @"""}";

                            // When a token is present it is replaced with *** before the body is
                            // logged.
                            AddLog("Cin Post Data: " + (string.IsNullOrEmpty(loginToken) ? sendResult : sendResult.Replace(loginToken, "***")), txtLogs);

                            sendResultString = post(sendResult, "", "");

                            AddLog("Rs json: " + sendResultString, txtLogs);

                            JObject sendResultJson = JObject.Parse(sendResultString);
                            // A reply whose Success is false is reported with the guest, room,
                            // reservation id and the service's Message. A missing Success or
                            // unparseable reply throws into the per-row catch instead.
                            if (!(bool)sendResultJson["Success"])
                            {
                                txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "--> " + CheckInList[i].GUESTNAME + " kişisi CheckIn yapılamadı. OdaNo: " + CheckInList[i].ROOMNO + " ResId: " + CheckInList[i].RESID.ToString() + " Nedeni: " + sendResultJson["Message"].ToString() + Environment.NewLine;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Per-row errors are logged and the loop continues with the next row.
                            AddLog(ex.Message, txtLogs);
                        }
                    }

                    AddLog("Cin İşlemi tamamlandı...", txtBilgiAkisi);

                    txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "-->CheckIn Yapıldı" + Environment.NewLine;
                    CheckInList.Clear();

                    // Clears the sending flag once all records have been sent and written back.
                    CheckInGonderiliyor = false;
                    AddLog("CheckIn komutları gönderildi", txtCInOutIslemleri);
                }
                else
                {
                    txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "--> CheckIn komutu gönderilemedi. Nedeni: Bağlantı  başarısız" + Environment.NewLine;
                    CheckInGonderiliyor = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the query or send phase ends the cycle here. Records already
                // sent are not written back, because write-back happens only after the loop
                // completes.
                txtCInOutIslemleri.Text = txtCInOutIslemleri.Text + DateTime.Now.ToString() + "--> Hata. Hata Kodu = " + ex.Message;
                CheckInGonderiliyor = false;
                arrint?.Clear();
            }
        }


        /// <summary>
        /// Timer handler that sends one periodic control frame for the first matching switch type
        /// in a fixed order (LG, Fias, serial, Karel, Samsung, Alcatel); each of those requires
        /// ControlCommandActive to be "1" and returns afterwards.
        /// </summary>
        private void TMACK_Tick(object sender, EventArgs e)
        {
            try
            {
                // The LG control frame "@FFFF" is wrapped in \x02 and \x03 and sent even when
                // client is null, after logging that fact.
                if (LGSantralAktif == "1" && ControlCommandActive == "1")
                { //LG
                    if (client == null)
                        AddLog("client: null", txtBilgiAkisi);
                    SendText(client, "\x02" + "@FFFF" + "\x03");
                    return;
                }
                else if (SantralFiasAktif == "1" && ControlCommandActive == "1")
                {
                    var connected = true;
                    try
                    {
                        // Builds "LA|DA" + six-digit day, month, year + "|TI" + six-digit hours,
                        // minutes, seconds + "|" and writes it as ASCII bytes straight to the
                        // client stream. A null client or a write error is logged, and the handler
                        // returns.
                        var d = DateTime.Now.ToString("ddMMyy");
                        var t = DateTime.Now.ToString("HHmmss");
                        var FACIL = "LA";
                        var cmd = FACIL + "|DA" + d + "|TI" + t + "|";

                        var stream = client.GetStream();
                        var data = new System.Text.ASCIIEncoding().GetBytes("\x02" + cmd + "\x03");
                        stream.Write(data, 0, data.Length);

                        AddLog("Sent: " + cmd, txtBilgiAkisi);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, txtBilgiAkisi);
                        return;
                    }

                    if (connected)
                        return;
                }
                else if (SerialPortAktif == "1" && ControlCommandActive == "1")
                {
                    // The serial and Karel-TCP control frames are the same: Msg_STX, "$FFFF",
                    // Msg_ETX.
                    SendText(null, Convert.ToChar(Msg_STX) + "$" + "FFFF" + Convert.ToChar(Msg_ETX), null, SP);
                    return;
                }
                else if (KarelSantralAktif == "1" && ControlCommandActive == "1")
                {
                    SendText(client, Convert.ToChar(Msg_STX) + "$" + "FFFF" + Convert.ToChar(Msg_ETX));
                    AddLog("Kontrol komutu gönderildi");
                    return;
                }
                else if (SamsungYeniAktif.Trim() == "1" && ControlCommandActive == "1")
                {
                    // The CDR connection and its reader task are started only on the first tick
                    // while _startSamsungCdr is true. Clearing the flag keeps later ticks from
                    // opening more connections or readers.
                    if (_startSamsungCdr)
                    {
                        Smg.TcpClientConnectCdr();
                        Task task = new Task(() => { Smg.ClientOnReadCdr(); });
                        task.Start();
                        _startSamsungCdr = false;
                    }
                    Smg.SendControl();
                    Smg.SendCdr();
                    return;
                }
                else if (AlcatelSantralAktif == "1" && ControlCommandActive == "1")
                {
                    SendText(client, Convert.ToChar(Msg_STX) + "$" + "FFFF" + Convert.ToChar(Msg_ETX));
                    return;
                }

                // Reached only when none of the control branches matched; GetWakeUp then runs when
                // SamsungYeniAktif is exactly "0".
                if (SamsungYeniAktif == "0") 
                    GetWakeUp();
                }
            
            catch (Exception ex)
            {
                AddLog(ex.Message);
            }
        }


        /// <summary>
        /// Writes a message to a TCP client and returns the ASCII text of a single read of up to
        /// 256 bytes. An empty string means there was no client, and null means a serial port was
        /// given, the client was disconnected or an error occurred.
        /// </summary>
        public string SendTextAndRead(TcpClient client = null, byte[] message = null, byte[] buffer = null,
            SerialPort serialPort = null)
        {
            try
            {

                // A serial port argument makes the method return null immediately, before any TCP
                // handling.
                if (serialPort != null)
                {
                    return null;
                }

                if (client == null) return "";
                if (client.Connected)
                    try
                    {
                        NetworkStream mns = client.GetStream();
                        mns.ReadTimeout = int.MaxValue;

                        mns.Write(message, 0, message.Length);

                        byte[] dt = new byte[256];
                        string outS = string.Empty;
                        // Sets a 9-second read timeout. A timeout or other stream error lands in
                        // the inner catch and the method returns null.
                        mns.ReadTimeout = 9000;
                        // A single Read call returns whatever has arrived, up to 256 bytes, so a
                        // longer reply is cut off. A closed connection gives zero bytes and an
                        // empty string.
                        int len = mns.Read(dt, 0, dt.Length);
                        outS = System.Text.Encoding.ASCII.GetString(dt, 0, len);
                        return outS;
                    }
                    catch (Exception ex)
                    {
                    }
                else
                    return null;

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }


    #endregion
}
