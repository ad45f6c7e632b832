/*
 * Moves guest-room data between the hotel's JSON service, reached through post, and a phone switch
 * or other devices, reached through SendText over a TcpClient or SerialPort. GetWakeUp selects
 * pending wake-up rows and hands them to WakeUpGonder, which builds, frames and sends one command
 * per row and then marks that row STATUS 1. RoomStatusUpdate slices room status lines sent by the
 * switch, maps their codes from CentralFields.json to ROOMSTATEID 1 to 7, and updates the matching
 * HOTEL_ROOM. MinibarPost forwards minibar lines to a stored procedure, and SP_DataReceived stores
 * serial input in SerialPortResponseData before running SantralSerialPortIsle on the UI thread.
 * CheckOutGonder sends checkout commands for each queued guest and then deletes the queued rows by
 * RESID, using state shared across these methods such as loginToken, HotelId, the *Aktif flags and
 * the form's log text boxes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.IO.Ports;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Printing;
using System.Net.Http;
using System.Net.WebSockets;
using System.Security.Cryptography;
using AlraLio.Models;

using System.Xml.Serialization;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        //******************************************************************
        public void WakeUpGonder(JObject obj)
        {


            // Any exception, such as a missing key in obj or an unparsable WAKEUPDATE, ends the
            // whole loop. Rows after the failing one keep their old STATUS, so the next GetWakeUp
            // call selects them again.
            try
            {
                string cmdWakeUp = "";
                string date = "";
                string wakeUpTime = "";
                string time = "";
                string roomNo = "";

                // The loop reads ResultSets[0] from index 0 to TotalCount-1, so it assumes that
                // the first result set holds every counted row. GetWakeUp asks for pages of up to
                // 9999 rows.
                int TotalCount = Convert.ToInt32(obj["TotalCount"]);
                if (TotalCount != 0)
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp komutu gönderiliyor. " + Environment.NewLine;
                }

                #region  ınside for

                for (int i = 0; i <= TotalCount - 1; i++)
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp durumu:" + obj["ResultSets"][0][i]["STATUS"].ToString() + Environment.NewLine;
                    if(obj["ResultSets"][0][i]["STATUS"].ToString() == "2")
                    {
                        cmdWakeUp = "N[ROOMNO] 0000000000          1          03       0. [WAKEUPTIME]  ";
                    }
                    else
                    {
                        cmdWakeUp = "N[ROOMNO] 0000000000          1          03       0. [WAKEUPTIME]  ";
                    }
                    // This is the template that is actually filled in. When KarelSantralAktif is
                    // "1", a shorter space-separated form with the same four placeholders is used
                    // instead.
                    cmdWakeUp = "P[ROOMNO]W  P [DATE][TIME]     [WAKEUPTIME] ";
                    if (KarelSantralAktif == "1")
                        cmdWakeUp = "G [ROOMNO] [DATE] [TIME] [WAKEUPTIME]";
                    roomNo = obj["ResultSets"][0][i]["ROOMNO"].ToString();
                    // The date is parsed from WAKEUPDATE, but the time is cut from fixed positions
                    // 11 to 15. That assumes a text shape like yyyy-MM-ddTHH:mm:ss: "07:30" there
                    // becomes "0730" once the colon is removed.
                    DateTime tarih = DateTime.Parse(obj["ResultSets"][0][i]["WAKEUPDATE"].ToString());
                    string WAKEUPDATE = obj["ResultSets"][0][i]["WAKEUPDATE"].ToString();
                    // InvariantCulture keeps the separator a "/" whatever the machine's culture,
                    // giving dd/MM/yy.
                    date = tarih.ToString("dd/MM/yy", CultureInfo.InvariantCulture);
                    // time and wakeUpTime hold the same value, so [TIME] and [WAKEUPTIME] both
                    // receive the HHmm taken from WAKEUPDATE.
                    time = WAKEUPDATE.Substring(11, 5);
                    wakeUpTime = WAKEUPDATE.Substring(11, 5);
                    time = time.Replace(":", "");
                    wakeUpTime = wakeUpTime.Replace(":", "");
                    cmdWakeUp = cmdWakeUp.Replace("[ROOMNO]", roomNo);
                    cmdWakeUp = cmdWakeUp.Replace("[DATE]", date);
                    cmdWakeUp = cmdWakeUp.Replace("[TIME]", time);
                    cmdWakeUp = cmdWakeUp.Replace("[WAKEUPTIME]", wakeUpTime);
                    // The frame is STX + payload + CRCBUL(payload) + ETX. The checksum is computed
                    // on the filled-in payload only, not on the framing bytes.
                    cmdWakeUp = '\u0002' + cmdWakeUp + CRCBUL(cmdWakeUp) + '\u0003';
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp komutu: " + cmdWakeUp + Environment.NewLine;
                    // An unframed "H" line is sent before the wake-up frame, with roomNo in both
                    // of its placeholders. The 2-second pause after it and the 1-second pause
                    // after the frame block the calling thread for about three seconds per row.
                    SendText(client, "H[GPIN] [ODANO]".Replace("[GPIN]", roomNo).Replace("[ODANO]", roomNo));
                    Thread.Sleep(2000);
                    SendText(client, cmdWakeUp);
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp komutu gönderildi. " + cmdWakeUp + Environment.NewLine;
                    Thread.Sleep(1000);
                    // Setting STATUS to 1 takes the row out of GetWakeUp's selection, which covers
                    // only 0 and 2. The update is posted after sending, without waiting for any
                    // reply from the switch.
                    string POSTWakeup = post("{\r\n" +
                        "                        \"Action\":\"Update\",\r\n" +
                        "                        \"Object\":\"HOTEL_WAKEUPCALL\",\r\n" +
                        "                        \"Row\":{\"ID\":\"" + obj["ResultSets"][0][i]["ID"].ToString() + "\" ,\"HOTELID\": \"" + HotelId.ToString() + "\",\"STATUS\": \"1\" },\r\n" +
                        "                        \"LoginToken\":\"" + loginToken + "\"}");
                    // If the reply is not JSON or has no Success value, parsing or the bool cast
                    // throws, and the catch below stops all remaining rows.
                    JObject objPostUpdateResultWakeUp = JObject.Parse(POSTWakeup);
                    if (!(bool)objPostUpdateResultWakeUp["Success"])
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> " + obj["ResultSets"][0][i]["ID"].ToString() + " Nolu WakeUp id güncellenemedi." + Environment.NewLine;
                    }
                    else
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> " + obj["ResultSets"][0][i]["ID"].ToString() + " Nolu WakeUp id güncellendi." + Environment.NewLine;
                    }
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp gönderildi Oda No: " + obj["ResultSets"][0][i]["ROOMNO"].ToString() + " Date: " + date + "WakeUpTime: " + wakeUpTime + " RESID: " + obj["ResultSets"][0][i]["RESID"].ToString() + Environment.NewLine;
                }
                #endregion

            }
            catch (Exception e)
            {
                // Errors from this method go only to txtBilgiAkisi, not to AddLog.
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> WakeUp hata: " + e.Message + Environment.NewLine;
            }
        }
        /// <summary>
        /// Selects every HOTEL_WAKEUPCALL row of this hotel with STATUS 0 or 2 and passes the
        /// parsed reply to WakeUpGonder. A failed post or an unparsable reply is sent to AddLog
        /// with a null target.
        /// </summary>
        public void GetWakeUp()
        {
            try
            {
                string GET_DataWakeUp = post("{\r\n" +
                "                     \"Action\":\"Select\",\r\n" +
                "                     \"Object\":\"HOTEL_WAKEUPCALL\",\r\n" +
                "                     \"Select\":[\"ID\",\"WAKEUPDATE\",\"ROOMNO\",\"HOTELID\",\"RESID\",\"STATUS\"],\r\n" +
                "                     \"Where\": [{ \"Column\":\"STATUS\", \"Operator\":\"IN\" , \"Value\": [0,2] },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" }],\r\n" +
                "                     \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n" +
                "                     \"TotalCount\": true,\r\n" +
                "                     \"LoginToken\":\"" + loginToken + "\"}");
                JObject objGET_DataWakeUp = JObject.Parse(GET_DataWakeUp);
                WakeUpGonder(objGET_DataWakeUp);
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, null);
            }
        }

        /// <summary>
        /// val is raw text from the switch and may hold several status lines separated by '\n'.
        /// </summary>
        public void RoomStatusUpdate(string val)
        {
            try
            {
                // Null or empty input returns before anything is logged or any setting is read.
                if (string.IsNullOrEmpty(val)) return;
                AddLog("room status", null);
                string centralFieldPath = "\\CentralFields.json";
                string odaNo = "";
                string odaDurumu;
                string odaDurumuId = "1";
                string roomId = "";
                string postResultStrUpdate = "";
                string odaDurumKontrol = "";
                odaDurumKontrol = JsonReadFile(centralFieldPath, "Room Status Kodu");
                // Framing and control bytes are removed before the search and before any
                // fixed-position slicing. The positions configured in CentralFields.json therefore
                // count from the cleaned text, not the raw bytes.
                val = val.Replace("#", "");
                val = val.Replace("\u0005", "");
                val = val.Replace("\u0006", "");
                val = val.Replace("\u0003", "");
                val = val.Replace("\u0002", "");
                val = val.Replace("\u0015", "");                                                 //datadaki tüm ControlChar sil

                // The detection code is searched once in the whole of val. If it is absent, no
                // line is processed and nothing is updated.
                if (!(val.IndexOf(odaDurumKontrol) == -1))
                {
                    AddLog("RoomStatus: ", txtBilgiAkisi);
                    AddLog("RoomStatus: ", txtLogs);
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Santral Room Status Response: " + val + Environment.NewLine;
                    string[] dataList;
                    // Only '\n' splits the lines, so a '\r' at the end of a line stays in partVal.
                    // Empty pieces are skipped.
                    dataList = val.Split('\n');
                    foreach (string valPart in dataList)
                    {

                        if (valPart == null || valPart == "")
                        {
                            continue;
                        }
                        string partVal = valPart;
                        odaDurumuId = "";


                        // Both settings are passed to Substring(start, length), so the "Bitiş"
                        // values act as lengths, not end positions. When a key reads null, the
                        // defaults are start 2, length 4 for the room and start 10, length 1 for
                        // the status. For the cleaned line "AB0101    C" this gives odaNo "0101"
                        // and odaDurumu "C". A line too short for either slice throws, and the
                        // outer catch abandons every remaining line.
                        odaNo = partVal.Substring(Convert.ToInt32(JsonReadFile(centralFieldPath, "Room Status Oda No Başlangıç") ?? "2"), Convert.ToInt32(JsonReadFile(centralFieldPath, "Room Status Oda No Bitiş") ?? "4")).Replace(" ", "");                                   //oda numarasının alınması
                        odaDurumu = partVal.Substring(Convert.ToInt32(JsonReadFile(centralFieldPath, "Room Status Başlangıç") ?? "10"), Convert.ToInt32(JsonReadFile(centralFieldPath, "Room Status Bitiş") ?? "1")).Replace(" ", "");                         //oda durumunu alma
                        AddLog("RoomNo: " + odaNo + " RoomStatus: " + odaDurumu, txtBilgiAkisi);                                                                                                                                                    //oda numarası loga yazma
                        string clean = JsonReadFile(centralFieldPath, "Room Status Temiz Kodu (Clean)");                                                                                                                                            //santralden gelen temizlik kodunun alınması 
                        string dirty = JsonReadFile(centralFieldPath, "Room Status Kirli Kodu (Dirty)");                                                                                                                                             //santralden gelen kirli kodunun alınması 
                        string maintenance = JsonReadFile(centralFieldPath, "Room Status Arızalı Kodu (Maintenance)");                                                                                                                                      //santralden gelen arızalı kodunun alınması 
                        string confirmed = JsonReadFile(centralFieldPath, "Room Status Onaylandı Kodu (Confirmed)");                                                                                                                                            //santralden gelen OnayLandı kodunun alınması 
                        string reserved = JsonReadFile(centralFieldPath, "Room Status Rezerve Kodu (Reserved)");                                                                                                                                         //santralden gelen Rezerve kodunun alınması 
                        string closed = JsonReadFile(centralFieldPath, "Room Status Kapalı Kodu (Closed)");                                                                                                                                                 //santralden gelen Kapalı kodunun alınması 
                        string touched = JsonReadFile(centralFieldPath, "Room Status Kullanılmış Kodu (Touched)");                                                                                                                                               //santralden gelen kullanılmış kodunun alınması 
                        // The seven checks are not exclusive, so a later match overwrites an
                        // earlier one. If clean and touched were both set to "C", the result would
                        // be "7". A code that matches none leaves odaDurumuId empty, and the line
                        // is skipped without any post.
                        if (odaDurumu == clean) { odaDurumuId = "1"; }
                        if (odaDurumu == dirty) { odaDurumuId = "2"; }
                        if (odaDurumu == maintenance) { odaDurumuId = "3"; }
                        if (odaDurumu == confirmed) { odaDurumuId = "4"; }
                        if (odaDurumu == reserved) { odaDurumuId = "5"; }
                        if (odaDurumu == closed) { odaDurumuId = "6"; }
                        if (odaDurumu == touched) { odaDurumuId = "7"; }
                        if (odaDurumuId == "") continue;
                        // The room is looked up by EXTENSION equal to the sliced odaNo, not by
                        // ROOMNO, within this hotel.
                        string getDataRoomId = post("{\r\n" +
                            "             \"Action\":\"Select\",\r\n" +
                            "             \"Object\":\"HOTEL_ROOM\",\r\n" +
                            "             \"Select\":[\"ROOMNO\",\"ID\",\"EXTENSION\",\"HOTELID\"],\r\n" +
                            "             \"Where\": [{ \"Column\":\"EXTENSION\", \"Operator\":\"=\" , \"Value\": \"" + odaNo + "\" },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" }],\r\n" +
                            "             \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n" +
                            "             \"TotalCount\": true,\r\n" +
                            "             \"LoginToken\":\"" + loginToken + "\"}");

                        JObject objGetDataRoomId = JObject.Parse(getDataRoomId);


                        JToken TotalCount = objGetDataRoomId["TotalCount"];
                        // When no room matches, the line is skipped. When several match, only the
                        // first row's ID is updated.
                        if (Convert.ToInt32(TotalCount) == 0) continue;
                        roomId = objGetDataRoomId["ResultSets"][0][0]["ID"].ToString();
                        string postDataRoomStatus = post("{\r\n" +
                            "                \"Action\":\"Update\",\r\n" +
                            "                \"Object\":\"HOTEL_ROOM\",\r\n" +
                            "                \"Row\":{\"ID\":\"" + roomId + "\" ,\"HOTELID\": \"" + HotelId.ToString() + "\",\"ROOMSTATEID\": \"" + odaDurumuId + "\" },\r\n" +
                            "                \"LoginToken\":\"" + loginToken + "\"}");

                        // A reply that is not JSON, or has no Success value, throws here and stops
                        // the remaining lines through the outer catch.
                        JObject objPostUpdateResultSetsRoomSetStatus = JObject.Parse(postDataRoomStatus);
                        if (!(bool)objPostUpdateResultSetsRoomSetStatus["Success"])
                        {
                            txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> " + roomId + " Nolu room id güncellenemedi." + Environment.NewLine;
                        }
                        else
                        {
                            txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> " + roomId + " Nolu room id güncellendi." + Environment.NewLine;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AddLog(ex.Message, null);
            }
        }
        public void MinibarPost(string val)
        {
            #region
            // Trim removes STX, ETX, CR and LF only at the two ends. If nothing is left, val[0]
            // throws, and this method has no catch of its own, so the exception reaches the
            // caller.
            val = val.Trim('\u0002', '\u0003', '\r', '\n');
            // When val starts with "B" and KarelSantralAktif is "1", each '\n'-separated piece is
            // posted as CMD with the fixed INTERFACE tag. Empty pieces are not skipped in this
            // branch.
            if (val[0].ToString() == "B" && KarelSantralAktif == "1")
            {
                string[] items = val.Split('\n');
                // One JObject is reused for every piece. Each pass reassigns all of its keys, so
                // each post carries only the current item.
                JObject obj = new JObject();
                foreach (var item in items)
                {
                    obj["Action"] = "Execute";
                    obj["Object"] = "SP_INTERFACE_MINIBAR_POST";
                    obj["LoginToken"] = loginToken;
                    JObject parObj = new JObject();
                    parObj["HOTELID"] = HotelId;
                    parObj["CMD"] = item;
                    parObj["INTERFACE"] = "DS200_MNB";
                    obj["Parameters"] = parObj;
                    string postresult = post(obj.ToString());
                    AddLog(postresult, txtLogs);
                    // The 100 ms pause spaces the posts apart, so a message with n lines takes at
                    // least n × 100 ms.
                    Thread.Sleep(100);
                }
            }

            // This check is independent of the one above. If both flags are "1" and val starts
            // with "B" and contains "mini-bar", each line is posted twice, once per INTERFACE tag.
            if (LGSantralAktif == "1" && val.Contains("mini-bar"))
            {
                string[] items = val.Split('\n');
                JObject obj = new JObject();
                foreach (var item in items)
                {
                    var _data = item.Replace("\n", "");
                    // Unlike the first branch, this one skips empty lines and logs each item to
                    // txtBilgiAkisi before posting it.
                    if (string.IsNullOrEmpty(_data))
                        continue;

                    AddLog("item::: " + _data, txtBilgiAkisi);

                    obj["Action"] = "Execute";
                    obj["Object"] = "SP_INTERFACE_MINIBAR_POST";
                    obj["LoginToken"] = loginToken;
                    JObject parObj = new JObject();
                    parObj["HOTELID"] = HotelId;
                    parObj["CMD"] = _data;
                    parObj["INTERFACE"] = "LG";
                    obj["Parameters"] = parObj;
                    string postresult = post(obj.ToString());
                    AddLog(postresult, txtLogs);
                    Thread.Sleep(100);
                }
            }
            #endregion
        }
        public void CentralPost(string val)
        {

        }
        /// <summary>
        /// Copies the whole txtBilgiAkisi log to the clipboard. An empty log makes
        /// Clipboard.SetText throw, and that exception is not caught here.
        /// </summary>
        private void bilgiAkışıKopyalaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtBilgiAkisi.Text);
            MessageBox.Show("Hafızaya Kopyalandı!");
        }
        /// <summary>
        /// SerialPort raises DataReceived on a worker thread, so writes to form controls inside
        /// this handler go through Invoke.
        /// </summary>
        private void SP_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                {
                }));
                Invoke(new MethodInvoker(() =>
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->  Run Method:  DataReceivedHandler " + Environment.NewLine;
                }));

                SerialPort sp = (SerialPort)sender;
                // ReadLine waits up to 60 seconds for the port's NewLine sequence. A timeout
                // throws TimeoutException, which the catch logs through the UI thread.
                sp.ReadTimeout = 60000;
                var indata = sp.ReadLine(); // sp.ReadExisting() data tam gelmiyor olabilir
                int dataLenght = sp.BytesToRead;
                // SOH, NUL bytes and line breaks are removed, so SantralSerialPortIsle receives a
                // single-line string.
                indata = indata.Replace("\x01", "");
                indata = indata.Replace("\0", "");
                indata = indata.Replace("\r\n", "");
                indata = indata.Replace(Environment.NewLine, "");
                // SerialPortResponseData is the handoff between the two threads. It is written
                // here on the port's thread, and then Invoke runs SantralSerialPortIsle on the UI
                // thread and blocks until that call returns.
                SerialPortResponseData = indata;
                AddLog("indata: " + indata, txtBilgiAkisi);
                this.Invoke(new EventHandler(SantralSerialPortIsle));
            }
            catch (Exception ex)
            {

                Invoke(new MethodInvoker(() =>
                {
                    AddLog("Hata Lütfen Bildiriniz" + ex.Message, txtBilgiAkisi);
                }));
            }
        }
        /// <summary>
        /// Loops without end on the calling thread, overwriting SerialPortResponseData with each
        /// ReadExisting result, including empty strings. It never returns.
        /// </summary>
        public void SerialPortIsleTest(SerialPort sender)
        {
            SerialPort sp = sender;
            while (true)
            {
                string indata = sp.ReadExisting();
                SerialPortResponseData = indata;
            }
        }
        private void resetLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears both log boxes. txtLogs is left unchanged.
            txtBilgiAkisi.Text = "";
            txtCInOutIslemleri.Text = "";
        }



        /// <summary>
        /// Both the client and the serialPort are passed on to SendText. Either may be null,
        /// depending on which device path is configured.
        /// </summary>
        private void CheckOutGonder(TcpClient client = null, SerialPort serialPort = null)
        {
            try
            {
                // These digits 0 to 9 are stripped from guest names further down.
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
                txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut komutu gönderiliyor... " + Environment.NewLine;
                string checkOutdataPost = post("{\r\n" +
                "                \"Action\":\"Select\",\r\n" +
                "                \"Object\":\"QA_HOTEL_INTERFACE_CHECKOUT\",\r\n" +
                "                \"Select\":[\"ROOMNO\",\"GUESTNAME\",\"EXTENSION\",\"RESID\"],\r\n" +
                "                \"Where\": [{ \"Column\":\"TYPE\", \"Operator\":\"=\" , \"Value\": \"PHONE\" },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" }],\r\n" +
                "                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n" +
                "                \"TotalCount\": true,\r\n" +
                "                \"LoginToken\":\"" + loginToken + "\"}");

                // The reply counts as failed when it is "401", contains "not found" or
                // "LoginToken", or is not wrapped in braces. In that case the same request is
                // built and sent once more, reading loginToken again, and the second reply is
                // parsed without being checked.
                bool isLoginTokenFail = checkOutdataPost == "401" || checkOutdataPost.Contains("not found") || checkOutdataPost.Contains("LoginToken") || !(checkOutdataPost.StartsWith("{") && checkOutdataPost.EndsWith("}")) || checkOutdataPost == "LoginToken is invalid";
                if (isLoginTokenFail)
                {
                    checkOutdataPost = post("{\r\n" +
                    "                \"Action\":\"Select\",\r\n" +
                    "                \"Object\":\"QA_HOTEL_INTERFACE_CHECKOUT\",\r\n" +
                    "                \"Select\":[\"ROOMNO\",\"GUESTNAME\",\"EXTENSION\",\"RESID\"],\r\n" +
                    "                \"Where\": [{ \"Column\":\"TYPE\", \"Operator\":\"=\" , \"Value\": \"PHONE\" },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" }],\r\n" +
                    "                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n" +
                    "                \"TotalCount\": true,\r\n" +
                    "                \"LoginToken\":\"" + loginToken + "\"}");
                    Thread.Sleep(1000);
                }//checkout tablosundan çekme

                JObject objGetCheckOutData = JObject.Parse(checkOutdataPost);
                JToken TotalCount = objGetCheckOutData["TotalCount"];
                // With no queued rows, only a log line is written, and CheckOutGonderiliyor is
                // left as it was.
                if (Convert.ToInt32(TotalCount.ToString()) == 0)
                {
                    txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut yapılacak kayıt bulunamadı." + Environment.NewLine;
                }
                else
                {
                    // CheckOutGonderiliyor stays true while the rows are sent. It is reset at the
                    // end, or in the outer catch if something throws.
                    CheckOutGonderiliyor = true;

                    JArray jsonArray = (JArray)objGetCheckOutData["ResultSets"][0];
                    List<HOTEL_INTERFACE_CHECKIN> hotel_interface_checkIns = new List<HOTEL_INTERFACE_CHECKIN>();
                    int count = jsonArray.Count();
                    CheckOutKomutu = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Cout Komutu", "A [ODANO] [MADI1][LNG]    [PSWD] 4     9.00      0");
                    hotel_interface_checkIns.Clear();
                    string resetIds = "";
                    for (int i = 0; i <= count - 1; i++)
                    {
                        // The template is reloaded for every row because the previous row's
                        // substitutions and framing overwrite CheckOutKomutu.
                        CheckOutKomutu = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Cout Komutu", "A [ODANO] [MADI1][LNG]    [PSWD] 4     9.00      0");

                        // OdaNo, MisafirAdi, DahiliNo and Kno are form-level fields. Each row
                        // overwrites them, so after the loop they hold the last row's values.
                        OdaNo = objGetCheckOutData["ResultSets"][0][i]["ROOMNO"].ToString();
                        MisafirAdi = objGetCheckOutData["ResultSets"][0][i]["GUESTNAME"].ToString();
                        DahiliNo = objGetCheckOutData["ResultSets"][0][i]["EXTENSION"].ToString();
                        Kno = objGetCheckOutData["ResultSets"][0][i]["RESID"].ToString();
                        // When GrandStreamAktif is "1", everything below for the row is skipped:
                        // sending, logging and the addition to hotel_interface_checkIns. The
                        // delete call then runs with an empty IDS list.
                        if (GrandStreamAktif == "1")
                        {
                        }
                        else
                        {
                            if (KarelSantralAktif == "1" || SerialPortAktif == "1")
                            {
                                // The name is made to fit a fixed 20-character field. An empty
                                // name gets a placeholder, Turkish letters are converted, digits,
                                // punctuation and control characters are removed, and the result
                                // is padded or cut to length. For example, "AB-C 12" becomes "ABC"
                                // followed by 17 spaces.
                                if (string.IsNullOrEmpty(MisafirAdi))
                                {
                                    MisafirAdi = "No Guest Name";
                                }

                                MisafirAdi = ConvertTRCharToENChar(MisafirAdi);
                                for (int t = 0; t < arr.Count(); t++)
                                {
                                    if (MisafirAdi.Any(x => x.ToString() == arr[t].ToString()))
                                    {
                                        MisafirAdi = MisafirAdi.Replace(arr[t].ToString(), "");
                                    }
                                }
                                MisafirAdi = MisafirAdi.Replace("\\", "");
                                MisafirAdi = MisafirAdi.Replace("/", "");
                                MisafirAdi = MisafirAdi.Replace("'", "");
                                MisafirAdi = MisafirAdi.Replace("\"", "");
                                MisafirAdi = MisafirAdi.Replace("-", "");
                                MisafirAdi = MisafirAdi.Replace(".", "");
                                MisafirAdi = MisafirAdi.Replace("|", "");
                                MisafirAdi = MisafirAdi.Replace("\x02", "");
                                MisafirAdi = MisafirAdi.Replace("\x03", "");
                                MisafirAdi = MisafirAdi.Replace("\r", "");
                                MisafirAdi = MisafirAdi.Replace("\n", "");
                                MisafirAdi = MisafirAdi.Replace("\t", "");
                                MisafirAdi = MisafirAdi.Replace("\t", "");
                                MisafirAdi = MisafirAdi.Replace("\t", "");
                                if (MisafirAdi.Length < 20)
                                {
                                    while (MisafirAdi.Length < 20)
                                    {
                                        MisafirAdi = MisafirAdi + " ";
                                    }
                                }
                                if (MisafirAdi.Length > 20)
                                {
                                    MisafirAdi = MisafirAdi.Substring(0, 20);
                                }

                                // When "Oda Numarası Uzunluk" is set, OdaNo is right-padded with
                                // '&' to that length, and every '&' is then turned into a space.
                                // With length 4, "12" becomes "12  ".
                                if (!string.IsNullOrEmpty(JsonReadFile("\\CentralFields.json", "Oda Numarası Uzunluk"))) while (OdaNo.Length < Convert.ToInt32(JsonReadFile("\\CentralFields.json", "Oda Numarası Uzunluk") ?? "4")) { OdaNo = OdaNo + "&"; }
                                OdaNo = OdaNo.Replace("&", " ");
                                CheckOutKomutu = CheckOutKomutu.Replace("[MADI1]", MisafirAdi);
                                CheckOutKomutu = CheckOutKomutu.Replace("[ODANO]", OdaNo);
                                // The command is prefixed with "K", the first three characters of
                                // the padded OdaNo and a space, and CRLF is appended before the
                                // checksum, so the checksum covers the CRLF. For example, "1205"
                                // gives "K120 " + template. An OdaNo shorter than three characters
                                // makes Substring throw, which ends the loop and skips the delete
                                // step.
                                CheckOutKomutu = ("K" + OdaNo.Substring(0, 3) + (" " + CheckOutKomutu));
                                CheckOutKomutu += "\r\n";
                                AddLog("count cmd: " + CheckOutKomutu, txtCInOutIslemleri);
                                // This path frames with KarelCheckSum, while the others use
                                // CRCBUL.
                                CheckOutKomutu = '\u0002' + CheckOutKomutu + KarelCheckSum(CheckOutKomutu) + '\u0003';
                                SendCmd = CheckOutKomutu;
                                AddLog("count cmd checkSum: " + SendCmd, txtCInOutIslemleri);
                                // A missing serial port is only logged. SendText is still called
                                // with the null port.
                                if (SerialPortAktif == "1" && serialPort == null)
                                    AddLog("SerialPort Null", txtBilgiAkisi);
                                SendText(client, SendCmd, serialPort: serialPort);
                            }
                            else if (AlcatelSantralAktif == "1")
                            {
                                // This branch left-pads OdaNo with spaces to five characters, so
                                // "12" becomes "   12", and then fills the [ROOMNO] placeholder.
                                // The template read from the ini must use [ROOMNO] for the room to
                                // appear in the command.
                                if (OdaNo.Length < 5)
                                {
                                    if (OdaNo.Length < 5)
                                    {
                                        while (OdaNo.Length < 5)
                                        {
                                            OdaNo = OdaNo.Insert(0, " ");
                                        }
                                    }
                                }
                                CheckOutKomutu = CheckOutKomutu.Replace("[ROOMNO]", OdaNo);
                                var crc = CRCBUL(CheckOutKomutu);
                                CheckOutKomutu = '\u0002' + CheckOutKomutu + crc + '\u0003';

                                txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut komutu gönderiliyor... " + Environment.NewLine;
                                txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut Komutu: " + CheckOutKomutu + Environment.NewLine;
                                SendCmd = CheckOutKomutu;
                                SendText(client, SendCmd, serialPort: serialPort);
                            }
                            if (NecSantralAktif == "1")
                            {
                                CheckOutKomutu = CheckOutKomutu.Replace("123", OdaNo);
                            }
                            // This path fills [KNO] and [ODANO] and appends CRCBUL without
                            // STX/ETX. It sends through the serial port only, passing a null
                            // client.
                            if (AvayaSantralAktif == "1")
                            {
                                CheckOutKomutu = CheckOutKomutu.Replace("[KNO]", Kno);
                                CheckOutKomutu = CheckOutKomutu.Replace("[ODANO]", OdaNo);
                                CheckOutKomutu += CRCBUL(CheckOutKomutu);
                                AddLog("Cout Avaya Cmd: " + CheckOutKomutu, txtCInOutIslemleri);
                                SendText(null, CheckOutKomutu, serialPort: serialPort);
                            }



                            txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut komutu: " + SendCmd + Environment.NewLine;

                            CheckOutGonderiliyor = true;
                            // CmdDelayTime is converted for every row. A value that is not numeric
                            // throws into the outer catch.
                            Thread.Sleep(Convert.ToInt32(CmdDelayTime));

                            // On a TCP client with threeCxAktif set, an ENQ byte is sent on its
                            // own, followed by a framed "CHK0 " command. That command carries
                            // DahiliNo, taken from EXTENSION and right-padded to five characters:
                            // "201" becomes "201  ".
                            if (client != null && threeCxAktif == "1")
                            {
                                CheckOutKomutu = "";
                                while (DahiliNo.Length < 5) DahiliNo += " ";
                                string cancel = "";
                                SendText(client, '\u0005'.ToString());
                                cancel = '\u0002' + "CHK0 " + DahiliNo + '\u0003';
                                SendText(client, cancel);
                            }
                            if (SamsungYeniAktif == "1")
                            {
                                // Smg.SendCout receives the whole parsed reply and the current row
                                // index. The 1-second pause follows it.
                                Smg.SendCout(objGetCheckOutData, i);
                                Thread.Sleep(1000);
                            }

                            // The XML checkout message is sent unframed over the same client used
                            // for the switch.
                            if (AlcadIpTvAktif == "1")
                            {
                                string release = "";
                                release = "<?xml version=\"1.0\"?>\r\n" +
                                            "                            <message>\r\n" +
                                            "                                <command>checkout</command>\r\n" +
                                            "                                <room>" + OdaNo + "</room>\r\n" +
                                            "                                <pms_id>" + Kno + "</pms_id>\r\n" +
                                            "                            </message> ";
                                SendText(client, release);
                            }
                            // Every row that reaches this point is queued for deletion by its
                            // RESID. MisafirAdi is cleaned and padded only on the serial path;
                            // otherwise it is the raw GUESTNAME.
                            hotel_interface_checkIns.Add(new HOTEL_INTERFACE_CHECKIN
                            {
                                GUESTNAME = MisafirAdi,
                                HOTELID = HotelId.ToString(),
                                RESID = Kno,
                                ROOMNO = OdaNo,
                                TYPE = "PHONE"
                            });
                            txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> " + MisafirAdi + " kişisi checkout yapıldı. Oda no: " + OdaNo + Environment.NewLine;
                            // A separate TcpClient is opened for each row with a 3-second connect
                            // timeout. It is closed whether or not the connection succeeded, and
                            // errors during close are swallowed.
                            if (PlayRoomIpTvAktif == "1")
                            {
                                TcpClient playRoomClient = new TcpClient();
                                var result = playRoomClient.BeginConnect("192.168.40.10", 35001, null, null);
                                var success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(3000));
                                if (!success)
                                {
                                    AddLog("Ip tv bağlantısı sağlanamadı...", txtLogs);
                                }
                                else
                                {
                                    string cmd = "<message><command>checkout</command><room>" + OdaNo + "</room><pms_id>" + Kno + "</pms_id></message>";
                                    SendText(playRoomClient, cmd);
                                }
                                try
                                {
                                    if (success)
                                        playRoomClient.EndConnect(result);
                                    playRoomClient.GetStream().Close();
                                }
                                catch { }
                                playRoomClient.Close();
                            }
                            Thread.Sleep(1000);
                        }
                    }

                    txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut komutları gönderildi. " + Environment.NewLine;
                    // Joins the collected RESIDs with commas and no trailing comma, so 11, 12 and
                    // 13 give "11,12,13".
                    for (int a = 0; a <= hotel_interface_checkIns.Count() - 1; a++)
                    {
                        if (a == hotel_interface_checkIns.Count() - 1)
                        {
                            resetIds += hotel_interface_checkIns[a].RESID;
                        }
                        else
                            resetIds += hotel_interface_checkIns[a].RESID + ",";
                    }
                    try
                    {
                        // The queued rows are deleted only after every row has been sent. If an
                        // exception ends the loop early, nothing is deleted, and all rows are
                        // offered again on the next call.
                        var POSTdataReset = post("{\r\n" +
                        "                    \"Action\":\"Execute\",\r\n" +
                        "                    \"Object\":\"SP_EASYPMS_DELETE_HOTEL_INTERFACE_CHECKIN\",                                                                                                                      \r\n" +
                        "                    \"Parameters\": { \"HOTELID\": \"" + HotelId.ToString() + "\", \"IDS\": \"" + resetIds + "\" }, \r\n" +
                        "                    \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n" +
                        "                    \"LoginToken\":\"" + loginToken + "\"}");
                        // The reply is expected to be a JSON array. A reply that is an object or
                        // an error text throws here and is only logged, and the flag reset below
                        // still runs.
                        JArray POSTdataGetResetArr = JArray.Parse(POSTdataReset);
                        if (POSTdataGetResetArr != null && POSTdataGetResetArr.Count() > 0 && objGetCheckOutData["ResultSets"][0].Count() > 0)
                        {
                            AddLog("Rs:SP_EASYPMS_DELETE_HOTEL_INTERFACE_CHECKIN-> " + POSTdataGetResetArr[0][0]["MESSAGE"].ToString(), txtBilgiAkisi);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, null);
                    }

                    hotel_interface_checkIns.Clear();
                    CheckOutGonderiliyor = false;
                    AddLog("CheckOut gönderimi tamamlandı", txtCInOutIslemleri);
                }
            }
            catch (Exception ex)
            {
                // The outer catch writes no trailing newline. It clears CheckOutGonderiliyor so
                // that a failed run does not leave it set.
                txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> Hata. Hata Kodu = " + ex.Message;
                CheckOutGonderiliyor = false;
            }

        }
    }
}
