/*
 * Tests the serial-port PBX path over a pseudo-terminal pair made by socat: the program opens one
 * end as its port, and the test reads and writes the other. Start writes the configuration that
 * selects the serial port. Because the data-received handler is raised by hand, each played line
 * must be followed by that call before results are checked. One test covers the opening
 * keep-alive, call recording with its price, the timer keep-alive and a wake-up frame with its
 * checksum. The other checks a check-in frame sent with default port settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace AlraLio.Tests
{
    // A socat pty pair: the program opens one end as its serial port (the runner has the modem-line
    // stand-in of stubs/serial preloaded), the test plays the PBX on the other
    public sealed class Pty
    {
        /// <summary>
        /// Both are link paths that socat creates, not the pty device names themselves.
        /// </summary>
        public readonly string ProgramEnd, PbxEnd;
        private readonly StringBuilder received = new StringBuilder();
        private readonly FileStream writer;

        public Pty()
        {
            // A random eight-character suffix keeps parallel tests from sharing link paths.
            string id = "/tmp/alralio-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ProgramEnd = id + "-program";
            PbxEnd = id + "-pbx";
            Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + ProgramEnd + " pty,raw,echo=0,link=" + PbxEnd) { UseShellExecute = false });
            // socat creates the links on its own schedule, so the constructor waits up to five
            // seconds for both before opening either.
            Assert.True(Wait.Until(() => File.Exists(PbxEnd) && File.Exists(ProgramEnd), 5000), "socat gave no pty pair");
            writer = new FileStream(PbxEnd, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            // A second stream on the same end is read by a background thread, which appends
            // everything under the lock that Received also takes until Read returns zero.
            var reader = new FileStream(PbxEnd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            new Thread(() =>
            {
                var buffer = new byte[1024];
                int n;
                while ((n = reader.Read(buffer, 0, buffer.Length)) > 0)
                    lock (received) received.Append(Encoding.ASCII.GetString(buffer, 0, n));
            }) { IsBackground = true }.Start();
        }

        public string Received { get { lock (received) return received.ToString(); } }

        public bool WaitFor(string text) => Wait.Until(() => Received.Contains(text));

        public void Play(string line)
        {
            // Each played line is framed as STX, the text, CR LF, then ETX.
            var bytes = Encoding.ASCII.GetBytes("\u0002" + line + "\r\n\u0003");
            writer.Write(bytes, 0, bytes.Length);
            writer.Flush();
        }
    }

    public class SerialTests
    {
        static App Start(Pms pms, Pty pty, bool portSettings = true)
        {
            pms.Config("KAREL Santral TCP/IP Aktif", "0").Config("Santral Port Aktif", "1").Config("Santral Port Name", pty.ProgramEnd).Config("Cin/Cout Gönder", "0");
            if (portSettings)
                pms.Config("BaudRate", "9600").Config("DataBits", "8").Config("StopBits", "1");
            return App.Start(pms);
        }

        // Mono never raises SerialPort.DataReceived: the test raises it as the framework would
        static void DataReceived(App app) => app.Form.Call("SP_DataReceived", app.Form.Get<SerialPort>("SP"), null);

        [Fact]
        public void A_serial_port_PBX_is_opened_kept_and_its_call_lines_recorded()
        {
            var pms = new Pms();
            var pty = new Pty();
            var app = Start(pms, pty);
            Assert.True(pty.WaitFor("\u0002$FFFF\u0003"), pty.Received);

            pty.Play(Setup.KarelCall("101", "05321234567", "00:01:30"));
            DataReceived(app);
            var row = Setup.Call(pms, "101");
            Assert.Equal("90", (string)row?["DURATION"]);
            Assert.Equal("4.5", (string)row["PRICE"]);

            // Counting the pieces split on '$' gives a baseline, and the tick must add at least
            // one more '$' frame.
            int keepAlives = pty.Received.Split('$').Length;
            app.Ui(() => app.Form.Call("TMACK_Tick", null, EventArgs.Empty));
            Assert.True(Wait.Until(() => pty.Received.Split('$').Length > keepAlives), pty.Received);

            string wakeup = "K101 I 101 \r\n";
            app.Form.Call("SendWakeUp", null, app.Form.Get<SerialPort>("SP"));
            // The expected checksum is the low byte of the sum of the character codes in unpadded
            // hex: a sum of 0x3A5 gives "A5", and a sum of 0x105 gives "5".
            Assert.True(pty.WaitFor("\u0002" + wakeup + ((byte)wakeup.Sum(c => c)).ToString("X") + "\u0003"), pty.Received);
            // A doubled STX would mean the frame start was written twice.
            Assert.DoesNotContain("\u0002\u0002", pty.Received);
            app.Form.Get<SerialPort>("SP").Close();
        }

        [Fact]
        public void Avaya_check_ins_go_out_on_the_serial_port()
        {
            var pms = new Pms();
            var pty = new Pty();
            var app = Start(pms, pty, portSettings: false);     // BaudRate, DataBits and StopBits unset: the port opens with the defaults
            app.Form.Set("AvayaSantralAktif", "1");
            var sp = app.Form.Get<SerialPort>("SP");

            app.Form.Call("CheckInGonder", null, sp);
            // The guest name is padded on the right to 20 characters before the closing fields.
            string command = "GI|G#5001|RN101|GSN|GLEA|GN" + "YILMAZ AHMET".PadRight(20) + "|SF|";
            // This checksum is the XOR of every character of the command, written in unpadded hex.
            Assert.True(pty.WaitFor(command + command.Aggregate(0, (x, c) => x ^ c).ToString("X")), pty.Received);
            sp.Close();
        }
    }
}
