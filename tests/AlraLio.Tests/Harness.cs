/*
 * Starts the real FrmMain against an in-process PMS server and a loopback PBX fake, and gives
 * tests access to both. Pms runs PmsServer on a free port with seed.json, and lets tests read and
 * edit its tables under the list's lock. FakePbx accepts the program's links, records every byte
 * sent on them, and writes lines back on the newest link. App owns one shared STA UI thread, shows
 * the form on it, and polls every 100 ms to answer the login dialog and close message boxes.
 * Reflect reaches the form's private members; Wait polls conditions. Test parallelism is turned
 * off for the assembly, so cases never overlap on the one UI thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using PmsApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlraLio.Tests
{
    public static class Reflect
    {
        /// <summary>
        /// Instance members of any visibility; static members are not found.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(this object o, string name)
        {
            // A field is tried before a property. If neither exists, GetProperty returns null and
            // the call throws NullReferenceException.
            var field = o.GetType().GetField(name, All);
            return (T)(field != null ? field.GetValue(o) : o.GetType().GetProperty(name, All).GetValue(o));
        }

        public static void Set(this object o, string name, object value)
        {
            var field = o.GetType().GetField(name, All);
            if (field != null) field.SetValue(o, value);
            else o.GetType().GetProperty(name, All).SetValue(o, value);
        }

        public static object Call(this object o, string name, params object[] args)
        {
            // Unwraps TargetInvocationException so the test sees the method's own exception. The
            // name must match exactly one method, since GetMethod throws AmbiguousMatchException
            // on overloads.
            try { return o.GetType().GetMethod(name, All).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
    }

    public static class Wait
    {
        public static bool Until(Func<bool> done, int ms = 20000)
        {
            // The condition is checked before the deadline, so one that is already true returns at
            // once. Otherwise it is polled every 100 ms, and false comes back once ms have passed;
            // the default 20000 allows about 200 polls.
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose a free loopback port. The listener is stopped at once so
            // the caller can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    public static class Line
    {
        // A fixed-width PBX line: pairs of (position, text) laid over spaces
        public static string Fixed(int length, params object[] fields)
        {
            // Starts as length spaces, and each pair writes its text from the given index:
            // Fixed(10, 2, "ab") gives "  ab      ". Fields must come in (int, string) pairs, and
            // each text must end within length, or the cast, fields[i + 1] or the StringBuilder
            // indexer throws.
            var line = new StringBuilder(new string(' ', length));
            for (int i = 0; i < fields.Length; i += 2)
            {
                string text = (string)fields[i + 1];
                for (int j = 0; j < text.Length; j++)
                    line[(int)fields[i] + j] = text[j];
            }
            return line.ToString();
        }
    }

    // The PMS stand-in of stubs/PmsApi on a free loopback port, with its seed data
    public sealed class Pms
    {
        public readonly PmsServer Server;
        public readonly string Url;

        public Pms()
        {
            // Sets tr-TR for this thread and as the default for threads created later, so the app
            // under test formats numbers with a decimal comma.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            int port = Wait.FreePort();
            // seed.json is read from the test output folder, so every Pms starts from the same
            // rows.
            Server = new PmsServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            Server.Log = TextWriter.Null;
            Server.Start(port);
            Url = "http://127.0.0.1:" + port + "/";
        }

        public Pms Config(string key, string value)
        {
            var config = Table("HOTEL_CONFIG");
            lock (config)
            {
                // Replaces any row with the same KEYSTR, so a key holds a single value. It locks
                // the same list object that Rows locks.
                config.RemoveAll(r => (string)r["KEYSTR"] == key);
                config.Add(new JObject { ["KEYSTR"] = key, ["CURRENTVALUE"] = value });
            }
            return this;
        }

        public List<JObject> Table(string name) => Server.Table(name);

        public JObject[] Rows(string name)
        {
            var table = Table(name);
            // Returns a copy taken under the lock, so the caller can enumerate while the server
            // changes the list.
            lock (table) return table.ToArray();
        }

        public JObject WaitRow(string table, Func<JObject, bool> match, int ms = 20000)
        {
            JObject row = null;
            // Returns the first matching row, or null if none appears within ms.
            Wait.Until(() => (row = Rows(table).FirstOrDefault(match)) != null, ms);
            return row;
        }
    }

    // A PBX on a loopback port: records what the program sends, plays lines to it
    public sealed class FakePbx
    {
        private readonly TcpListener listener;
        /// <summary>
        /// Links in accept order; the newest is last, and SendRaw and Drop act on it.
        /// </summary>
        private readonly List<TcpClient> connections = new List<TcpClient>();
        /// <summary>
        /// Data from every link is appended here, in arrival order.
        /// </summary>
        private readonly StringBuilder received = new StringBuilder();
        public readonly int Port;

        public FakePbx(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // An endless accept loop, with one reader thread per link. All are background threads,
            // so they never keep the test process alive.
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (connections) connections.Add(client);
                    new Thread(() => Read(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Read(TcpClient client)
        {
            var buffer = new byte[4096];
            try
            {
                int n;
                // Each read is decoded as ASCII on its own. Any error, such as the link being
                // closed by Drop, ends the reader silently.
                while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                    lock (received) received.Append(Encoding.ASCII.GetString(buffer, 0, n));
            }
            catch (Exception) { }
        }

        public string Received { get { lock (received) return received.ToString(); } }
        public int Connections { get { lock (connections) return connections.Count; } }

        /// <summary>
        /// Frames a line as STX, line, CR LF, ETX.
        /// </summary>
        public void Play(string line) => SendRaw("\u0002" + line + "\r\n\u0003");

        public void SendRaw(string text)
        {
            // Waits up to 20 s for a link. If none arrived, connections.Last() throws
            // InvalidOperationException.
            Wait.Until(() => Connections > 0);
            TcpClient last;
            lock (connections) last = connections.Last();
            var bytes = Encoding.ASCII.GetBytes(text);
            last.GetStream().Write(bytes, 0, bytes.Length);
        }

        // The PBX closes its side of the newest link, as it does when it restarts
        public void Drop() { lock (connections) connections.Last().Close(); }

        /// <summary>
        /// A substring search over everything ever received, so text from an earlier step also
        /// matches.
        /// </summary>
        public bool WaitFor(string text, int ms = 20000) => Wait.Until(() => Received.Contains(text), ms);
    }

    // AlraLio as its users start it: FrmMain shown on the UI thread, the login dialog answered, message boxes read and closed.
    // Mono's WinForms serves one UI thread at a time: all runs share it, and a new one starts after Application.Exit() ends it.
    public sealed class App
    {
        /// <summary>
        /// These three static fields are shared by every App: one UI thread, the control used to
        /// post work to it, and the newest App.
        /// </summary>
        private static Thread uiThread;
        private static Control marshal;
        private static App current;
        public FrmMain Form;
        public readonly List<string> Messages = new List<string>();
        public volatile bool Shown;
        private string url, password;
        private bool cancel;

        /// <summary>
        /// Also true when the UI thread has died, such as after Application.Exit.
        /// </summary>
        public bool Ended => Form != null && (Form.IsDisposed || !uiThread.IsAlive);

        private static void EnsureUi()
        {
            // A live UI thread is reused; otherwise a new one is started.
            if (uiThread != null && uiThread.IsAlive) return;
            var ready = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                // marshal is created on the UI thread, so BeginInvoke from a test thread runs
                // there. ready is set only after that, so Start never posts to an uncreated
                // control.
                marshal = new Control();
                marshal.CreateControl();
                // A WinForms timer ticks on the UI thread, so Answer can touch dialogs directly.
                // current?.Answer serves only the newest App.
                var answerer = new System.Windows.Forms.Timer { Interval = 100 };
                answerer.Tick += (s, e) => current?.Answer();
                answerer.Start();
                ready.Set();
                // Run without a form keeps the message loop going after forms close, until
                // Application.Exit.
                Application.Run();
            });
            uiThread.CurrentCulture = new CultureInfo("tr-TR");
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            ready.WaitOne();
        }

        public static App Start(Pms pms, string password = "1234", bool cancel = false, bool waitShown = true)
        {
            EnsureUi();
            // current is set before the form is created, so a login dialog shown during startup is
            // answered by this App.
            var app = current = new App { url = pms.Url, password = password, cancel = cancel };
            marshal.BeginInvoke(new Action(() =>
            {
                app.Form = new FrmMain();
                app.Form.Shown += (s, e) => app.Shown = true;
                try { app.Form.Show(); }
                catch (ObjectDisposedException) { } // Application.Exit() inside Form1_Load
            }));
            if (waitShown)
                Assert.True(Wait.Until(() => app.Shown || app.Ended, 60000), "the main window never came");
            return app;
        }

        private void Answer()
        {
            // Only forms on this thread are handled. ToList copies the list, because closing a
            // form changes OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
            {
                // The ok check stops a second click once the dialog has accepted. Tenant and user
                // are fixed; password, url and cancel come from Start.
                if (f is FrmLogin && f.Visible && !f.Get<bool>("ok"))
                {
                    f.Get<TextBox>("txtTenant").Text = "1001";
                    f.Get<TextBox>("txtUser").Text = "admin";
                    f.Get<TextBox>("txtPassword").Text = password;
                    f.Get<TextBox>("txtEndPointUrl").Text = url;
                    f.Get<Button>(cancel ? "btnCancel" : "btnOk").PerformClick();
                }
                else if (f.GetType().Name == "MessageBoxForm")
                {
                    lock (Messages) Messages.Add(f.Get<string>("msgbox_text"));
                    f.Close();
                }
            }
        }

        public string[] MessageTexts { get { lock (Messages) return Messages.ToArray(); } }

        /// <summary>
        /// Invoke waits for the action to finish on the UI thread and passes its exception back to
        /// the caller.
        /// </summary>
        public void Ui(Action action) => Form.Invoke(action);
        public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

        public string Text(string box) => Ui(() => Form.Get<TextBox>(box).Text);

        // Parks the read loops of this run, so that the next case has the machine to itself: ClientOnRead connects
        // again when its link closes and polls TMACK.Enabled on every pass, without pause
        public void Stop()
        {
            if (Ended) return;
            // The real timer is stopped on the UI thread before its field is swapped.
            Ui(() => Form.Get<System.Windows.Forms.Timer>("TMACK").Stop());
            Form.Set("TMACK", new ParkingTimer());
            // Closing the links sends the read loops to their reconnect path, where they read
            // TMACK.Enabled and block.
            Form.Get<TcpClient>("client")?.Close();
            var samsung = Form.Get<AlraLio.Models.Samsung>("Smg");
            samsung?.Client?.Close();
            samsung?.CdrClient?.Close();
            // Gives the loops half a second to reach the parked timer.
            Thread.Sleep(500);
        }

        private sealed class ParkingTimer : System.Windows.Forms.Timer
        {
            /// <summary>
            /// The Enabled getter never returns, so any thread that reads it blocks for good; it
            /// must never be read on the UI thread.
            /// </summary>
            public override bool Enabled { get { Thread.Sleep(Timeout.Infinite); return false; } }
        }
    }
}
