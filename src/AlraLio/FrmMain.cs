/*
 * Main form bridging a telephone exchange (PBX) and a PMS web gateway. Form1_Load runs a login
 * dialog and checks that the gateway has PBX department and revenue definitions. A shared
 * TcpClient then talks to the exchange: TcpReconnect and SendCommand open it and send handshakes
 * picked by string flags that count as on when equal to "1". ClientOnRead reads replies on a
 * background task and routes them to posting methods, and SendCommand repeatedly pushes check-out,
 * check-in and wake-up commands. SendText writes to a serial port or the TCP stream, and helpers
 * build checksums, timestamps and ASCII-only text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IO = System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using System.Xml.Linq;

using AlraLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        private string BearerToken = "";

        /// <summary>
        /// Single-byte control codes of the line protocol; ClientOnRead turns Msg_ACK into a
        /// character with Convert.ToChar before sending it.
        /// </summary>
        public const int Msg_STX = 0x02;
        public const int Msg_ETX = 0x03;
        public const int Msg_ENQ = 0x05;
        public const int Msg_ACK = 0x06;
        public const int Msg_NAK = 0x15;
        public const int Msg_Cr = 0x0D; //Carriage Return =CR = <CR> = #13 = '\r'.  
        public const int Msg_Lf = 0x0A; //Line Feed = LF = <LF> = #10 = '\n'.13-0x0d-CR|10-0X0A-LF

        /// <summary>
        /// Built from the process working directory when the form is created, so it depends on
        /// where the program was started, not on where the executable lives.
        /// </summary>
        string startupPath = Environment.CurrentDirectory + "\\Credentials.txt";
        string loginToken;
        /// <summary>
        /// SendCommand sets these to true just before each check-out or check-in send and clears
        /// them only after its five-minute wait. They are public, so their state can be read
        /// outside the form.
        /// </summary>
        public bool CheckInGonderiliyor = false;
        public bool CheckOutGonderiliyor = false;
        public bool wakeupGonderiliyor = false;
        int hotelid = 0;
        public string KarelFTest { get; private set; }
        public string Kno { get; private set; }
        public string CheckOutKomutu { get; private set; }

        public TcpListener listener;

        private string OdaNo;
        private string MisafirId;
        private string MisafirAdi;
        private string DahiliNo;
        /// <summary>
        /// Default gateway address; Form1_Load replaces it when the login dialog supplies a URL.
        /// </summary>
        private string ENDPOINTURL = "https://4001.pms-gateway.example/";
        private string CheckInKomutu;

        /// <summary>
        /// Holds the tenant chosen at login; the resend menu handler sends it as HOTELID.
        /// </summary>
        private string HotelId;
        private string _User;
        private string _Password;

        public string CmdDelayTime { get; set; } = "";
        public string SamsungServerIp { get; set; } = "";
        public string SamsungServerPort { get; set; } = "";
        string SendCmd;


        #region Degiskenler
        /// <summary>
        /// Exchange-type and feature switches are strings that count as on only when equal to "1".
        /// Several may be on at once, and TcpReconnect then sends every matching handshake in turn.
        /// </summary>
        string KarelSantralAktif = "";
        string SantralServerIpAdres = "";
        string SantralServerPort = "";
        string KarelFiasAktif = "";

        string PlayRoomIpTvAktif = "";
        string PlayRoomIpAdress = "";
        string PlayRoomPort = "";
        string PlayRoomUrl = "";

        string TelesisSantralAktif = "";
        string PanasonicSantralAktif = "";
        string TelesisMdbFile = "";
        string MdbConnectionText = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\XymphonyClients_2.16\\Xtools.mdb;Persist Security Info=True";

        /// <summary>
        /// The year is inserted once, when the form instance is created, not each time the query is
        /// used.
        /// </summary>
        string sql = "SELECT  * FROM CDATA WHERE (KNO IS NULL OR KNO = 0)  AND YEAR(tdate) = " + DateTime.Now.Year.ToString() + "";
        string _ConText = "";
        /// <summary>
        /// Shared exchange connection. TcpReconnect and SendCommand replace it with a new TcpClient
        /// after closing the old one, so a reference taken earlier can point at a closed client.
        /// </summary>
        public TcpClient client = null;

        string SamsungYeniAktif = "";

        public string ControlCommandActive { get; set; } = "";
        public string IptvIpAdress { get; set; } = "";
        public string IptvPort { get; set; } = "";
        public string AlcadIpTvAktif { get; set; } = "";

        public string ServerModeAktif { get; set; } = "";
        public string ServerModeIp { get; set; } = "";
        public string ServerModePort { get; set; } = "";
        public string previousCommand { get; set; } = "";

        public string GrandStreamAktif { get; set; } = "";


        /// <summary>
        /// When "1", SureHesapla also accepts mm:ss durations without an hour field.
        /// </summary>
        public string SerialPortAktif = "";
        public string SerialPortName = "";

        /// <summary>
        /// When its trimmed value is "1", ClientOnRead hands every received chunk to CentralPost
        /// and skips all other routing. It is trimmed on every read, so it has to be set before
        /// reading starts.
        /// </summary>
        public string executeProcedure;

        // PORT Dinleme Sunucuları
        public string NecSantralAktif = "";
        public string LGSantralAktif = "";
        /// <summary>
        /// Also switches SureHesapla to the fixed-width minutes-and-seconds duration format.
        /// </summary>
        public string AlcatelSantralAktif = "";
        public string threeCxAktif = "";
        public string AvayaSantralAktif = "";

        public string CrcGonder = "";
        public string SerialPortResponseData = "";

        //Fias Aktif
        public string SantralFiasAktif = "";

        public string OdaNoUzunluk { get; set; } = "";

        // Yeni Samsung
        public AlraLio.Models.Samsung Smg;
        /// <summary>
        /// Created lazily by GetFieldValue.
        /// </summary>
        Dictionary<string, string> SantralFields;

        public AlraLio.Models.IAlraLio alraLio;

        //Security Protocol
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
        public const SecurityProtocolType SystemDefault = SecurityProtocolType.SystemDefault;

        double YIKontorFiyat = 0;
        double YDKontorFiyat = 0;

        private string logPath = Environment.CurrentDirectory + "\\Log.txt";

        private Task _task;
        private NetworkStream TcpListenerStream;
        private string _SendCmd;
        private string ElkDosya;
        private string TempDosya;
        private string Satir;
        private List<string> SL;
        private int i;
        private FileStream F;
        private bool _startSamsungCdr = true;
        #endregion

        #region Form kontrolleri
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem tanimamalarToolStripMenuItem;
        private ToolStripMenuItem minibarUrunTanimlariToolStripMenuItem;
        private ToolStripMenuItem santralParametreleriToolStripMenuItem;
        private ToolStripMenuItem alanBasSonTanimlamalariToolStripMenuItem;
        private ToolStripMenuItem pAYTVParametreleriToolStripMenuItem;
        private ToolStripMenuItem genelParametrelerToolStripMenuItem;
        private ToolStripMenuItem iletisimAyarlariToolStripMenuItem;
        private ToolStripMenuItem tarifeTanimlariToolStripMenuItem;
        private ToolStripMenuItem ichatlarToolStripMenuItem;
        private ToolStripMenuItem uyruklarToolStripMenuItem;
        private ToolStripMenuItem gorusmelerToolStripMenuItem;
        private ToolStripMenuItem cikisToolStripMenuItem;
        private Panel panel1;
        private Button btnSantralAktif;
        private Button btnPayTv;
        private Panel panel2;
        private TabControl tCInterFace;
        private TabPage tPBilgiAkisi;
        private TabPage tpCICO;
        private TabPage tPFolyo;
        private TabPage tPMinipar;
        private TabPage tPayTv;
        private TabPage tabpage6;
        private CheckBox checkBox2;
        private CheckBox cbxCrc;
        private Button button3;
        private TextBox txtKomutTest;
        private Label label1;
        private ComboBox comboBox1;
        private GroupBox groupBox1;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private System.Windows.Forms.Timer tmGonder;
        private TextBox txtBilgiAkisi;
        private TextBox txtCInOutIslemleri;
        private TextBox txtFolyo;
        private TextBox txtMinibar;
        private TextBox txtPayTv;
        private CheckBox CBCS;
        private Label label2;
        private System.Windows.Forms.Timer TMACK;
        private CheckBox CBGnd;
        private ToolStripMenuItem checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem;
        private CheckBox checkBox3;
        private ToolStripMenuItem bilgiAkışıKopyalaToolStripMenuItem;
        private SerialPort SP;
        private CheckBox cbAck;
        private ToolStripMenuItem resetLogToolStripMenuItem;
        private TabPage tabPage1;
        private TextBox txtLogs;
        private ToolStripMenuItem gorusmeAlanBasSonTanimlariToolStripMenuItem;
        #endregion

        public FrmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// XORs every character code into one value and returns it as uppercase hex without leading
        /// zeros. "AB" gives 0x41 ^ 0x42 = 0x03, returned as "3", so a caller that needs two digits
        /// must pad it. An empty string gives "0".
        /// </summary>
        public string CRCBUL(string S)
        {
            int Toplam = 0;
            for (int i = 0; i <= S.Length - 1; ++i)
            {
                {
                    Toplam ^= Convert.ToInt32(S[i]);
                }
            }
            return Toplam.ToString("X");
        }

        /// <summary>
        /// Same XOR as CRCBUL, but returned as a byte ready to append to a frame; the round trip
        /// through hex leaves the value unchanged. Characters above U+00FF can push the result past
        /// 255, and Convert.ToByte then throws an OverflowException.
        /// </summary>
        public byte CRCBUL2(string S)
        {
            int Toplam = 0;
            for (int i = 0; i <= S.Length - 1; ++i)
            {
                {
                    Toplam ^= Convert.ToInt32(S[i]);
                }
            }
            return Convert.ToByte(int.Parse(Toplam.ToString("X"), System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Turns "#n" markers into readable control-code names such as "&lt;STX&gt;" for display.
        /// The replacements run one after another in this order, so each later pattern sees only
        /// what the earlier ones left.
        /// </summary>
        public string ChrDonustur(string s)
        {
            s = s.Replace("#0", "<NULL>");
            s = s.Replace("#1", "<SOH>");
            s = s.Replace("#2", "<STX>");
            s = s.Replace("#3", "<ETX>");
            s = s.Replace("#6", "<ACK>");
            s = s.Replace("#5", "<ENQ>");
            s = s.Replace("#21", "<NAK>");
            s = s.Replace("#13", "<CR>");
            return s.Replace("#10", "<LF>");
        }

        public string KarelCheckSum(string buf)
        {
            int i = 0;
            byte Toplam = 0;
            for (i = 0; i <= buf.Length - 1; ++i)
            {
                Toplam = (byte)(Toplam + Convert.ToByte(buf[i]));
            }
            string hexValue = Toplam.ToString("X");
            return hexValue;
        }

        /// <summary>
        /// Local date as yyMMdd, two digits each for year, month and day.
        /// </summary>
        public string TarihBul()
        {
            return System.DateTime.Now.ToString("yyMMdd");
        }
        /// <summary>
        /// Local time as HHmmss on the 24-hour clock.
        /// </summary>
        public string SaatBul()
        {
            return System.DateTime.Now.ToString("HHmmss");
        }
        /// <summary>
        /// Uppercases with the current culture, then maps the Turkish letters Ç, Ş, Ö, Ğ, İ and Ü
        /// to ASCII, so "şehir" ends as "SEHIR" whether or not the culture uppercases i to İ. Other
        /// non-ASCII characters pass through unchanged.
        /// </summary>
        public string TrTemizle(string s)
        {
            s = s.ToUpper();

            s = s.Replace("Ç", "C");
            s = s.Replace("ç", "C");
            s = s.Replace("Ş", "S");
            s = s.Replace("ş", "S");
            s = s.Replace("Ö", "O");
            s = s.Replace("ö", "O");
            s = s.Replace("Ğ", "G");
            s = s.Replace("ğ", "G");
            s = s.Replace("İ", "I");
            s = s.Replace("ı", "I");
            s = s.Replace("Ü", "U");
            s = s.Replace("ü", "u");
            return s;
        }

        #region Gelen verici alanı işleniyor
        /// <summary>
        /// Creates SantralFields on first use and always returns null, whatever the arguments.
        /// </summary>
        public string GetFieldValue(string AlanAdi, string rxStr)
        {
            if (SantralFields == null)
                SantralFields = new Dictionary<string, string>();
            var TestSantral = new List<string>();
            TestSantral.Add("Tarih");
            TestSantral.Add("Dahili");
            TestSantral.Add("Dahili2");
            TestSantral.Add("Dis hat");
            TestSantral.Add("Kontor Sayısı");
            TestSantral.Add("Telefon Numarası");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");
            TestSantral.Add("");

            foreach (var item in TestSantral)
            {
            }

            return null;
        }

        /// <summary>
        /// Appends the pieces of S between occurrences of Delimeter to Strings without clearing the
        /// list first; a null list is ignored. Empty pieces are kept. Split(";", "a;b;", L) first
        /// adds "a" (Index 1), then "b" (next delimiter at 3), then "" after the last delimiter (no
        /// further match, Ind -1), which ends the loop.
        /// </summary>
        public void Split(string Delimeter, string S, List<string> Strings)
        {
            int Index;
            int Ind;

            if (Strings == null)
                return;
            Index = S.IndexOf(Delimeter);
            Strings.Add(Index < 0 ? S : S.Substring(0, Index));
            while (Index >= 0)
            {
                // The search restarts just past the current delimiter, so two adjacent delimiters
                // yield an empty piece between them.
                Ind = S.IndexOf(Delimeter, Index + Delimeter.Length);
                if (Ind == -1)
                {
                    Strings.Add(S.Substring(Index + Delimeter.Length));
                }
                else
                {
                    Strings.Add(S.Substring(Index + Delimeter.Length, Ind - Index - Delimeter.Length));
                }
                Index = Ind;
            }
        }


        #endregion

        #region Form event area


        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        private void minibarUrunTanimlariToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void cikisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        #endregion


        #region Function Area


        /// <summary>
        /// Sends either message, encoded as ASCII, or the raw buffer over one transport and echoes
        /// it to txtBilgiAkisi. An open serial port wins and the method returns after writing; a
        /// null or closed port falls through to the TCP client. On the serial path message takes
        /// precedence over buffer. A disconnected client is only noted in the log.
        /// </summary>
        private void SendText(TcpClient client = null, string message = null, byte[] buffer = null, SerialPort serialPort = null)
        {
            try
            {
                byte[] sendBytes;
                if (serialPort != null)
                {

                    if (serialPort.IsOpen)
                    {

                        if (message == null)
                        {
                            sendBytes = buffer;
                        }
                        else
                        {
                            sendBytes = Encoding.ASCII.GetBytes(message);
                        }
                        serialPort.Write(sendBytes, 0, sendBytes.Length);
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Santral Request: " +
                                          Encoding.ASCII.GetString(sendBytes) + Environment.NewLine;
                        return;

                    }
                }

                if (client != null)
                {
                    if (client.Connected)
                    {
                        try
                        {
                            if (message == null)
                            {
                                sendBytes = buffer;
                            }
                            else
                            {
                                sendBytes = Encoding.ASCII.GetBytes(message);
                            }
                            var stream = client.GetStream();
                            // On the TCP path a non-null buffer replaces message, the opposite of
                            // the serial branch.
                            if (buffer != null)
                            {
                                sendBytes = buffer;
                            }

                            stream.Write(sendBytes, 0, sendBytes.Length);
                            txtBilgiAkisi.Text += "\r\n" + DateTime.Now.ToString() + "--> Santral Request: " +
                                Encoding.ASCII.GetString(sendBytes) + Environment.NewLine;
                        }
                        catch (ArgumentNullException e)
                        {
                            txtBilgiAkisi.Text += "\r\n" + DateTime.Now.ToString() + "-->Hata: " + e.Message + Environment.NewLine;
                        }
                        catch (SocketException e)
                        {
                            txtBilgiAkisi.Text += "\r\n" + DateTime.Now.ToString() + "-->Hata: " + e.Message + Environment.NewLine;
                        }




                    }
                    else
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı başarısız. " + Environment.NewLine;
                    }
                }
            }
            catch (Exception e)
            {
                // This catch handles failures on either path, including serial writes, and still
                // closes and reconnects Smg's client whenever Smg is set.
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Error.  Error Code  =  " + e.Message + Environment.NewLine;
                if (Smg != null)
                {
                    Smg.Client.Close();
                    Smg.TcpClientConnect();
                }
            }
        }


        /// <summary>
        /// Can be called from any thread: off the UI thread it re-runs itself through Invoke and
        /// waits, because WinForms timers are configured on the thread that owns the form. Stopping
        /// before setting Interval restarts the countdown, so calling it on a running timer pushes
        /// its next tick back by the full interval, 15000 ms (15 s) by default.
        /// </summary>
        public void StartTimer(System.Windows.Forms.Timer timer, int Interval = 15000)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => StartTimer(timer, Interval)));
                return;
            }
            try
            {
                timer.Stop();
                timer.Interval = Interval;
                timer.Enabled = true;
                timer.Start();

                // timer.Tag must be set. A null Tag throws here after the timer is already
                // running, and only the message is logged.
                txtBilgiAkisi.Text += DateTime.Now.ToString() + timer.Tag.ToString() + " --> Timer devrede " + Environment.NewLine;


            }
            catch (Exception e)
            {
                AddLog(e.Message, null);
            }
        }
        /// <summary>
        /// Runs on a background task for the life of a TCP connection, polling the client's stream
        /// and routing each received chunk by mode; while the connection works it never returns.
        /// With a non-null SP nothing is read. On any exception it reconnects through TcpReconnect
        /// and, on success, starts a fresh reader task on the new this.client and lets this call
        /// end.
        /// </summary>
        private void ClientOnRead(TcpClient client = null, SerialPort SP = null)
        {
            if (this.client != null)
            {
              
            }


            if (SP != null)
            {
              

            }
            else
            {
                if (client == null)
                {
                    return;
                }
            try
            {




                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Santral ClientOnRead devrede " + Environment.NewLine;
                if (TMACK.Enabled)
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Timer devrede " + Environment.NewLine;
                }

                NetworkStream stream;
                if (client.GetStream() != null)
                {
                    stream = client.GetStream();
                }
                else return;
                if (!stream.CanRead)
                    return;

                while (true)
                {

                    label2.Text = "Durum: ClienOnRead: True";
                    stream = client.GetStream();

                    // Keeps TMACK running for as long as the loop is active.
                    if (!TMACK.Enabled)
                    {
                        StartTimer(TMACK);
                    }

                    if (client.GetStream() != null)
                        if (client.ReceiveBufferSize > 0)
                        {
                            var readBuffer = new byte[client.ReceiveBufferSize];

                            // Reads only when bytes are waiting, so Read does not block; with
                            // nothing available the loop goes straight to its next pass.
                            if (stream.DataAvailable)
                            {
                                // One read returns whatever has arrived, so a message may be split
                                // over passes or several may arrive together; each chunk is
                                // handled as one unit.
                                int readCount = stream.Read(readBuffer, 0, client.ReceiveBufferSize);

                                string santralResult = Encoding.ASCII.GetString(readBuffer, 0, readCount);

                                AddLog("Santral Response: " + santralResult);


                                // Routing order: procedure mode first, then KarelFiasAktif, then
                                // the general minibar, room status and call-record path.
                                if (executeProcedure.Trim() == "1")
                                {
                                    CentralPost(santralResult);
                                }
                                else if(KarelFiasAktif == "1")
                                {
                                    // In this mode only chunks containing '|' or '³' are
                                    // processed, and processCommand's reply goes back on the same
                                    // client.
                                    if (santralResult.Contains("|") || santralResult.Contains("³"))
                                    {
                                        AddLog("Santral Result: " + santralResult, txtBilgiAkisi);
                                        var pmsResponse = processCommand(santralResult);

                                        AddLog("Pms Result --> " + pmsResponse, txtBilgiAkisi);
                                        SendText(client, pmsResponse);

                                    }
                                }
                                else
                                {
                                    #region  Santral Genel işlemler
                                    // Minibar Sonrası
                                    try
                                    {
                                        // Each handler has its own try, so a failure in one still
                                        // lets the others see the same chunk and the ACK below
                                        // still goes out.
                                        MinibarPost(santralResult);
                                    }
                                    catch (Exception ex)
                                    {
                                        AddLog(ex.Message);
                                    }
                                    //RoomStatusPost
                                    try
                                    {
                                        RoomStatusUpdate(santralResult);
                                    }
                                    catch (Exception ex)
                                    {
                                        AddLog(ex.Message);
                                    }

                                    #endregion

                                    //Görüşme Kaydı
                                    try
                                    {
                                        GorusmeIsle(santralResult);
                                    }
                                    catch (Exception ex)
                                    {
                                        AddLog(ex.Message);
                                    }
                                    //Görüşme Kaydı sonrası
                                    if (AlcadIpTvAktif == "0" || string.IsNullOrEmpty(AlcadIpTvAktif))
                                    {
                                        // The chunk is acknowledged with one ACK byte unless
                                        // AlcadIpTvAktif holds a value other than "0" or empty.
                                        SendText(client, Convert.ToChar(Msg_ACK)+"", null, null);
                                    }
                                }
                            }
                        }


                }
            }
            catch (Exception e)
            {
                AddLog("ClienOnRead Error:" + e.Message, txtBilgiAkisi);
                // One attempt here plus at most five in the loop: the counter breaks after the
                // fifth retry, so there are six tries in all before the application restarts.
                var res = TcpReconnect(client);

                AddLog("IsConnected: " + res.ToString(), txtBilgiAkisi);
                int timeout = 0;
                while (!res)
                {
                    res = TcpReconnect(client);
                    timeout = timeout + 1;
                    if (timeout == 5 || res == true)
                        break;
                    AddLog("Tcp Bağlantısı Tekrarlanıyor", txtBilgiAkisi);
                }
                if (!res)
                {
                    // Application.Restart closes this instance and starts a new one.
                    Application.Restart();
                }
                label2.Text = "Durum: ClienOnRead: False";
                if (res)
                {
                    // TcpReconnect stores the new connection in this.client while the parameter
                    // still refers to the closed one, so the new reader must take the field.
                    Task task = new Task(() => { ClientOnRead(this.client); });
                    task.Start();
                }

            }
            }
        }

        public void OdaDurumIsle(string val)
        {
            if (KarelSantralAktif == "1")
            {
                var effect = "O 03 197. 28/02/00 08:10:00\r\n";
                if (val != null && val != "")
                {
                    if (val[0].ToString() == "0")
                    {
                        var ZimmerStat = val.Substring(1, 2);



                    }

                }
                return;
            }
        }


        /// <summary>
        /// Discards the given client and opens a fresh one to SantralServerIpAdres and
        /// SantralServerPort. It publishes the new client in this.client and sends the handshake
        /// for each active exchange flag. Errors while closing are ignored, so an already broken
        /// client does not stop the reconnect. Returns whether the new client is connected; a
        /// failed connect is logged and gives false. The caller's own variable is not updated.
        /// </summary>
        public bool TcpReconnect(TcpClient client)
        {
            try
            {
                client.GetStream().Close();
            }
            catch
            {

            }
            try
            {
                client.Close();

            }
            catch
            {

            }

            Thread.Sleep(50);
            try
            {
                // Reassigning the parameter changes only this method's copy; other code reaches
                // the new connection through this.client.
                client = new TcpClient();

                client.Connect(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                this.client = client;
                if (client.Connected)
                {

                    // With KarelSantralAktif or NecSantralAktif on, the handshake is ENQ, then ACK
                    // two seconds later, and the sleep blocks the calling thread for that time.
                    if (KarelSantralAktif == "1")
                    {
                        SendText(client, "\u0005", null, null);

                        Thread.Sleep(2000);
                        SendText(client, "\u0006", null, null);
                        AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);
                        AddLog("Bağlantı tekrar sağlandı", txtBilgiAkisi);

                    }
                    // LGSantralAktif and AlcatelSantralAktif each send one STX…ETX framed message,
                    // while threeCxAktif sends only ENQ.
                    if (LGSantralAktif == "1")
                    {
                        SendText(client, "\u0002@FFFF\u0003", null, null);
                        AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);
                        AddLog("Bağlantı tekrar sağlandı", txtBilgiAkisi);
                    }
                    if (NecSantralAktif == "1")
                    {

                        SendText(client, "\u0005", null, null);

                        Thread.Sleep(2000);
                        SendText(client, "\u0006", null, null);
                        AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);
                        AddLog("Bağlantı tekrar sağlandı", txtBilgiAkisi);
                    }
                    if (threeCxAktif == "1")
                    {

                        SendText(client, "\u0005", null, null);
                        AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);
                        AddLog("Bağlantı tekrar sağlandı", txtBilgiAkisi);
                    }
                    if (AlcatelSantralAktif == "1")
                    {
                        SendText(client, "\u0002$FFFF\u0003", null, null);
                        AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);
                        AddLog("Bağlantı tekrar sağlandı", txtBilgiAkisi);
                    }
                    AddLog("Tcp/Ip bağlantısı yeniden sağlandı", txtBilgiAkisi);
                }
            }
            catch (Exception ex)
            {
                AddLog("Tcp bağlantısı yapılırken hata ile karşılaşıldı. " + ex.Message, txtBilgiAkisi);
            }

            // If Connect threw, the new client never connected, so this returns false.
            return client.Connected;
        }
        #endregion FunctionArea

        /// <summary>
        /// Keeps the main form hidden while the modal login dialog runs. After a successful login
        /// it switches ENDPOINTURL if the dialog gave one, calls login and stores the tenant and
        /// credentials. The gateway must then return PBX department and revenue definitions before
        /// the form is shown; a missing definition or an unreadable reply exits the application. A
        /// cancelled login closes the form and exits.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                Hide();
                FrmLogin frmLogin = new FrmLogin();

                frmLogin.ShowDialog();

                if (frmLogin.ok)
                {
                    if (!string.IsNullOrEmpty(frmLogin.EndPointUrl))
                    {
                        ENDPOINTURL = frmLogin.EndPointUrl;
                    }
                    login(frmLogin.Tenant, frmLogin.user, frmLogin.password);

                    HotelId = frmLogin.Tenant;
                    _User = frmLogin.user;
                    _Password = frmLogin.password;
                    _ConText = frmLogin.conText;

                    string jsonResult = "";
                    try
                    {


                        // The reply is read as an array of result sets, and o[0][0] is the first
                        // row of the first set, which must carry PBXDEPID and PBXREVID. A missing
                        // key makes ToString throw, which lands in the catch below and exits.
                        jsonResult = post("{\r\n                     \"Action\":\"Function\",\r\n                     \"Object\":\"FN_PBX_GET_DEPARTMENT_AND_REVENUE_DEFINATIONS\",\r\n                     \"LoginToken\":\"" + loginToken + "\"}", "", "");

                        var o = JArray.Parse(jsonResult);
                        var PBXDEPID = o[0][0]["PBXDEPID"];
                        var PBXREVID = o[0][0]["PBXREVID"];


                        AddLog("Santral Departman/Gelir Grubu Tanımları Sorgulanıyor..." + Environment.NewLine, txtBilgiAkisi);

                        if (string.IsNullOrEmpty(PBXDEPID.ToString()) || string.IsNullOrEmpty(PBXREVID.ToString()))
                        {
                          

                            MessageBox.Show("Santral Departman/Gelir Grubu Tanımlı Değil! Lütfen Kontrol Ediniz!", "Zentatorweb", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            System.Windows.Forms.Application.Exit();
                          
                        }
                        else
                        {
                            AddLog("Departman/Gelir Grubu Tanımlı!" + Environment.NewLine, txtBilgiAkisi);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the raw reply next to the error message, and logs both.
                        MessageBox.Show(ex.Message + "\r\n" + jsonResult, "Zentatorweb", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AddLog(ex.Message + "\r\n" + jsonResult);
                       

                        Application.Exit();

                    }

                    Show();

                }
                else
                {
                    Close();
                    Application.Exit();
                    return;
                }
            }
            catch (Exception ex)
            {
                AddLog(ex.Message);

            }

        }

        /// <summary>
        /// Opens a test connection to a fixed exchange address with the ENQ, wait two seconds, ACK
        /// handshake, which blocks the calling thread for that time. The TcpClient(host, port)
        /// constructor connects at once and throws if it cannot, and this method does not catch
        /// that. After the handshake it starts ClientOnRead on a background task and starts TMACK.
        /// </summary>
        public void SanalTestTcp()
        {
            SantralServerIpAdres = "192.168.2.236";
            SantralServerPort = "5001";
            if (SantralServerIpAdres.Trim() != "" && (SantralServerIpAdres != "192.168.0.41") && SantralServerPort.Trim() != "")
            {
                client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                if (client.Connected)
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  KAREL " + Environment.NewLine;
                    try
                    {
                        SendText(client, "\u0005", null, null);
                        Thread.Sleep(2000);
                        SendText(client, "\u0006", null, null);
                    }
                    catch (Exception ex)
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Başlangıç Komutu Göderilemedi : " + ex.Message + Environment.NewLine;
                    }

                    Task t = new Task(() => ClientOnRead(client));
                    t.Start();
                    StartTimer(TMACK);
                }
                else
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> TcpClient bağlantısı sağlanamadı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  KAREL " + Environment.NewLine;
                }
            }
            else
            {
                MessageBox.Show("Ip adresi veya port tanımlanmamış", "AlraLio", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }

        /// <summary>
        /// Sends pending room commands to the exchange in a loop. Each pass makes sure the
        /// connection is up, then sends check-outs, check-ins and wake-up calls in that order and
        /// waits 300000 ms (5 minutes). With taskActive false it returns after one pass, whether or
        /// not that pass failed. Otherwise an error waits 15 s and the loop tries again. It never
        /// returns on its own while taskActive is true, so it blocks any thread that calls it.
        /// </summary>
        public void SendCommand(TcpClient cinCoutClient, SerialPort Sp = null, bool taskActive = true)
        {
            AddLog("Cin Cout gönderiliyor...", txtBilgiAkisi);
            // An open serial port is only logged here; the port itself is passed on to each send
            // method.
            if (Sp != null)
            {
                if (Sp.IsOpen)
                {
                    AddLog("Serial Port Is Open!");
                }
            }
            while (true)
            {
                try
                {
                    // Reconnects only when both clients exist and at least one is disconnected; if
                    // either is null the pass goes ahead with the current objects.
                    if (client != null && cinCoutClient!= null)
                    if (!client.Connected || !cinCoutClient.Connected)
                    {
                        try
                        {
                            client.GetStream().Close();
                        }
                        catch
                        {

                        }
                        client.Close();
                        // The replacement goes into the shared field and cinCoutClient is aliased
                        // to it, so both refer to the same new connection. Unlike in TcpReconnect,
                        // a failed Connect here throws into the outer catch.
                        client = new TcpClient();
                        client.Connect(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                        cinCoutClient = client;
                        if (KarelSantralAktif == "1")
                        {
                            SendText(cinCoutClient, "\u0005", null, null);
                            Thread.Sleep(2000);
                            SendText(cinCoutClient, "\u0006", null, null);
                            AddLog("Bağlantı komutu gönderildi", txtBilgiAkisi);

                        }
                        if (LGSantralAktif == "1")
                        {

                            SendText(cinCoutClient, "\u0002@FFFF\u0003", null, null);

                        }
                        if (NecSantralAktif == "1")
                        {
                            SendText(cinCoutClient, "\u0005", null, null);
                            Thread.Sleep(2000);
                            SendText(cinCoutClient, "\u0006", null, null);

                        }
                        if (threeCxAktif == "1")
                        {
                            SendText(cinCoutClient, "\u0005", null, null);

                        }
                        if (AlcatelSantralAktif == "1")
                        {
                            SendText(cinCoutClient, "\u0002$FFFF\u0003", null, null);

                        }

                        cinCoutClient = client;
                    }
                    // yeni format
                    AddLog("CheckOut olan odalar gönderiliyor...", txtBilgiAkisi);
                    // The flags are raised just before each send and stay true through the
                    // five-minute wait below.
                    CheckOutGonderiliyor = true;
                    try
                    {
                        // Each send has its own try, so a failing check-out still lets check-in
                        // and wake-up run in the same pass.
                        CheckOutGonder(cinCoutClient, Sp);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message);
                    }
                    AddLog("CheckIn olan odalar gönderiliyor...", txtBilgiAkisi);
                    CheckInGonderiliyor = true;
                    try
                    {
                        CheckInGonder(cinCoutClient, Sp);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message);
                    }
                    AddLog("WakeUp komutu gönderiliyor...", txtBilgiAkisi);
                    try
                    {
                        SendWakeUp(cinCoutClient, Sp);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message);
                    }
                    Thread.Sleep(300000);
                    CheckInGonderiliyor = false;
                    CheckOutGonderiliyor = false;
                    if (!taskActive)
                        return;
                }
                catch (Exception ex)
                {
                    AddLog(ex.Message);
                    if (!taskActive)
                        return;
                    Thread.Sleep(15000);
                }
               
            }
        }

        /// <summary>
        /// Writes through Library.ZentatorLog.AddLogBase to the given box, or to txtLogs when none
        /// is given. If writing to another box fails, the error message is logged once to txtLogs.
        /// A failure while writing to txtLogs itself is dropped, which keeps the recursion to one
        /// level.
        /// </summary>
        public void AddLog(string txt, TextBox textBox = null)
        {
            try
            {
                if (textBox == null){
                    textBox = this.txtLogs;
                }

                Library.ZentatorLog.AddLogBase(txt, textBox);

            }
            catch (Exception ex)
            {
                if (textBox != this.txtLogs)
                    AddLog(ex.Message);

            }
        }


    }
}
