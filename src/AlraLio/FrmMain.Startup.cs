/*
 * Reads switchboard settings through ReadExeIni once the main form is shown, then tries the
 * connection modes in a fixed order. The 3CX, LG, serial port, server mode, Alcad, Fias and
 * Telesis branches each return once taken. The Karel-or-Alcatel branch and the NEC, Samsung and
 * Avaya blocks can all run in one call, each assigning the shared client field. Connected modes
 * start background tasks: ClientOnRead for incoming data, SendCommand for outgoing commands, and
 * most also call StartTimer with TMACK. ServerOnRead instead listens as a TCP server, TcpRefresh
 * rebuilds the client connection, and SanalTest opens a serial port with fixed settings.
 */
using AlraLio.Models;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        #region Methods
        /// <summary>
        /// Runs when the form is first displayed, on the UI thread, so every Thread.Sleep and
        /// synchronous TcpClient connect below holds the form until it finishes. Any exception not
        /// caught by an inner block reaches the outer catch, which disposes _task if it was set and
        /// logs the message; branches after the failing line do not run.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            string centralFieldsPath = @"\CentralFields.json";
            // A null result from JsonReadFile falls back to "4" as the room number length.
            OdaNoUzunluk = JsonReadFile(centralFieldsPath, "Oda Numarası Uzunluk") ?? "4";
            try
            {
                // SendCommand starts here before any branch below assigns client. The lambda reads
                // the client field when the task runs, not when it is created, so it sees whatever
                // connection is stored at that moment.
                if (GrandStreamAktif == "1")
                {
                    Task taskSendCommand = new Task(() => { SendCommand(client); });
                    taskSendCommand.Start();
                }
                // The Karel TCP branch checks this flag to decide whether to append the LS start
                // record after its startup bytes.
                KarelFiasAktif = ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Karel Fias Aktif", "0");

                ControlCommandActive = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Kontrol komutu aktif", "1");

                txtBilgiAkisi.MaxLength = int.MaxValue;
                txtCInOutIslemleri.MaxLength = int.MaxValue;
                string DataBits = "";
                string StopBits = "";
                string Parity = "";
                SerialPortAktif = ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Santral Port Aktif", "0");
                KarelSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "KAREL Santral TCP/IP Aktif", "0");

                CmdDelayTime = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Oda Komut Gonderim Bekleme Suresi", "1000");

                // Read before the branches but used only by the serial port branch, where it is
                // mapped to a StopBits value.
                StopBits = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "StopBits", "1");

                AlcatelSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "ALCATEL Santral TCP/IP Aktif", "0");
                NecSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "NEC Santral TCP/ IP Aktif", "0");
                TelesisSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Telesis Santral Aktif", "0");
                PanasonicSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Panasonic Santral Aktif", "0");
                SamsungYeniAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Samsung Santral Aktif", "0");

                // These reads, and the Alcad, server mode, Avaya and CRC reads below, pass
                // "EASYMPS" as the second argument, while the other reads pass "EASYPMS". The 3CX
                // and Alcad branches use these address and port values directly. The Karel branch
                // re-reads them with EASYMPS, and the LG, Alcatel, NEC and Avaya branches re-read
                // them with EASYPMS.
                SantralServerIpAdres = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Santral Server IP Adresi", "");
                SantralServerPort = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Santral Server Port", "");

                AddLog("SantralServerIpAdres: " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort);
                SamsungServerIp = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Samsung Server Ip Adresi", "");
                SamsungServerPort = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Samsung Server Port", "");
                // With an empty default, LG mode stays off unless the setting holds exactly "1";
                // the other flags compared with "1" follow the same rule.
                LGSantralAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Lg Santral Aktif", "");

                YDKontorFiyat = Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                YIKontorFiyat = Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));

                executeProcedure = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Islemlerinde Procedure Kullan", "0");
                threeCxAktif = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "3cx Santral Aktif", "0");
                AlcadIpTvAktif = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Alcad Ip Tv Aktif", "");
                ServerModeAktif = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "ServerMode Aktif", "");


                AvayaSantralAktif = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Avaya Santral Aktif", "");
                CrcGonder = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Crc Gönder", "");
                // 3CX mode connects client and starts ClientOnRead, then opens a second connection
                // to the Samsung address and starts SendCommand on it. Errors are logged here, and
                // the method returns either way, so no later mode runs.
                if (threeCxAktif == "1")
                {
                    try
                    {
                        // This TcpClient constructor connects before returning and throws when the
                        // host cannot be reached, so a failed connect ends in the catch rather
                        // than the else branch. An empty port string also throws, from
                        // Convert.ToInt32.
                        client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                        if (client.Connected)
                        {
                            Task task = new Task(() => { ClientOnRead(client); });
                            task.Start();
                            AddLog("Santral cihazına bağlanıldı. SantralServerIp: " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort, txtBilgiAkisi);
                        }
                        else
                        {
                            AddLog("Santral cihazına bağlanılamadı. SantralServerIp: " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort, txtBilgiAkisi);
                        }
                        // tcpCinCout is a local, so after this block only the SendCommand task
                        // below keeps using it. The 0x05 byte is written before the Connected
                        // check.
                        TcpClient tcpCinCout = new TcpClient();
                        tcpCinCout.Connect(SamsungServerIp, Convert.ToInt32(SamsungServerPort));
                        SendText(tcpCinCout, "\x05");

                        if (tcpCinCout.Connected)
                        {
                            Task task2 = new Task(() => { SendCommand(tcpCinCout); });
                            task2.Start();
                            AddLog("Santral cin/cout aktif: " + SamsungServerIp + " SantralServerPort: " + SamsungServerPort, txtBilgiAkisi);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, txtBilgiAkisi);
                    }
                    return;
                }
                // LG mode re-reads address and port, connects, starts the reader and sends the
                // framed @FFFF string. StartTimer is called even when the client did not connect,
                // because it sits outside the Connected check.
                if (LGSantralAktif == "1")
                {
                    AddLog("Lg Santral Aktif", txtBilgiAkisi);
                    SantralServerIpAdres = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server IP Adresi", "192.168.0.41");
                    SantralServerPort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Port", "5000");
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                    if (client.Connected)
                    {
                        AddLog("Bağlantı sağlandı", txtBilgiAkisi);
                        Task task = new Task(() => { ClientOnRead(client); });
                        task.Start();
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  LG " + Environment.NewLine;
                        SendText(client, "\x02@FFFF\x03");
                    }
                    StartTimer(TMACK, 15000);
                    return;
                }
                AddLog("AlcadIpTvAktif: " + AlcadIpTvAktif, txtBilgiAkisi);
                // Serial mode configures SP from settings, opens it, sends startup strings and
                // optionally starts SendCommand. It returns whether or not the port opened, so no
                // TCP mode is tried.
                if (SerialPortAktif == "1")
                {
                    SerialPortName = ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Santral Port Name", "COM1");
                    SP.PortName = SerialPortName;
                    DataBits = ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "DataBits", "8");
                    Parity = ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Parity", "YOK");
                    SP.BaudRate = Convert.ToInt32(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "BaudRate", "9600"));
                    // YOK maps to None, TEK to Odd and ÇİFT to Even; any other text leaves
                    // SP.Parity as it was.
                    if (Parity == "YOK")
                    {
                        SP.Parity = System.IO.Ports.Parity.None;
                    }
                    else if (Parity == "TEK")
                    {
                        SP.Parity = System.IO.Ports.Parity.Odd;
                    }
                    else if (Parity == "ÇİFT")
                    {
                        SP.Parity = System.IO.Ports.Parity.Even;
                    }
                    // A setting of "7" gives 7 data bits. Non-numeric text makes int.Parse throw
                    // into the outer catch before the port is opened.
                    SP.DataBits = int.Parse(DataBits.ToUpperInvariant());
                    // Both "1.5" and "1,5" select OnePointFive, so either decimal separator in the
                    // settings works. Any other value, including empty, falls to the last branch.
                    if (StopBits == "1")
                    {
                        SP.StopBits = System.IO.Ports.StopBits.One;
                    }
                    else if (StopBits == "1.5" || StopBits == "1,5")
                    {
                        SP.StopBits = System.IO.Ports.StopBits.OnePointFive;
                    }
                    else if (StopBits == "2")
                    {
                        SP.StopBits = System.IO.Ports.StopBits.Two;
                    }
                    else
                    {
                        SP.StopBits = System.IO.Ports.StopBits.None;
                    }
                    SP.Handshake = System.IO.Ports.Handshake.None;
                    // "1" turns DTR on; "2" and every other value leave it off. The setting is
                    // read again for each comparison.
                    if (ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "CDTR", "0") == "1")
                        SP.DtrEnable = true;
                    else if (ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "CDTR", "0") == "2")
                        SP.DtrEnable = false;
                    else
                        SP.DtrEnable = false;
                    if (ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "CRTS", "0") == "1")
                        SP.RtsEnable = true;
                    else
                        SP.RtsEnable = false;
                    // SerialPort timeouts are in milliseconds, so the defaults allow 6 seconds for
                    // reads and 2 seconds for writes.
                    SP.ReadTimeout = Convert.ToInt32(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Seri Port Read Time Out", "6000"));
                    SP.WriteTimeout = Convert.ToInt32(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Seri Port Write Time Out", "2000"));
                    AddLog("SP.ReadTimeout: " + SP.ReadTimeout.ToString());
                    AddLog("SP.WriteTimeout: " + SP.WriteTimeout.ToString());
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> SerialPort bağlantısı sağlanıyor..." + Environment.NewLine;
                    // Open throws if the named port does not exist or is already in use; the outer
                    // catch logs that, and no timer or task is started.
                    SP.Open();
                    if (SP.IsOpen)
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı.(Serial Port) COM: " + SerialPortName + " DataBits " + SP.DataBits.ToString() + " Parity: " + SP.Parity.ToString() + " BaudRate: " + SP.BaudRate.ToString() + " StopBits: " + SP.StopBits.ToString() + Environment.NewLine;
                        // With Karel also enabled, the 0x05 byte goes out, the UI thread waits two
                        // seconds, then 0x06 follows. The null TcpClient argument makes SendText
                        // use SP.
                        if (KarelSantralAktif == "1")
                        {
                            SendText(null, "\x05", null, SP);
                            Thread.Sleep(2000);
                            SendText(null, "\x06", null, SP);
                        }
                        // Always true inside this branch, so every serial startup sends the framed
                        // $FFFF string. The TCP branches send @FFFF instead.
                        if (SerialPortAktif == "1")
                        {
                            SendText(null, "\x02$FFFF\x03", null, SP);
                        }
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->  Bağlantı komutu gönderildi. " + Environment.NewLine;
                        // The default "1" means SendCommand starts unless the setting holds
                        // something else. Its null first argument points it at SP.
                        if (ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Cin/Cout Gönder", "1") == "1")
                        {
                            Task t = new Task(() => { SendCommand(null, SP); });
                            t.Start();
                            AddLog("SeriPort Task Start");
                        }
                        StartTimer(TMACK, 15000);
                    }
                    return;
                }
                // ServerOnRead blocks while waiting for a connection, so it runs on its own task,
                // and the handler returns without trying TCP client modes.
                if (ServerModeAktif == "1")
                {
                    AddLog("Server mode aktif", txtBilgiAkisi);
                    Task serverTask = new Task(() => ServerOnRead());
                    serverTask.Start();
                    return;
                }
                // Alcad mode connects with the EASYMPS address and port read above, without the
                // empty or default checks other branches make. It starts both a reader and a
                // sender on the same client.
                if (AlcadIpTvAktif == "1")
                {
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                    if (client.Connected)
                    {
                        Task task = new Task(() => { ClientOnRead(client); });
                        task.Start();
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " IPTV:  ALCAD " + Environment.NewLine;
                        Task taskSendCommand = new Task(() => { SendCommand(client); });
                        taskSendCommand.Start();
                        AddLog("task2 başlatıldı!");

                    }
                    return;
                }
                // Fias mode uses the same listener as server mode, configured by the Server Mode
                // IP and port settings.
                if (SantralFiasAktif == "1")
                {
                    Task taskcreate = new Task(() => ServerOnRead());
                    taskcreate.Start();
                    return;
                }
                // This catch only sees failures in creating or starting the task. An exception
                // thrown inside MdbFileConnect stays in the task and is not logged here.
                if (TelesisSantralAktif == "1")
                {
                    try
                    {
                        Task task = new Task(() => MdbFileConnect());
                        task.Start();
                        AddLog("Telesis santral aktif...", txtBilgiAkisi);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, txtBilgiAkisi);
                        return;
                    }
                    return;
                }
                // Trim lets a flag with stray spaces still match, but the serial flag must be
                // exactly "0". An empty serial setting therefore skips Karel TCP and moves on to
                // the Alcatel check.
                if (KarelSantralAktif.Trim() == "1" && SerialPortAktif == "0")
                {
                    SantralServerIpAdres = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Santral Server IP Adresi", "192.168.0.41");
                    SantralServerPort = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Santral Server Port", "5000");
                    if (SantralServerIpAdres.Trim() == "" || SantralServerIpAdres == "192.168.0.41" || SantralServerPort.Trim() == "")
                    {
                        MessageBox.Show("Ip adresi veya port tanımlanmamış", "AlraLio", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));

                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                    if (client.Connected)
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  KAREL " + Environment.NewLine;
                        try
                        {
                            SendText(client, "\x05");
                            Thread.Sleep(2000);
                            SendText(client, "\x06");
                            if (KarelFiasAktif == "1")
                            {
                                // The LS record carries DA plus a six-digit yyMMdd date and TI
                                // plus HHmmss time, framed by 0x02 and 0x03. At 14:05:09, for
                                // example, the time field reads TI140509.
                                SendText(client, "\x02LS|DA" + DateTime.Now.ToString("yyMMdd") + "|TI" + DateTime.Now.ToString("HHmmss") + "|\x03");
                            }
                        }
                        catch (Exception ex)
                        {
                            txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Başlangıç Komutu Göderilemedi : " + ex.Message + Environment.NewLine;
                        }
                        // The reader starts after the startup sends whether they succeeded or not,
                        // because the catch above only logs the failure.
                        Task task = new Task(() => { ClientOnRead(client); });
                        //continuously read 
                        task.Start();
                        if (ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Cin/Cout Gönder", "1") == "1")
                        {
                            Task tt = new Task(() => { SendCommand(client, SP); });
                            tt.Start();
                        }
                        StartTimer(TMACK, 15000);
                        Thread.Sleep(500);
                    }
                    else
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> TcpClient bağlantısı sağlanamadı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  KAREL " + Environment.NewLine;
                    }
                }
                else if (ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "ALCATEL Santral TCP/IP Aktif", "0") == "1")
                {
                    // Alcatel is tried only when the Karel condition failed. It checks its flag by
                    // reading the setting again rather than using AlcatelSantralAktif.
                    SantralServerIpAdres = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server IP Adresi", "");
                    SantralServerPort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Port", "5000");
                    // Unlike Karel and NEC, this check accepts 192.168.0.41. A missing value is
                    // only logged, with no message box.
                    if (SantralServerIpAdres.Trim() == "" || SantralServerPort.Trim() == "")
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> SantralServerIpAdres " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort + " HOTELID = " + HotelId + Environment.NewLine;
                        AddLog("Ip adresi veya port tanımlanmamış");
                        return;
                    }
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));

                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                    if (client.Connected)
                    {
                        SendText(client, "\x02@FFFF\x03");
                        // Alcatel waits 30000 instead of 15000. Its reader is kept in _task, the
                        // one task the outer catch disposes.
                        StartTimer(TMACK, 30000);
                        _task = new Task(() => { ClientOnRead(client); });
                        //continuously read 
                        _task.Start();
                        Task task = new Task(() => { SendCommand(client); });
                        task.Start();
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  ALCATEL " + Environment.NewLine;
                    }
                    else
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> TcpClient bağlantısı sağlanamadı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  ALCATEL " + Environment.NewLine;

                    }
                }
                // NEC, Samsung and Avaya are separate ifs, so each can run after the Karel or
                // Alcatel branch and replace client. StartTimer runs even when the connection
                // check fails.
                if (NecSantralAktif == "1")
                {
                    SantralServerIpAdres = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server IP Adresi", "192.168.0.41");
                    SantralServerPort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Port", "5000");
                    if (SantralServerIpAdres.Trim() == "" || SantralServerIpAdres == "192.168.0.41" || SantralServerPort.Trim() == "")
                    {
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> SantralServerIpAdres " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort + " HOTELID = " + HotelId + Environment.NewLine;
                        MessageBox.Show("Ip adresi veya port tanımlanmamış", "AlraLio", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));

                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlanıyor..." + Environment.NewLine;
                    if (client.Connected)
                    {
                        Task task = new Task(() => { ClientOnRead(client); });
                        //continuously read 
                        task.Start();
                        txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  NEC " + Environment.NewLine;
                        // The reader is already running when the 0x05, pause, 0x06 sequence is
                        // sent, so replies to it go to ClientOnRead.
                        SendText(client, "\x05");
                        Thread.Sleep(2000);
                        SendText(client, "\x06");
                    }
                    StartTimer(TMACK, 15000);
                }
                // Samsung mode stores a new, unconnected TcpClient in client and hands the same
                // object to the Samsung model. SendCommand below receives that object too, while
                // Smg reads on its own task. The CDR port is fixed at "10306", and any failure is
                // logged by the catch.
                if (SamsungYeniAktif == "1")
                {
                    try
                    {
                        client = new TcpClient();
                        Smg = new AlraLio.Models.Samsung();
                        Smg._SamsungClient = client;
                        Smg.txt = txtBilgiAkisi;
                        Smg.txt2 = txtLogs;
                        Smg._HotelId = HotelId;
                        Smg.HotelId = HotelId;
                        Smg.ElkUserName = _User;
                        Smg.ElkPassword = _Password;
                        Smg.loginToken = loginToken;
                        Smg.YurtDisiKontorFiyati = YDKontorFiyat;
                        Smg.YurtIciKontorFiyati = YIKontorFiyat;
                        Smg.WriteLog = txtBilgiAkisi;
                        Smg.ClientServerIp = SamsungServerIp;
                        Smg.ClientServerPort = SamsungServerPort;
                        Smg.CdrServerIp = SamsungServerIp;
                        Smg.CdrServerPort = "10306";
                        Smg.loginToken = loginToken;
                        // The delegate lets the Samsung model send bodies through this form's post
                        // method.
                        Smg.Post = body => post(body);
                        //SANTRAL
                        Smg.SantralUserName = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Samsung Server UserName", "ELKT");
                        Smg.SantralPassword = ReadExeIni(HotelId, "EASYMPS", "SANTRAL", "Samsung Server Password", "ELKT");
                        AddLog("SantralUserName: " + Smg.SantralUserName, txtBilgiAkisi);
                        // Called before either task is created, so an exception here skips both
                        // tasks and the timer and is logged by the catch below.
                        Smg.TcpClientConnect();
                        Task task = new Task(() => Smg.ClientOnRead());
                        task.Start();
                        Task tt = new Task(() => { SendCommand(client, SP); });
                        tt.Start();
                        StartTimer(TMACK, 15000);
                    }
                    catch (Exception ex)
                    {
                        AddLog(ex.Message, txtBilgiAkisi);
                    }
                }
                // Avaya connects without address checks and sends the LS record without the 0x02
                // and 0x03 framing used by Karel. It then starts the reader, with no timer.
                if (AvayaSantralAktif == "1")
                {
                    SantralServerIpAdres = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server IP Adresi", "192.168.0.41");
                    SantralServerPort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Port", "5000");
                    client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
                    SendText(client, "LS|DA" + DateTime.Now.ToString("yyMMdd") + "|TI" + DateTime.Now.ToString("HHmmss") + "|");
                    Task task = new Task(() => { ClientOnRead(client); });
                    //continuously read 
                    task.Start();
                }
            }

            catch (Exception ex)
            {
                if (_task != null)
                {
                    _task.Dispose();
                }
                AddLog(ex.Message, txtBilgiAkisi);
            }
        }

        /// <summary>
        /// Listens on the configured address and port (port defaults to 9622) and serves one peer
        /// at a time. Each received chunk is logged, upper-cased and passed to processCommand, and
        /// a message XML element is written back. When Read returns 0, the peer is closed and,
        /// after a one-second pause, the next one is accepted. Only an exception ends the loop; it
        /// is logged and the listener is stopped.
        /// </summary>
        public void ServerOnRead()
        {
            try
            {
                ServerModeIp = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Mode IP Adresi", "");
                ServerModePort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Mode Port", "9622");
                AddLog("Server Ip: " + ServerModeIp + " Server Port: " + ServerModePort, txtBilgiAkisi);
                // With the empty default address, IPAddress.Parse throws, so the catch below logs
                // it before any listener exists.
                IPAddress localAddr = IPAddress.Parse(ServerModeIp);
                AddLog("Starting TCP listener... " + ServerModeIp + ":" + ServerModePort, txtBilgiAkisi);
                listener = new TcpListener(localAddr, Convert.ToInt32(ServerModePort));
                listener.Start();
                AddLog("Server is listening", txtBilgiAkisi);
                AddLog("Waiting for a connection...", txtBilgiAkisi);
                AddLog("Waiting for a connection...", txtLogs);
                // This local client shadows the form's client field, so connections accepted here
                // never replace the one other modes use.
                TcpClient client = listener.AcceptTcpClient();
                AddLog("Server connection success", txtBilgiAkisi);
                Byte[] bytes = new Byte[256];
                String data = null;
                while (true)
                {
                    AddLog("Reading data...", txtBilgiAkisi);
                    AddLog("NetworkStream 1", txtBilgiAkisi);
                    // Runs once per accepted peer, since the inner loop only exits when that peer
                    // closes.
                    NetworkStream stream = client.GetStream();
                    AddLog("NetworkStream 2", txtBilgiAkisi);
                    int i;
                    string response = "";
                    while ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
                    {
                        // Only the i bytes just read are decoded, as ASCII. A message longer than
                        // 256 bytes, or one split by TCP, arrives as several chunks, and each
                        // chunk gets its own reply.
                        data = Encoding.ASCII.GetString(bytes, 0, i);
                        AddLog("Received: " + data, txtBilgiAkisi);
                        data = data.ToUpper();
                        string metod = processCommand(data);
                        XmlDocument xml = new XmlDocument();
                        // The reply is a message root with command, name, room, pms_id and
                        // language children holding the constant values below. Its OuterXml starts
                        // with <message><command>checkin</command> and is encoded as UTF-8.
                        XmlElement mes = (XmlElement)xml.AppendChild(xml.CreateElement("message"));
                        mes.AppendChild(xml.CreateElement("command")).InnerText = "checkin";
                        mes.AppendChild(xml.CreateElement("name")).InnerText = "Jane Sample";
                        mes.AppendChild(xml.CreateElement("room")).InnerText = "125";
                        mes.AppendChild(xml.CreateElement("pms_id")).InnerText = "397956";
                        mes.AppendChild(xml.CreateElement("language")).InnerText = "en";
                        response = mes.OuterXml;
                        Byte[] msg = Encoding.UTF8.GetBytes(response);
                        // A failed write is swallowed, and reading continues on the same stream.
                        try
                        {
                            stream.Write(msg, 0, msg.Length);
                            AddLog("Gönderilen Tcp Paketi: " + response, txtBilgiAkisi);
                        }
                        catch
                        { }
                        AddLog("Sent: " + data, txtBilgiAkisi);
                    }
                    client.Close();
                    Thread.Sleep(1000);
                    AddLog("AcceptTcpClient 1", txtBilgiAkisi);
                    client = listener.AcceptTcpClient();
                    AddLog("AcceptTcpClient 2", txtBilgiAkisi);
                }
            }
            catch (Exception ex)
            {
                AddLog("Error: " + ex.Message, txtBilgiAkisi);
                listener?.Stop();
            }
        }
        public bool TcpRefresh()
        {
            SantralServerIpAdres = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server IP Adresi", "192.168.0.41");
            SantralServerPort = ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "Santral Server Port", "5000");
            if (SantralServerIpAdres.Trim() == "" || SantralServerIpAdres == "192.168.0.41" || SantralServerPort.Trim() == "")
            {
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> SantralServerIpAdres " + SantralServerIpAdres + " SantralServerPort: " + SantralServerPort + " HOTELID = " + HotelId + Environment.NewLine;
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Ip adresi veya port tanımlanmamış  IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  NEC " + Environment.NewLine;

                return false;
            }
            client = new TcpClient(SantralServerIpAdres, Convert.ToInt32(SantralServerPort));
            if (client.Connected)
            {
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı tekrar sağlandı... IP: " + SantralServerIpAdres + " Port: " + SantralServerPort + " SANTRAL:  NEC " + Environment.NewLine;
                SendText(client, "\x05");
                Thread.Sleep(2000);
                SendText(client, "\x06");
                return true;
            }
            // Reached only when the constructor returned without a connection.
            return client.Connected;
        }
        /// <summary>
        /// Opens a serial port with fixed values: COM4, 9600 baud, 8 data bits, no parity, one stop
        /// bit and a 1000 ms write timeout. Because the values are fixed, the parity and stop bit
        /// chains always take their first branch. It sets SerialPortAktif to "1" and clears
        /// KarelSantralAktif for other code that reads those fields. Open failures propagate to the
        /// caller, and StartTimer runs even when the port did not open.
        /// </summary>
        public void SanalTest()
        {
            string DataBits = "";
            string StopBits = "";
            string Parity = "";
            SerialPortAktif = "1";
            KarelSantralAktif = "";
            CmdDelayTime = "1000";
            StopBits = "1";
            txtBilgiAkisi.MaxLength = int.MaxValue;
            txtCInOutIslemleri.MaxLength = int.MaxValue;
            if (SerialPortAktif == "1")
            {
                SerialPortName = "COM4";
                SP.PortName = SerialPortName;
                DataBits = "8";
                Parity = "YOK";
                SP.BaudRate = Convert.ToInt32("9600");
                if (Parity == "YOK")
                {
                    SP.Parity = System.IO.Ports.Parity.None;
                }
                else if (Parity == "TEK")
                {
                    SP.Parity = System.IO.Ports.Parity.Odd;
                }
                else if (Parity == "ÇİFT")
                {
                    SP.Parity = System.IO.Ports.Parity.Even;
                }
                SP.DataBits = int.Parse(DataBits.ToUpperInvariant());
                if (StopBits == "1")
                {
                    SP.StopBits = System.IO.Ports.StopBits.One;
                }
                else if (StopBits == "1.5" || StopBits == "1,5")
                {
                    SP.StopBits = System.IO.Ports.StopBits.OnePointFive;
                }
                else if (StopBits == "2")
                {
                    SP.StopBits = System.IO.Ports.StopBits.Two;
                }
                else
                {
                    SP.StopBits = System.IO.Ports.StopBits.None;
                }
                SP.Handshake = System.IO.Ports.Handshake.None;
                SP.WriteTimeout = 1000;
                txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> SerialPort bağlantısı sağlanıyor..." + Environment.NewLine;
                SP.Open();
                if (SP.IsOpen)
                {
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "--> Bağlantı sağlandı.(Serial Port) COM: " + SerialPortName + " DataBits " + SP.DataBits.ToString() + " Parity: " + SP.Parity.ToString() + " BaudRate: " + SP.BaudRate.ToString() + " StopBits: " + SP.StopBits.ToString() + Environment.NewLine;
                    // Sends the framed @FFFF string, not the $FFFF string that Form1_Shown uses
                    // for serial startup.
                    SendText(null, "\x02@FFFF\x03", null, SP);
                    txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->  Bağlantı komutu gönderildi. " + Environment.NewLine;
                }
                StartTimer(TMACK, 15000);
            }
        }
        #endregion

        /// <summary>
        /// The handler body is empty, so clicking this menu item has no effect.
        /// </summary>
        private void genelParametrelerToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
    }
}
