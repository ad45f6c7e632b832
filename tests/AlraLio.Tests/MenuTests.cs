/*
 * Exercises the main form's menu items and buttons on the UI thread. It covers resending
 * check-ins, the field-definition editor over CentralFields.json, the manual command-test box, and
 * the log boxes with their copy, clear and exit items. Clicks go through App.Ui and PerformClick.
 * Message boxes are recorded by App's answerer, so tests poll MessageTexts for them. The file a
 * test edits is restored in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlraLio.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The item is a private field looked up by name, and is clicked on the UI thread.
        /// </summary>
        static void Click(App app, string item) => app.Ui(() => app.Form.Get<ToolStripMenuItem>(item).PerformClick());

        [Fact]
        public void Send_again_deletes_the_hotels_check_in_rows()
        {
            var pms = new Pms();
            var app = Setup.Quiet(pms);
            Click(app, "checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem");

            // The rows are already gone when the click returns; the message is polled, since the
            // answerer records it on a later tick.
            Assert.Empty(pms.Rows("HOTEL_INTERFACE_CHECKIN"));
            Assert.True(Wait.Until(() => app.MessageTexts.Contains("İşlem Tamamlandı!")));
        }

        [Theory]
        [InlineData("gorusmeAlanBasSonTanimlariToolStripMenuItem")]
        [InlineData("alanBasSonTanimlamalariToolStripMenuItem")]
        public void Field_definitions_show_and_save_the_CentralFields_json_keys(string item)
        {
            // The shipped text is kept, so the finally block can restore it.
            string file = FrmMain.AppFilePath(@"\CentralFields.json");
            string shipped = File.ReadAllText(file);
            var app = Setup.Quiet(new Pms());
            try
            {
                Click(app, item);
                // Both menu items must open a single FrmGorusmeAlanBasSonTanimlari; Single fails
                // on none or more than one.
                var form = app.Ui(() => Application.OpenForms.OfType<FrmGorusmeAlanBasSonTanimlari>().Single());
                var grid = form.Get<DataGridView>("dgvAlanlar");
                // Rows are keyed by their first cell, so two rows with the same name would make
                // ToDictionary throw.
                var rows = app.Ui(() => grid.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => r));
                Assert.Equal("O", app.Ui(() => (string)rows["Room Status Kodu"].Cells[1].Value));
                Assert.Contains("Telefon Numarası Başlangıç", rows.Keys);
                Assert.Contains("Misafir Adı Uzunluk", rows.Keys);

                app.Ui(() =>
                {
                    // Edit, save and close run in one UI call, so the form is closed before the
                    // file is read back.
                    rows["Dahili Başlangıç"].Cells[1].Value = "38";
                    form.Get<Button>("btnKaydet").PerformClick();
                    form.Close();
                });
                // The edited key holds the new value, and an untouched key keeps its value.
                Assert.Equal("38", app.Form.JsonReadFile(@"\CentralFields.json", "Dahili Başlangıç"));
                Assert.Equal("O", app.Form.JsonReadFile(@"\CentralFields.json", "Room Status Kodu"));
            }
            finally
            {
                // Restores the shipped file even when an assert fails, so later cases read the
                // original keys.
                File.WriteAllText(file, shipped);
            }
        }

        [Theory]
        [InlineData("", "\u0002G 101\u0003")]
        [InlineData("cbxCrc", "\u0002G 101{XOR}\u0003")]
        [InlineData("CBCS", "\u0002G 101{SUM}\u0003")]
        public void Komut_Test_sends_the_typed_command_as_the_boxes_say(string box, string expected)
        {
            var pbx = new FakePbx();
            var app = Setup.Quiet(new Pms());
            // The form's client is replaced with a fresh link to the fake.
            app.Form.Set("client", new TcpClient("127.0.0.1", pbx.Port));
            app.Ui(() =>
            {
                app.Form.Get<TextBox>("txtKomutTest").Text = "G 101";
                if (box != "") app.Form.Get<CheckBox>(box).Checked = true;
                // The click handler is invoked directly with its button and empty event args.
                app.Form.Call("button3_Click", app.Form.Get<Button>("button3"), EventArgs.Empty);
            });
            // For "G 101", {XOR} becomes "57" and {SUM} becomes "F9"; with no box checked, the
            // frame carries no checksum.
            expected = expected.Replace("{XOR}", "G 101".Aggregate(0, (x, c) => x ^ c).ToString("X"))
                .Replace("{SUM}", ((byte)"G 101".Sum(c => c)).ToString("X"));
            Assert.True(pbx.WaitFor(expected, 5000));
            // Equal rather than Contains, so nothing else may be sent on this link.
            Assert.Equal(expected, pbx.Received);
        }

        [Fact]
        public void Logs_go_to_their_tab_and_file_and_the_menus_copy_and_clear_them()
        {
            var app = Setup.Quiet(new Pms());
            app.Form.AddLog("günlük deneme satırı");
            Assert.Contains("günlük deneme satırı", app.Text("txtLogs"));
            // The folder is Log, year, two-digit month, then day without padding, under the
            // current directory; the file name ends in _txtLogs.txt.
            string folder = Path.Combine("Log", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString());
            Assert.Contains(Directory.GetFiles(folder, "*_txtLogs.txt"), f => File.ReadAllText(f).Contains("günlük deneme satırı"));

            Click(app, "bilgiAkışıKopyalaToolStripMenuItem");
            Assert.True(Wait.Until(() => app.MessageTexts.Contains("Hafızaya Kopyalandı!")));

            Click(app, "resetLogToolStripMenuItem");
            Assert.Equal("", app.Text("txtBilgiAkisi"));
            Assert.Equal("", app.Text("txtCInOutIslemleri"));

            // Setting 40000 characters must leave the box empty.
            app.Ui(() => app.Form.Get<TextBox>("txtLogs").Text = new string('x', 40000));
            Assert.Equal("", app.Text("txtLogs"));

            // a log box that keeps failing: AddLog gives up instead of calling itself for ever
            app.Form.Set("txtLogs", new BrokenBox());
            // Passes if AddLog returns while every access to the box throws.
            app.Form.AddLog("kutu bozuk");

            Click(app, "cikisToolStripMenuItem");
            // Exit ends the app, so the next App.Start has to start a new UI thread.
            Assert.True(Wait.Until(() => app.Ended));
        }

        class BrokenBox : TextBox
        {
            /// <summary>
            /// Every read or write of Text throws.
            /// </summary>
            public override string Text { get => throw new ObjectDisposedException("txtLogs"); set => throw new ObjectDisposedException("txtLogs"); }
        }
    }
}
