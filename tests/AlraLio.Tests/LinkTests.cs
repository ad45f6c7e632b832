/*
 * Feeds lines from a FakePbx into the running form and checks the PMS rows they produce. It also
 * checks what the form writes back: control commands, reconnects with ACKs, FIAS answers and the
 * server-mode reply. RoomStatusUpdate and server mode are driven without a fake PBX link. Every
 * case started with Setup.Pbx ends with app.Stop, so the next case has the machine to itself.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace AlraLio.Tests
{
    public class LinkTests
    {
        [Fact]
        public void A_room_status_line_updates_the_room_of_that_extension()
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx);

            // The first HOTEL_ROOM row must get ROOMSTATEID 2 from this framed line for extension
            // 101.
            pbx.Play("O 101     2");
            Assert.True(Wait.Until(() => pms.Rows("HOTEL_ROOM")[0]["ROOMSTATEID"] + "" == "2"));
            app.Stop();
        }

        [Theory]
        [InlineData("1")] [InlineData("3")] [InlineData("4")] [InlineData("5")] [InlineData("6")] [InlineData("7")]
        public void Each_room_status_code_of_CentralFields_json_maps_to_its_state(string code)
        {
            var pms = new Pms();
            var app = Setup.Quiet(pms);
            // Set to "0" first, so the assert passes only if the line wrote code; row index 2 is
            // the room the "201" line must reach.
            pms.Table("HOTEL_ROOM")[2]["ROOMSTATEID"] = "0";
            // The line for the unknown extension 999 is skipped, and the line after the blank one
            // is still applied.
            app.Form.RoomStatusUpdate("O 999     2\n\nO 201     " + code);     // no room has extension 999
            Assert.Equal(code, pms.Rows("HOTEL_ROOM")[2]["ROOMSTATEID"] + "");
        }

        [Theory]
        [InlineData(null, true, "B 101 0001 02", "DS200_MNB")]
        [InlineData("Lg Santral Aktif", false, "mini-bar 101 0001 2", "LG")]
        public void Minibar_lines_are_posted_to_the_PMS(string flag, bool framed, string line, string source)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx, flag);

            // Framed lines go through Play with STX and ETX; the other form is sent bare with only
            // "\n".
            if (framed) pbx.Play(line); else pbx.SendRaw(line + "\n");
            // CMD is compared trimmed, and INTERFACE must name the source for each flag; a null
            // flag uses Setup.Pbx's default.
            var post = pms.WaitRow("INTERFACE_MINIBAR", r => ((string)r["CMD"]).Trim() == line);
            // Stopped before the asserts, so a failed assert still leaves no read loop running.
            app.Stop();
            Assert.NotNull(post);
            Assert.Equal(source, (string)post["INTERFACE"]);
        }

        [Fact]
        public void The_timer_keeps_the_link_and_a_dropped_link_is_connected_again()
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx);

            app.Ui(() => app.Form.Call("TMACK_Tick", null, EventArgs.Empty));
            // The first tick must send the framed control command "$FFFF".
            Assert.True(pbx.WaitFor("\u0002$FFFF\u0003", 5000));

            pbx.Drop();
            // Each poll ticks once more, until the form has opened a second link to the fake.
            Assert.True(Wait.Until(() => { app.Ui(() => app.Form.Call("TMACK_Tick", null, EventArgs.Empty)); return pbx.Connections == 2; }));
            // Exactly one ENQ per link, two in all, and at least two ACKs.
            Assert.True(Wait.Until(() => Regex.Matches(pbx.Received, "\u0005").Count == 2 && Regex.Matches(pbx.Received, "\u0006").Count >= 2), pbx.Received);

            // ACKs are counted before the call record, so a higher count proves an ACK came on the
            // new link.
            int acks = Regex.Matches(pbx.Received, "\u0006").Count;
            pbx.Play(Setup.KarelCall("101", "05321234567", "00:01:30"));
            Assert.NotNull(Setup.Call(pms, "101"));
            Assert.True(Wait.Until(() => Regex.Matches(pbx.Received, "\u0006").Count > acks), "no ACK on the new link");
            app.Stop();
        }

        [Theory]
        [InlineData("Lg Santral Aktif", "\u0002@FFFF\u0003")]
        [InlineData("ALCATEL Santral TCP/IP Aktif", "\u0002$FFFF\u0003")]
        public void Control_command_of_each_PBX(string flag, string command)
        {
            var pms = new Pms();
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx, flag);
            // Counted first, because startup may already have sent the command; one tick must add
            // exactly one.
            int before = Regex.Matches(pbx.Received, Regex.Escape(command)).Count;

            app.Ui(() => app.Form.Call("TMACK_Tick", null, EventArgs.Empty));
            Assert.True(Wait.Until(() => Regex.Matches(pbx.Received, Regex.Escape(command)).Count == before + 1), pbx.Received);
            app.Stop();
        }

        [Fact]
        public void FIAS_records_go_to_the_PMS_and_its_answer_back_to_the_PBX()
        {
            var pms = new Pms().Config("Karel Fias Aktif", "1");
            var pbx = new FakePbx();
            var app = Setup.Pbx(pms, pbx);
            // With "Karel Fias Aktif" on, the form opens the link with an LS|DA record.
            Assert.True(pbx.WaitFor("\u0002LS|DA"));

            pbx.Play("DR|DA261210|TI083000|");
            // The DR record must be stored as BODY of the only AVAYA_IPPBX row, and the answer for
            // room 101 and guest 5001 written back.
            Assert.True(pbx.WaitFor("GI|RN101|G#5001|GN"), pbx.Received);
            Assert.Equal("DR|DA261210|TI083000|", (string)pms.Rows("AVAYA_IPPBX").Single()["BODY"]);
            app.Stop();
        }

        [Fact]
        public void Server_mode_answers_what_it_receives_with_its_XML_message()
        {
            int port = Wait.FreePort();
            var pms = new Pms().Config("ServerMode Aktif", "1").Config("Santral Server Mode IP Adresi", "127.0.0.1")
                .Config("Santral Server Mode Port", port.ToString());
            var app = Setup.Quiet(pms);

            TcpClient first = null;
            // Connects are retried until the form's server-mode listener accepts.
            Assert.True(Wait.Until(() => { try { first = new TcpClient("127.0.0.1", port); return true; } catch (SocketException) { return false; } }));
            var stream = first.GetStream();
            var request = Encoding.ASCII.GetBytes("LS|DA261210|TI083000|");
            stream.Write(request, 0, request.Length);
            // Reads whatever a single Read returns within 20 s, and decodes it as UTF-8.
            stream.ReadTimeout = 20000;
            var buffer = new byte[1024];
            string answer = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));

            Assert.StartsWith("<message><command>checkin</command>", answer);
            Assert.Equal("LS|DA261210|TI083000|", (string)pms.Rows("AVAYA_IPPBX").Single()["BODY"]);
            first.Close();
        }
    }
}
