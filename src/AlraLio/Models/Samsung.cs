/*
 * Talks to a Samsung PBX over two TCP connections. The PMS line carries login, keep-alive,
 * check-in and check-out commands, and the call-record line is polled for finished calls. Outgoing
 * commands go through Send, and ReadFrames splits incoming bytes into ETX-ended frames until the
 * peer closes or a read fails. Each call record is priced and inserted into HOTEL_CALLLOGS through
 * Post. TcpClientConnect and TcpClientConnectCdr must run before the read and send methods that
 * use Client and CdrClient.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace AlraLio.Models
{
    // Samsung santrali bağlantısı. Her çerçeve STX <gövde> ETX, ASCII:
    //  PMS hattı (ClientServerIp:ClientServerPort)
    //    -> LOGIN|<kullanıcı>|<şifre>           santrale giriş (TcpClientConnect)
    //    -> ALIVE                               bağlantı kontrolü (SendControl)
    //    -> CIN|<oda>|<dahili>|<misafir adı>    check-in (SendCin)
    //    -> COUT|<oda>|<dahili>                 check-out (SendCout)
    //    <- santralin cevabı loglanır (ClientOnRead)
    //  Görüşme kaydı hattı (CdrServerIp:CdrServerPort)
    //    -> CDR                                 bekleyen görüşme kayıtlarını ister (SendCdr)
    //    <- CDR|<dahili>|<numara>|<yyyy-MM-dd HH:mm:ss>|<süre sn> CR LF, her görüşme bir çerçeve (ClientOnReadCdr)
    public class Samsung
    {
        public TcpClient _SamsungClient { get; set; }
        public TcpClient Client { get; set; }
        public TcpClient CdrClient { get; set; }
        public TextBox txt { get; set; }
        public TextBox txt2 { get; set; }
        public TextBox WriteLog { get; set; }
        public string _HotelId { get; set; }
        public string HotelId { get; set; }
        public string ElkUserName { get; set; }
        public string ElkPassword { get; set; }
        public string loginToken { get; set; }
        public double YurtDisiKontorFiyati { get; set; }
        public double YurtIciKontorFiyati { get; set; }
        public string ClientServerIp { get; set; }
        public string ClientServerPort { get; set; }
        public string CdrServerIp { get; set; }
        public string CdrServerPort { get; set; }
        public string SantralUserName { get; set; }
        public string SantralPassword { get; set; }
        // FrmMain'in post() metodu: PMS'e istek gönderir, cevabı döner
        public Func<string, string> Post { get; set; }

        private void Log(string text)
        {
            // Invoke runs the append on the thread that owns the log box and waits for it, so the
            // blocking read loops can log from their own threads.
            WriteLog.Invoke(new Action(() => WriteLog.Text += DateTime.Now.ToString() + "--> " + text + Environment.NewLine));
        }

        private void Send(TcpClient client, string body)
        {
            // ASCII encoding turns each non-ASCII character into '?', for example a Turkish letter
            // in a guest name.
            byte[] data = Encoding.ASCII.GetBytes("\x02" + body + "\x03");
            client.GetStream().Write(data, 0, data.Length);
            Log("Samsung Request: " + body);
        }

        public void TcpClientConnect()
        {
            TcpClient old = Client;
            old?.Close();
            // The old connection is closed first. _SamsungClient is reused only if it is a
            // different, unconnected client that still has its socket; otherwise a new TcpClient
            // is made. Both properties then point at that client.
            Client = _SamsungClient != null && _SamsungClient != old && _SamsungClient.Client != null && !_SamsungClient.Connected ? _SamsungClient : new TcpClient();
            _SamsungClient = Client;
            // A non-numeric port or a refused connection throws to the caller, and in that case no
            // LOGIN is sent.
            Client.Connect(ClientServerIp, Convert.ToInt32(ClientServerPort));
            Log("Samsung santraline bağlanıldı. IP: " + ClientServerIp + " Port: " + ClientServerPort);
            Send(Client, "LOGIN|" + SantralUserName + "|" + SantralPassword);
        }

        public void TcpClientConnectCdr()
        {
            CdrClient = new TcpClient();
            CdrClient.Connect(CdrServerIp, Convert.ToInt32(CdrServerPort));
            Log("Samsung görüşme kaydı hattına bağlanıldı. IP: " + CdrServerIp + " Port: " + CdrServerPort);
        }

        public void ClientOnRead()
        {
            ReadFrames(Client, frame => Log("Samsung Response: " + frame));
        }

        public void ClientOnReadCdr()
        {
            ReadFrames(CdrClient, frame =>
            {
                if (frame.StartsWith("CDR|"))
                    CallLog(frame.Split('|'));
            });
        }

        /// <summary>
        /// Text collects in pending, so a frame split across reads is joined: "\x02CDR|10" followed
        /// by "1|...\x03" gives one frame. STX, CR and LF are stripped, and empty frames are
        /// skipped. Text after the last ETX is lost when the stream ends. Because the try wraps the
        /// whole loop, an exception in onFrame also stops reading.
        /// </summary>
        private void ReadFrames(TcpClient client, Action<string> onFrame)
        {
            try
            {
                var stream = client.GetStream();
                var buffer = new byte[4096];
                string pending = "";
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending += Encoding.ASCII.GetString(buffer, 0, count);
                    int end;
                    while ((end = pending.IndexOf('\x03')) >= 0)
                    {
                        string frame = pending.Substring(0, end).Replace("\x02", "").Replace("\r", "").Replace("\n", "");
                        pending = pending.Substring(end + 1);
                        if (frame != "")
                            onFrame(frame);
                    }
                }
                Log("Samsung bağlantısı kapandı.");
            }
            catch (Exception ex)
            {
                Log("Samsung okuma hatası: " + ex.Message);
            }
        }

        /// <summary>
        /// A record with fewer than five fields, or a non-integer duration, throws. ReadFrames logs
        /// the error and stops reading.
        /// </summary>
        private void CallLog(string[] fields)
        {
            string extension = fields[1], number = fields[2], callTime = fields[3];
            int duration = Convert.ToInt32(fields[4]);
            // 00441234567890 counts as abroad, while 00905321234567 and 05321234567 count as
            // domestic.
            bool abroad = number.StartsWith("00") && !number.StartsWith("0090");
            // The per-minute rate is prorated by seconds: a rate of 3 and 90 seconds give 3 × 90 /
            // 60 = 4.5.
            double price = (abroad ? YurtDisiKontorFiyati : YurtIciKontorFiyati) * duration / 60;
            // The invariant culture writes 4.5 rather than 4,5.
            var row = new JObject
            {
                ["CALLTIME"] = callTime,
                ["EXTENSION"] = extension,
                ["HOTELID"] = _HotelId,
                ["CALLERPHONE"] = number,
                ["DURATION"] = duration.ToString(),
                ["PRICE"] = price.ToString(CultureInfo.InvariantCulture),
                ["ISDOMESTIC"] = abroad ? "0" : "1"
            };
            var request = new JObject { ["Action"] = "Insert", ["Object"] = "HOTEL_CALLLOGS", ["Row"] = row, ["LoginToken"] = loginToken };
            string result = Post(request.ToString());
            // Only this exact answer triggers a new login, with _HotelId as tenant. The new token
            // is kept for later records, and the insert is retried once after a second. A second
            // failure is only logged.
            if (result == "LoginToken is invalid")
            {
                Log("Login olunuyor...");
                var login = JObject.Parse(Post(new JObject { ["Action"] = "Login", ["Tenant"] = _HotelId, ["Usercode"] = ElkUserName, ["Password"] = ElkPassword }.ToString()));
                loginToken = (string)login["LoginToken"];
                request["LoginToken"] = loginToken;
                Thread.Sleep(1000);
                result = Post(request.ToString());
            }
            Log("Görüşme kaydı: " + extension + " " + number + " " + duration + " sn. Sonuç: " + result);
        }

        public void SendControl()
        {
            Send(Client, "ALIVE");
        }

        public void SendCdr()
        {
            Send(CdrClient, "CDR");
        }

        public void SendCin(JObject job, int i)
        {
            // Row i of the first result set of a PMS Select answer. A missing GUESTNAME sends an
            // empty name, and pipes in the name become spaces so they cannot add fields.
            JToken row = job["ResultSets"][0][i];
            Send(Client, "CIN|" + row["ROOMNO"] + "|" + row["EXTENSION"] + "|" + (row["GUESTNAME"] + "").Replace("|", " "));
        }

        public void SendCout(JObject job, int i)
        {
            JToken row = job["ResultSets"][0][i];
            Send(Client, "COUT|" + row["ROOMNO"] + "|" + row["EXTENSION"]);
        }
    }
}
