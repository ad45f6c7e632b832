/*
 * Tests the start-up path: a normal login that shows the main window, two login failures that must
 * end the program with a message, and cancelling the login. Each ending case waits up to thirty
 * seconds for the program to exit before checking what it showed or stored.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AlraLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void Login_asks_the_department_definitions_and_shows_the_main_window()
        {
            var pms = new Pms().Config("KAREL Santral TCP/IP Aktif", "0");
            var app = App.Start(pms);

            Assert.False(app.Ended);
            Assert.True(app.Ui(() => app.Form.Visible));
            Assert.Equal(7, app.Ui(() => app.Form.Get<TabControl>("tCInterFace").TabPages.Count));
            Assert.Contains("Departman/Gelir Grubu Tanımlı!", app.Text("txtBilgiAkisi"));
            Assert.Equal("1001", app.Form.Get<string>("HotelId"));
            Assert.False(string.IsNullOrEmpty(app.Form.Get<string>("loginToken")));
            app.Stop();
        }

        /// <summary>
        /// Each row breaks one input: the first pairs a wrong password with a set department, the
        /// second pairs the right password with an empty department field.
        /// </summary>
        [Theory]
        [InlineData("yanlış", "12", "LoginToken is invalid")]
        [InlineData("1234", "", "Santral Departman/Gelir Grubu Tanımlı Değil!")]
        public void Login_errors_end_in_the_programs_message_and_exit(string password, string departmentId, string message)
        {
            var pms = new Pms().Config("KAREL Santral TCP/IP Aktif", "0");
            pms.Table("HOTEL")[0]["PBXDEPID"] = departmentId;
            // waitShown is false because in these cases the main window never appears.
            var app = App.Start(pms, password, waitShown: false);

            Assert.True(Wait.Until(() => app.Ended, 30000), "the program did not exit");
            Assert.Contains(app.MessageTexts, m => m.Contains(message));
        }

        [Fact]
        public void Cancel_closes_the_program_without_logging_in()
        {
            var pms = new Pms();
            var app = App.Start(pms, cancel: true, waitShown: false);

            Assert.True(Wait.Until(() => app.Ended, 30000), "the program did not exit");
            // A null token shows that no login took place.
            Assert.Null(app.Form.Get<string>("loginToken"));
        }
    }
}
