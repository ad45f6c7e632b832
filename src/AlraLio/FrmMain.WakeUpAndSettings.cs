/*
 * Links a hotel web service with a phone exchange. It polls the service for today's wake-up calls,
 * sends each one as a framed, checksummed command over serial or TCP, and marks sent rows as done.
 * It passes cleaned exchange messages to a server procedure and returns that procedure's reply. It
 * reads settings from a local Parameters.json, or from the server when that file is missing, and
 * scans a local .mdb call table through OLE DB once a minute. Server calls go through post with
 * the shared loginToken, and a reply that looks like an expired session causes one login and one
 * retry.
 */
using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using AlraLio.Library;
using AlraLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        #region Methods

        /// <summary>
        /// Both transports are optional. A row counts as sent when its command goes out on at least
        /// one open port or connected client, and only sent rows are marked done on the server. If
        /// neither transport is usable, the method still queries and logs but updates nothing.
        /// </summary>
        public void SendWakeUp(TcpClient tcp = null, System.IO.Ports.SerialPort SP = null)
        {
            // Asks for this hotel's wake-up rows dated today (local date as yyyy-MM-dd) with
            // STATUS 2 or 999, up to 9999 rows in one page.
            string rd = post("{\r\n                     \"Action\":\"Select\",\r\n                     \"Object\":\"QA_HOTEL_WAKEUPCALL\",\r\n                     \"Select\":[\"ID\",\"ROOMNO\",\"WAKEUPDATE\",\"WAKEUPTIME\",\"RESID\",\"STATUS\"],\r\n                     \"Where\": [{ \"Column\":\"STATUS\", \"Operator\":\"IN\" , \"Value\": [2,999] },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" },{ \"Column\":\"WAKEUPDATE\", \"Operator\":\"=\" , \"Value\": \"" + DateTime.Now.ToString("yyyy-MM-dd") + "\" }],\r\n                     \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                     \"TotalCount\": true,\r\n                     \"LoginToken\":\"" + loginToken + "\"}", "", "");

            // Treats the reply as an expired session when it is "401", mentions "not found" or
            // "LoginToken", or is not wrapped in braces. An otherwise valid object whose text
            // contains those words also counts as a failure.
            bool isLoginTokenFail = rd == "401" || rd.Contains("not found") || rd.Contains("LoginToken") || !(rd.StartsWith("{") && rd.EndsWith("}")) || rd == "LoginToken is invalid";

            if (isLoginTokenFail)
            {
                login(HotelId, _User, _Password, null);

                Thread.Sleep(1000);
                // The request is rebuilt after login so it carries the current loginToken. This
                // reply is not checked again, so if it is not JSON, JObject.Parse below throws out
                // of this method.
                rd = post("{\r\n                     \"Action\":\"Select\",\r\n                     \"Object\":\"QA_HOTEL_WAKEUPCALL\",\r\n                     \"Select\":[\"ID\",\"ROOMNO\",\"WAKEUPDATE\",\"WAKEUPTIME\",\"RESID\",\"STATUS\"],\r\n                     \"Where\": [{ \"Column\":\"STATUS\", \"Operator\":\"IN\" , \"Value\": [2,999] },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" },{ \"Column\":\"WAKEUPDATE\", \"Operator\":\"=\" , \"Value\": \"" + DateTime.Now.ToString("yyyy-MM-dd") + "\" }],\r\n                     \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                     \"TotalCount\": true,\r\n                     \"LoginToken\":\"" + loginToken + "\"}", "", "");

            }
            JObject jsonObj = JObject.Parse(rd);

            JToken token = jsonObj["TotalCount"];

            // A missing TotalCount concatenates to an empty string, which maps to "0", so it reads
            // as no rows.
            if ((Convert.ToInt32(token + "" == "" ? "0" : token + "") == 0))
            {
                AddLog("WakeUp yapılacak kayıt bulunamadı. Hotel Code:" + HotelId, txtBilgiAkisi);
            }
            else
            {
                // Sets the form's CheckInGonderiliyor flag before any row is sent.
                CheckInGonderiliyor = true;
                JArray jAr = (JArray)jsonObj["ResultSets"][0];

                int c = jAr.Count();
                string dt = "";

                try
                {
                    for (int x = 0; x < c; x++)
                    {
                        try
                        {
                            // Failures in this row, such as a room number shorter than 3
                            // characters or a time shorter than 5, throw from Substring, are
                            // logged by the catch below, and the loop moves on to the next row.
                            var roomno = jsonObj["ResultSets"][0][x]["ROOMNO"].ToString();
                            // The "/" in the format is the culture's date separator, so a culture
                            // that uses dots yields dots; the Replace turns them back into
                            // slashes. The value is used only in the log line.
                            dt = Convert.ToDateTime(jsonObj["ResultSets"][0][x]["WAKEUPDATE"].ToString()).ToString("dd/MM/yy").Replace(".", "/");
                            var saat = jsonObj["ResultSets"][0][x]["WAKEUPTIME"].ToString();
                            var cmd = "";

                            // Example: room "1205" at "07:30:00" gives "K120 G 1205 07:30\r\n".
                            // STATUS 2 turns it into "K120 I 1205 \r\n", and STATUS 1 into "K120 D
                            // 1205 1\r\n".
                            cmd = "K" + roomno.Substring(0, 3) + " G " + roomno + " " + saat.Substring(0, 5) + "\r\n";
                            if (Convert.ToInt32(jsonObj["ResultSets"][0][x]["STATUS"].ToString()) == 999)
                                cmd = "K" + roomno.Substring(0, 3) + " G " + roomno + " " + saat.Substring(0, 5) + "\r\n";
                            else
                                if (Convert.ToInt32(jsonObj["ResultSets"][0][x]["STATUS"].ToString()) == 2)
                                cmd = "K" + roomno.Substring(0, 3) + " I " + roomno + " " + "\r\n";
                            else
                                    if (Convert.ToInt32(jsonObj["ResultSets"][0][x]["STATUS"].ToString()) == 1)
                                cmd = "K" + roomno.Substring(0, 3) + " D " + roomno + " " + "1\r\n";

                            // Wraps the command in STX/ETX and appends the checksum that the
                            // checksum method computes over the unframed command text.
                            cmd = "\x02" + cmd + KarelCheckSum(cmd) + "\x03";
                            AddLog("WakeUpCommand: " + cmd, null);
                            AddLog("WakeUp  Cmd: " + cmd, this.txtBilgiAkisi);
                            bool sent = false;

                            if (SP != null)
                            {
                                if (SP.IsOpen == true)
                                {
                                    AddLog("Serial Port Is Open", null);
                                    // The serial send passes the form's client field together with
                                    // SP. If both SP and tcp are usable, the same command goes out
                                    // once on each.
                                    SendText(client, cmd, null, SP);
                                    AddLog("Wakeup komutu gönderildi", txtBilgiAkisi);
                                    sent = true;
                                }
                            }
                            if (tcp != null)
                            {
                                if (tcp.Connected)
                                {

                                    Thread.Sleep(50);
                                    SendText(tcp, cmd, null, null);
                                    AddLog("Wakeup komutu gönderildi", txtBilgiAkisi);
                                    sent = true;
                                }
                            }

                            // An unsent row keeps its STATUS, so it matches the same query again
                            // on the next call.
                            if (!sent)
                                continue;
                            try
                            {
                                // Setting STATUS to 0 takes the row out of the IN (2,999) filter,
                                // so it is not sent again.
                                var resultbody = post("{\r\n                            \"Action\":\"Update\",\r\n                            \"Object\":\"HOTEL_WAKEUPCALL\",\r\n                            \"Row\":{\"ID\":\"" + jsonObj["ResultSets"][0][x]["ID"].ToString() + "\" ,\"HOTELID\": \"" + HotelId.ToString() + "\",\"STATUS\": \"0\" },\r\n                            \"LoginToken\":\"" + loginToken + "\"}", "", "");

                                JObject responseJsonObj = JObject.Parse(resultbody);

                                // A reply without Success makes the bool cast throw; the catch
                                // below logs it, and the row's sent log line is skipped.
                                if ((bool)responseJsonObj["Success"] != true)
                                {
                                    this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> " + jsonObj["ResultSets"][0][x]["ID"].ToString() + " Nolu WakeUp id güncellenemedi." + Environment.NewLine;
                                }
                                else
                                    this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> " + jsonObj["ResultSets"][0][x]["ID"].ToString() + " Nolu WakeUp id güncellendi." + Environment.NewLine;

                                this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> " + "WakeUp gönderildi Oda No: " + jsonObj["ResultSets"][0][x]["ROOMNO"].ToString() + " Date: " + dt + "WakeUpTime: " + saat + " RESID: " + jsonObj["ResultSets"][0][x]["RESID"].ToString() + Environment.NewLine;

                                System.Threading.Thread.Sleep(100);

                            }
                            catch (Exception ex)
                            {
                                AddLog(ex.Message, txtBilgiAkisi);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddLog("WakeUp Send Error: " + ex.Message, txtLogs);
                        }
                        
                    }

                }catch(Exception) { }
            }
        }

        public void MiniBarProcess(string s)
        {

        }

        /// <summary>
        /// Returns one top-level value of a JSON file next to the executable as a string, or null
        /// when the key is empty, the file is missing, or reading or parsing fails.
        /// </summary>
        public string JsonReadFile(string FileName, string KEYSTR = null)
        {
            try
            {
                // An empty name falls back to Parameters.json, which AppFilePath resolves against
                // the startup folder.
                if (string.IsNullOrEmpty(FileName))
                    FileName = @"\Parameters.json";

                // A key is required; without one nothing is read and null is returned.
                if (string.IsNullOrEmpty(KEYSTR))
                {
                    AddLog("KeyStr null", null);
                    return null;
                }

                // program başlangıç dizininde parameters.json verisi varmı?        
                if (File.Exists(AppFilePath(FileName)))
                {
                    using (StreamReader sr = new StreamReader(AppFilePath(FileName)))
                    {
                        var json = sr.ReadToEnd();
                        var jsonObj = (JObject)JsonConvert.DeserializeObject(json);
                        var value = jsonObj[KEYSTR].Value<string>();

                        return value;
                    }
                }
                else
                {
                    AddLog(FileName + " dosyası tanımlı olmadığı için " + KEYSTR + " parametresi okunamadı...", txtLogs);
                }
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, txtBilgiAkisi);
                return null;
            }
            return null;
        }

        // Windows'taki "\Parameters.json" biçimindeki adı her işletim sisteminde exe'nin yanındaki dosyaya çevirir
        public static string AppFilePath(string FileName)
        {
            // Leading slashes are trimmed so that Path.Combine does not treat the name as rooted
            // and drop the startup folder. Example: "\Parameters.json" becomes StartupPath
            // combined with "Parameters.json".
            return Path.Combine(Application.StartupPath, FileName.TrimStart('\\', '/'));
        }

        /// <summary>
        /// Looks up a setting by KEYSTR. HOTELID, PROGNAME and SECTIONSTR are used only for the
        /// server lookup. Missing or empty values give DEFAULTVALUE, but an exception gives null,
        /// so callers must handle both.
        /// </summary>
        public string ReadExeIni(string HOTELID, string PROGNAME, string SECTIONSTR, string KEYSTR = null, string DEFAULTVALUE = null)
        {
            try
            {
                // program başlangıç dizininde parameters.json verisi varmı?
                if (File.Exists(AppFilePath(@"\Parameters.json")))
                {
                    // When the local file exists it is the only source. An empty or missing value
                    // there returns DEFAULTVALUE without asking the server.
                    var result = JsonReadFile(@"\Parameters.json", KEYSTR);
                    if (string.IsNullOrEmpty(result))
                    {
                        return DEFAULTVALUE;
                    }
                    else
                        return result;
                }
                else
                {
                    AddLog(Application.StartupPath + @"\Parameters.json dosyası bulunamadı. Parametreler web'den okunacak...", txtBilgiAkisi);
                }


                // Reached only when Parameters.json is absent.
                AddLog("GET SP_READHOTELCONFIG " + KEYSTR, null);
                string bdy = post("{\r\n                \"Action\":\"Execute\",\r\n                \"Object\":\"SP_READHOTELCONFIG\",                                                                                                                      \r\n                \"Parameters\": { \"HOTELID\": \"" + HOTELID + "\", \"PROGNAME\": \"" + PROGNAME + "\",  \"SECTIONSTR\": \"" + SECTIONSTR + "\", \"KEYSTR\": \"" + KEYSTR + "\",  \"DEFAULTVALUE\": \"" + DEFAULTVALUE + "\",   \"SELECT\": \"1\" }, \r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n                \"LoginToken\":\"" + loginToken + "\"}", "", "");

                // This procedure answers with a JSON array of result sets, so here anything not
                // wrapped in square brackets counts as an expired session.
                bool isLoginTokenFail = bdy == "401" || bdy.Contains("not found") || bdy.Contains("LoginToken") || !(bdy.StartsWith("[") && bdy.EndsWith("]")) || bdy.Contains("LoginToken is invalid");
                if (isLoginTokenFail)
                {
                    login(HotelId, _User, _Password, null);
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Login olunuyor..." + bdy + Environment.NewLine;

                    // Waits 4 s after login and retries once. The retry request also sends an
                    // empty CURRENTVALUE parameter.
                    Thread.Sleep(4000);

                    bdy = post("{\r\n                \"Action\":\"Execute\",\r\n                \"Object\":\"SP_READHOTELCONFIG\",                                                                                                                      \r\n                \"Parameters\": { \"HOTELID\": \"" + HOTELID + "\", \"PROGNAME\": \"" + PROGNAME + "\",  \"SECTIONSTR\": \"" + SECTIONSTR + "\", \"KEYSTR\": \"" + KEYSTR + "\",  \"DEFAULTVALUE\": \"" + DEFAULTVALUE + "\",  \"CURRENTVALUE\": \"\" ,  \"SELECT\": \"1\" }, \r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n                \"LoginToken\":\"" + loginToken + "\"}", "", "");
                }

                JArray jAr = JArray.Parse(bdy);

                // Reads CURRENTVALUE from the first row of the first result set. An empty set, an
                // empty first set, or an empty or missing value all give DEFAULTVALUE.
                if (jAr != null && jAr.Count() > 0 && jAr[0].Count() > 0)
                {
                    if (jAr[0][0]["CURRENTVALUE"] + "" == "")
                    {
                        return DEFAULTVALUE;
                    }
                    else return jAr[0][0]["CURRENTVALUE"] + "";

                }
                else
                    return DEFAULTVALUE;
            }
            catch (Exception ex)
            {
                this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Parametre okunurken hata ile karşılaşıldı. HotelId:" + HotelId.ToString() + " User: " + _User + " EndPoint Url:  " + ENDPOINTURL + " Lütfen bildiriniz: " + ex.Message + Environment.NewLine;

                return null;
            }
        }

        /// <summary>
        /// Turns one raw message from the exchange into the reply text to send back. The reply is
        /// produced by the server procedure, which receives the cleaned message as its BODY
        /// parameter. Returns null if anything throws.
        /// </summary>
        public string processCommand(string body)
        {
            try
            {
                // Any message containing "PS" anywhere gets the fixed reply string without a
                // server call.
                if (body.Contains("PS") || string.IsNullOrEmpty(body))
                {
                    return "LA|DA200512|TI170501|";
                }

                // Removes STX, ETX, line breaks and every space. Example: "\x02AB C\r\n\x03"
                // becomes "ABC".
                body = body.Replace("\x02", "");
                body = body.Replace("\x03", "");
                body = body.Replace("\n", "").Replace("\r", "").Replace(" ", "");

                AddLog("Body: " + body + "XXXXX", null);

                // JsonConvert.ToString quotes and escapes the message, so quotes or backslashes in
                // it cannot break the request JSON.
                var reqBody = "{\r\n                \"Action\":\"Execute\",\r\n                \"Object\":\"SP_AVAYA_IPPBX\",                                                                                                                      \r\n                \"Parameters\": {\"BODY\": " + JsonConvert.ToString(body) + "}, \r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n                \"LoginToken\":\"" + loginToken + "\"}";

                string bdy = post(reqBody, "", "");

                AddLog("request: " + reqBody, this.txtLogs);
                AddLog("response: " + bdy, this.txtLogs);

                bool isLoginTokenFail = bdy == "401" || bdy.Contains("not found") || bdy.Contains("LoginToken") || !(bdy.StartsWith("[") && bdy.EndsWith("]")) || bdy.Contains("LoginToken is invalid");
                if (isLoginTokenFail)
                {
                    // If login fails, the exchange gets the same fixed reply used for "PS"
                    // messages instead of an error.
                    if (!login(HotelId, _User, _Password, null))
                    {
                        return "LA|DA200512|TI170501|";
                    }

                    Thread.Sleep(4000);
                    bdy = post("{\r\n                    \"Action\":\"Execute\",\r\n                    \"Object\":\"SP_AVAYA_IPPBX\",                                                                                                                      \r\n                    \"Parameters\": {\"BODY\": " + JsonConvert.ToString(body) + "}, \r\n                    \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n                    \"LoginToken\":\"" + loginToken + "\"}", "", "");
                }

                JArray jAr = JArray.Parse(bdy);

                AddLog("SP_AVAYA_IPPBX RS: " + body + "\nSend: " + jAr[0][0]["BODY"].ToString(), this.txtBilgiAkisi);

                // Returns BODY from the first row of the first result set. An empty array throws
                // and ends in the catch, which returns null.
                return jAr[0][0]["BODY"] + "";

            }
            catch (Exception ex)
            {
                this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Komut işlenirken hata ile karşılaşıldı. HotelId:" + HotelId.ToString() + " Lütfen bildiriniz: " + ex.Message + Environment.NewLine;
                return null;
            }
        }

        private string ConvertTRCharToENChar(string text)
        {
            // Decomposes to FormD and drops non-spacing marks, so "Ş", "ç" and "ğ" lose their
            // cedilla or breve, and "İ" loses its combining dot. Dotless "ı" has no decomposition,
            // so it is replaced explicitly. Example: "Işık Çağ" becomes "Isik Cag".
            return string.Join("", text.Normalize(NormalizationForm.FormD).Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).Replace('ı', 'i').Replace('İ', 'I');
        }

        public void StartInterface(IAlraLio Interface)
        {
            Interface.InterfaceRefresh();
        }

        /// <summary>
        /// SerialPort raises this event on a worker thread. ReadLine blocks until the port's
        /// NewLine arrives, and the line is passed to the UI through the shared
        /// SerialPortResponseData field.
        /// </summary>
        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialPort sp = (SerialPort)sender;
                string indata = sp.ReadLine();
                SerialPortResponseData = indata;

                // Invoke is synchronous, so the line has been processed on the UI thread before
                // the ACK byte goes back on the form's SP field, which may not be the sender.
                this.Invoke(new EventHandler(SantralSerialPortIsle));


                // Response ACK
                SendText(null, "\x06", null, SP);


            }
            catch (Exception ex)
            {
                this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Hata Lütfen Bildiriniz : " + ex.Message + Environment.NewLine;
            }

        }

        /// <summary>
        /// Runs on the UI thread. The same line goes first to GorusmeIsle and then to
        /// RoomStatusUpdate.
        /// </summary>
        public void SantralSerialPortIsle(object sender, EventArgs e)
        {
            this.txtBilgiAkisi.Text = this.txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Santral ComPort Response: " + SerialPortResponseData + Environment.NewLine;

            GorusmeIsle(SerialPortResponseData);
            RoomStatusUpdate(SerialPortResponseData);
        }

        /// <summary>
        /// Blocks its thread for as long as it runs: every 60 s it reads this year's call rows that
        /// are not yet marked from a fixed .mdb path and passes each one to GorusmeIsle. It also
        /// sets MdbConnectionText, which TelesisGorusmeUpdate needs, so this method must have
        /// started first.
        /// </summary>
        public void MdbFileConnect()
        {
            try
            {
                MdbConnectionText = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                           "Data Source=C:\\XymphonyClients_2.16\\Xtools.mdb" +
                           ";Persist Security Info=True";

                // Errors inside a pass are logged and the loop continues after the sleep. Only an
                // exception outside the inner try, such as one from the sleep, reaches the outer
                // catch, which logs it, waits 5 s and returns.
                while (true)
                {
                    AddLog("Görüşmeler taranıyor...", txtBilgiAkisi);
                    try
                    {
                        using (OleDbConnection conn = new OleDbConnection(MdbConnectionText))
                        {
                            conn.Open();
                            AddLog("Bağlantı sağlandı", txtBilgiAkisi);

                            // Rows with KNO null or 0 are selected again on every pass until
                            // something sets their KNO, as TelesisGorusmeUpdate does by sqno. The
                            // query is built into the shared sql field.
                            sql = "SELECT * FROM CDATA WHERE (KNO IS NULL OR KNO = 0) AND YEAR(tdate) = " + DateTime.Now.Year.ToString();
                            AddLog("Cmd: " + sql, null);

                            using (OleDbCommand cmd = new OleDbCommand(sql, conn))
                            {
                                AddLog("Run Sql: " + sql, null);

                                string SQNO = "";
                                string CPORT = "";
                                string XDATA = "";
                                string DURATION = "";
                                string RPULSE = "";
                                string CDATA = "";
                                string KNO = "";
                                cmd.Connection = conn;
                                cmd.CommandText = sql;
                                OleDbDataReader dr = cmd.ExecuteReader();
                                string cmdgonder = "";

                                while (dr.Read())
                                {
                                    //SQNO; CPORT; XDATA; DURATION; RPULSE; CDATA; KNO
                                    SQNO = dr["sqno"].ToString();
                                    CPORT = dr["cport"].ToString();
                                    XDATA = dr["xdata"].ToString();
                                    DURATION = dr["duration"].ToString();
                                    RPULSE = dr["rpuls"].ToString();
                                    CDATA = dr["cdata"].ToString();
                                    KNO = dr["KNO"].ToString();
                                    string TDATE = dr["tdate"].ToString();

                                    // Spaces are stripped from the first five fields, and the
                                    // literal 1 precedes sqno. Example: "A B","C","D","E","F",
                                    // tdate "T", sqno "7" give "AB;C;D;E;F;T;1;7".
                                    cmdgonder = CPORT.Replace(" ", "") + ";" +
                                    XDATA.Replace(" ", "") + ";" +
                                    DURATION.Replace(" ", "") + ";" +
                                    RPULSE.Replace(" ", "") + ";" +
                                    CDATA.Replace(" ", "") + ";" +
                                    TDATE + ";1;" +
                                    SQNO;

                                    AddLog("Call cmd: " + cmdgonder, null);
                                    GorusmeIsle(cmdgonder);

                                }

                                dr.Close();
                            }

                            conn.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, txtBilgiAkisi);
                    }

                    Thread.Sleep(60000);
                }
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, txtBilgiAkisi);
                Thread.Sleep(5000);
            }

        }
        /// <summary>
        /// Marks one call row as handled by setting KNO to 1 for the given sqno. OLE DB binds
        /// parameters by position rather than name, so the single added value fills the one
        /// placeholder. The log line is written whatever the affected row count is, and errors are
        /// only logged.
        /// </summary>
        public void TelesisGorusmeUpdate(string Id)
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(MdbConnectionText))
                {
                    conn.Open();
                    // Güncelleme sorgusu
                    string query = "UPDATE CDATA SET KNO = 1 WHERE sqno = @ID";

                    // Sorguyu çalıştırmak için OleDbCommand kullanıyoruz
                    using (OleDbCommand cmd = new OleDbCommand(query, conn))
                    {
                        // Parametre ekleme
                        cmd.Parameters.AddWithValue("@ID", Id);

                        // Sorguyu çalıştırma
                        int rowsAffected = cmd.ExecuteNonQuery();

                        // Bilgi mesajı
                        AddLog(Id + " numaralı kayıt güncellendi.", txtBilgiAkisi);
                    }
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                AddLog(e.Message, null);
            }

        }

        /// <summary>
        /// Performs a GET with Digest credentials and returns the response body read as UTF-8.
        /// There is no try block, so network or authentication errors, which WebRequest raises as
        /// WebException, propagate to the caller.
        /// </summary>
        public string post_GrandStream(string url)
        {

            Uri myUri = new Uri(url);
            WebRequest wr = WebRequest.Create(myUri);
            HttpWebRequest httpWebRequest = (HttpWebRequest)wr;
            // The password is looked up through ReadExeIni on every call, with an empty default,
            // so each request may read Parameters.json or query the server.
            NetworkCredential netCred = new NetworkCredential("cdrapi", ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "GrandStream Api Password", ""));
            CredentialCache credCache = new CredentialCache();
            credCache.Add(myUri, "Digest", netCred);
            httpWebRequest.PreAuthenticate = true;
            httpWebRequest.Credentials = credCache;
            WebResponse wresp = wr.GetResponse();
            Stream s = wresp.GetResponseStream();
            StreamReader sr = new StreamReader(s, Encoding.UTF8);
            string pageContent = sr.ReadToEnd();
            s.Close();
            wresp.Close();

            AddLog("pageContent: "+ pageContent, txtBilgiAkisi);

            return pageContent;
        }

        /// <summary>
        /// Returns two ASCII bytes holding the uppercase hex of the sum, modulo 256, of all
        /// character codes except CR, LF, STX and ETX.
        /// </summary>
        public static byte[] CalculateChecksum(string data)
        {
            int checksum = 0;
            foreach (char c in data)
            {
                // Control characters are not counted
                if (c != '\r' && c != '\n' && c != '\x02' && c != '\x03')
                {
                    checksum += (int)c;
                }
            }
            // Example: "AB" sums to 65+66=131, which is 0x83, so the result is the bytes for '8'
            // and '3'. A sum of 300 wraps to 44 and gives "2C".
            checksum %= 256; // Modulo 256

            // Return as a 2-character hexadecimal value
            char[] hexValue = checksum.ToString("X2").PadLeft(2, '0').ToCharArray();
            hexValue[0] = char.ToUpper(hexValue[0]);
            hexValue[1] = char.ToUpper(hexValue[1]);
            byte[] b = { (byte)hexValue[0], (byte)hexValue[1] };
            return b;
        }
        #endregion
    }
}
