/*
 * Turns one line of call text from a phone exchange into an Insert on HOTEL_CALLLOGS sent through
 * post(...), choosing the parser from the exchange flags (AvayaSantralAktif, SerialPortAktif,
 * LGSantralAktif, TelesisSantralAktif, KarelSantralAktif, threeCxAktif, NecSantralAktif,
 * AlcatelSantralAktif). Each parser reads extension, number, duration and units from tagged,
 * fixed-column, semicolon or comma fields and computes a price. Several parsers first look the
 * number up with SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK to fill the caller name. A reply that looks
 * like an auth failure triggers login(...) and one repost built with the current loginToken.
 * Outcomes go to txtBilgiAkisi, and JsonEscape keeps values valid inside the hand-built JSON
 * bodies.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using AlraLio.Library;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlraLio
{
    public partial class FrmMain : Form
    {

        /// <summary>
        /// The Avaya, LG, Telesis and SerialPortAktif "x" blocks end with return, but the Karel,
        /// 3CX, NEC and Alcatel blocks do not. So when several of those later flags are set, the
        /// same val is parsed and inserted by each of them in turn. An exception in any block skips
        /// every block after it, because all of them share the one try at the top.
        /// </summary>
        public void GorusmeIsle(string val) {


            AddLog("Görüşme bilgisi işleniyor...");
            // All values are kept as strings that start empty so that every block can concatenate
            // them into the same JSON shape. A field a block never fills (strName, strSurname and
            // strHatNo in several formats) is sent as an empty string. strCallTime alone starts
            // null and is only set by the tagged Avaya parser.
            string dteTarih = "";
            string strDahili = "";
            string strPhoneNumber = "";
            string strName = "";
            string strSurname = "";
            string strCallTime = null;
            string strDurationString = "";
            string strGun = "";
            string strAy = "";
            string strYil = "";
            string strSaat = "";
            string strDakika = "";
            string strSaniye = "";
            string strDate = "";
            string strTime = "";
            string strEndTime = "";
            string strDuration = "";
            string strDahiliNumara = "";
            string strDahili2 = "";
            string strHatNo = "";
            string strKontor = "";
            string strUcret = "";
            string strTelefonNo = "";
            string sql = "";
            // Passed to JsonReadFile on every column lookup. When a key is missing and the call
            // returns null, the literal after ?? is used instead.
            string json_file = @"\CentralFields.json";
            string strNameSurname = "";

            // index and n hold the start and end of one tagged value in the Avaya parser. Both are
            // reused for every tag.
            int index = 0;
            int n;
            // Value sent as ISDOMESTIC by the blocks that include that field. It is 0 for numbers
            // that start with "00" but not "0090", and 1 for the other priced numbers.
            int iApt = 0;

            // Every block runs inside this try. A slice past the end of a line, a number that will
            // not convert, or a reply that will not parse therefore stops the whole call, and the
            // catch at the end logs the error together with the last sql.
            try
            {


                AddLog("Görüşme satırı: " + val, txtBilgiAkisi);
                // A null line stops here. An empty line is not filtered out: the blocks that read
                // val[0] or fixed columns throw on it and end in the outer catch.
                if (val == null) return;

                // Tagged Avaya records, used when SerialPortAktif is "0". Only lines holding "PS|"
                // are handled, and those return at the end of the block. Any other line falls
                // through to the checks below, where another enabled format may still pick it up.
                if (AvayaSantralAktif == "1" && SerialPortAktif == "0") {

                    // IndexOf returns -1 when the marker is absent and 0 when the line starts with
                    // it, so both cases fail the > 0 test. The marker must therefore appear
                    // somewhere after the first character.
                    if (val.IndexOf("PS|") > 0) {
                        iApt = 0;
                        // Each tagged value runs from just after its two-letter tag to the next
                        // '|'. For a line holding "|RN201|", IndexOf("RN") + 2 points at "2" and n
                        // at the following '|', so Substring(index, n - index) gives "201". The
                        // first place those two letters occur anywhere in the line is used. A
                        // missing tag gives index 1 and n -1, and Substring throws into the outer
                        // catch.
                        index = val.IndexOf("RN") + 2;
                        n = val.IndexOf('|', val.IndexOf("RN"));
                        strDahiliNumara = val.Substring(index, n - index);
                        while (strDahiliNumara.Length < 8) { strDahiliNumara = strDahiliNumara + " "; };
                        strDahiliNumara = strDahiliNumara.Trim();

                        // The DD tag gives the dialled number, read the same way as RN: from the
                        // character after the tag up to the next '|'.
                        index = val.IndexOf("DD") + 2;
                        n = val.IndexOf("|", val.IndexOf("DD"));
                        strTelefonNo = val.Substring(index, n - index);
                        while (strTelefonNo.Length < 32) { strTelefonNo = strTelefonNo + " "; };
                        strTelefonNo = strTelefonNo.Trim();

                        // The DU tag gives the duration. It is used both as text for DURATION and
                        // as a number for per-minute pricing, so it must be numeric text.
                        index = val.IndexOf("DU") + 2;
                        n = val.IndexOf('|', val.IndexOf("DU"));
                        strDuration = val.Substring(index, n - index);
                        while (strDuration.Length < 8) { strDuration = strDuration + " "; };
                        strDuration = strDuration.Trim();

                        // The MP tag gives the unit count. When it is positive, it drives the
                        // unit-based price below.
                        index = val.IndexOf("MP") + 2;
                        n = val.IndexOf("|", val.IndexOf("MP"));
                        strKontor = val.Substring(index, n - index);
                        while (strKontor.Length < 5) { strKontor = strKontor + " "; };
                        strKontor = strKontor.Trim();

                        index = val.IndexOf("P#") + 2;
                        n = val.IndexOf("|", val.IndexOf("P#"));
                        // DA and TI are read the same way. Each must hold at least six characters,
                        // or the date rebuild below throws.
                        index = val.IndexOf("DA") + 2;
                        n = val.IndexOf("|", val.IndexOf("DA"));
                        strDate = val.Substring(index, n - index);
                        index = val.IndexOf("TI") + 2;
                        n = val.IndexOf("|", val.IndexOf("TI"));
                        strCallTime = val.Substring(index, n - index);

                        // The DA characters are regrouped in pairs in reverse order and TI is
                        // split into pairs. For example, DA "abcdef" with TI "ghijkl" becomes
                        // "ef/cd/ab gh:ij:kl".
                        strDate = strDate.Substring(4, 2) + "/" + strDate.Substring(2, 2) + "/" + strDate.Substring(0, 2) + " " + strCallTime.Substring(0, 2) + ":" + strCallTime.Substring(2, 2) + ":" + strCallTime.Substring(4, 2);
                        // DateTime.Parse reads the rebuilt text with the current culture, so the
                        // machine's date settings decide how the three pairs are read. The result
                        // is written back as yyyy-MM-dd HH:mm:ss.fff for CALLTIME.
                        dteTarih = DateTime.Parse(strDate).ToString("yyyy-MM-dd HH:mm:ss.fff");

                        // Pricing rule shared by most blocks: a number that starts with "00" but
                        // not "0090" uses YDKontorFiyat, and every other number uses
                        // YIKontorFiyat. Substring(0, 2) needs two characters. Because &&
                        // short-circuits, Substring(0, 4) is only evaluated when the number starts
                        // with "00".
                        if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090") {
                            // A positive unit count is priced per unit; otherwise the duration
                            // divided by 60 is used. For example, units "4" with a price of 1.25
                            // give 5, while units "0" with duration "90" give 1.25 × 1.5 = 1.875.
                            if (System.Convert.ToInt32(strKontor) > 0) {
                                iApt = 0;
                                // double.ToString follows the current culture. The comma is
                                // therefore replaced so that a value such as "1,875" is sent as
                                // "1.875" whatever the regional settings are.
                                strUcret = (YDKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                            }
                            else
                            {
                                iApt = 0;
                                strUcret = (YDKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                            }
                        }
                        else {
                            // On this path an empty units value becomes "0" before
                            // Convert.ToInt32, so such a call falls back to duration pricing.
                            if (string.IsNullOrEmpty(strKontor)) {
                                strKontor = "0";
                            }
                            if (System.Convert.ToInt32(strKontor) > 0) {
                                iApt = 1;
                                strUcret = (YIKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                            }
                            else
                            {
                                iApt = 1;
                                strUcret = (YIKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                            }

                        }

                        // The Insert body is built by concatenation. Every free-text value passes
                        // through JsonEscape, so quotes or backslashes in it keep the body valid
                        // JSON. HotelId, iApt and loginToken are inserted as they are. The \r\n
                        // sequences and spaces inside the literal are only layout inside the JSON
                        // text.
                        sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                  "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                   "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                   "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                   "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                   "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                   "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                   "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                   "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                   "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                   "\"ISDOMESTIC\": \"" + iApt.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");

                        // The reply is treated as a login or transport failure when it equals
                        // "401", contains "not found" or "LoginToken", or is not wrapped in
                        // braces, because an Insert reply is expected to be a JSON object. One
                        // login(...), a one-second pause and one repost follow. If the repost is
                        // still not a JSON object, JObject.Parse below throws into the outer
                        // catch.
                        if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("{") && sql.EndsWith("}")) || sql == "LoginToken is invalid") {
                            txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Login olunuyor..." + sql + Environment.NewLine;
                            // The repost below rebuilds the whole body after login(...), so it
                            // reads loginToken again instead of reusing the first request string.
                            login(HotelId, _User, _Password);

                            // Blocks the calling thread for one second between the login and the
                            // repost.
                            Thread.Sleep(1000);
                            AddLog(sql);
                            //Arama Kaydını İşle 
                            sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                           "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                            "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                            "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                            "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                            "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                            "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                            "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                            "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                            "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                            "\"ISDOMESTIC\": \"" + iApt.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");
                        }

                        // Success decides which line is appended to txtBilgiAkisi. Message is read
                        // only on the failure path, where it is also passed to AddLog.
                        JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);
                        if (!((bool)joJson["Success"])) {

                            AddLog(joJson["Message"].ToString());
                            Thread.Sleep(1000);
                            txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                                " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;

                        }
                        else {
                            // Both outcomes wait one second after the insert. Every processed
                            // record therefore holds the calling thread for at least that long.
                            Thread.Sleep(1000);
                            txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                        " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;

                        }

                        // Returns so that a handled Avaya line is not parsed again by any of the
                        // later formats.
                        return;

                    }

                }
                else if (AvayaSantralAktif=="1" && SerialPortAktif == "1")
                {

                    // Avaya with SerialPortAktif "1": fixed columns whose positions come from
                    // CentralFields.json. This block always returns. The Karel block, whose
                    // condition also accepts SerialPortAktif "1", is therefore only reached with
                    // that flag when AvayaSantralAktif is not "1".
                    AddLog(val, txtBilgiAkisi);
                    int iAPT = 0;
                    sql = "";
                    // Substring takes a start index and a length, so each "Bitiş" key holds a
                    // length, not an end position. With the defaults 5 and 4, the extension is
                    // characters 5 to 8 of val with spaces removed. A line too short for start +
                    // length throws ArgumentOutOfRangeException into the outer catch. JsonReadFile
                    // is called twice per field on every line.
                    strDahiliNumara = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili Başlangıç") ?? "5"),
                                Convert.ToInt32(JsonReadFile(json_file, "Dahili Bitiş") ?? "4")).Replace(" ", "");

                    // With the defaults 18 and 8, the raw duration is characters 18 to 25.
                    // strDurationString keeps this raw text, and it is the value shown in the log
                    // lines.
                    strDurationString = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Süre Başlangıç") ?? "18"),
                                       Convert.ToInt32(JsonReadFile(json_file, "Süre Bitiş") ?? "8")).Replace(" ", "");


                    // If SureHesapla throws, the raw text is used unchanged. It then has to be
                    // plain numeric text itself for the per-minute price and the DURATION value.
                    try
                    {
                        strDuration = SureHesapla(strDurationString);
                    }
                    catch (Exception ex)
                    {
                        strDuration = strDurationString;
                    }



                    // With the defaults 46 and 11, the number is characters 46 to 56 with spaces
                    // removed.
                    strTelefonNo = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Başlangıç") ?? "46"),
                                        Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Bitiş") ?? "11")).Replace(" ", "");

                    // With the defaults 61 and 5, the unit count is characters 61 to 65. An empty
                    // result becomes "0" only on the YIKontorFiyat path below.
                    strKontor = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Başlangıç") ?? "61"),
                                       Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Bitiş") ?? "5")).Replace(" ", "");

                    strTime = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati") ?? "11"),
                                       Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati Bitiş") ?? "9")).Replace(" ", "");

 

                    //Zaman Ayıklanacak 
                    strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + ":00.000";

                    // CALLTIME is the current minute with seconds and milliseconds zeroed. For
                    // example, processing at 14:30:47 gives "... 14:30:00.000". Parse and ToString
                    // then return the same shape.
                    dteTarih = DateTime.Parse(strDate).ToString("yyyy-MM-dd HH:mm:ss.fff");

                    // Same pricing and ISDOMESTIC rule as the tagged Avaya path, using the
                    // YDKontorFiyat and YIKontorFiyat fields.
                    if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090")
                    {
                        if (System.Convert.ToInt32(strKontor) > 0)
                        {
                            iAPT = 0;
                            strUcret = (YDKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                        }
                        else
                        {
                            iAPT = 0;
                            strUcret = (YDKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                        }
                    }
                    else
                    {
                        // An empty units column becomes "0" here, so the call is priced by
                        // duration / 60 instead.
                        if (string.IsNullOrEmpty(strKontor))
                        {
                            strKontor = "0";
                        }
                        if (System.Convert.ToInt32(strKontor) > 0)
                        {
                            iAPT = 1;
                            strUcret = (YIKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                        }
                        else
                        {
                            iAPT = 1;
                            strUcret = (YIKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                        }
                    }


                    //Arama Kaydını İşle 
                    sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                 "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                 "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                 "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                 "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                 "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                 "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                 "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                 "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                 "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");



                    // Same reply test as the tagged path: one login, a one-second pause, then a
                    // single repost with a freshly read loginToken.
                    if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("{") && sql.EndsWith("}")) || sql == "LoginToken is invalid")
                    {
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Login olunuyor..." + sql + Environment.NewLine;
                        login(HotelId, _User, _Password);

                        Thread.Sleep(1000);
                        AddLog(sql);

                        //Arama Kaydını İşle
                        sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                 "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                 "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                 "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                 "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                 "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                 "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                 "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                 "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                 "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");




                    }

                    // If the reply, even after the repost, is not a JSON object, Parse throws and
                    // the outer catch logs it together with sql.
                    JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);



                    if (!((bool)joJson["Success"]))
                    {
                        AddLog(joJson["Message"].ToString());
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                             " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                    else
                    {
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                    " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                    


                    // Returns so that the Karel block, which also matches SerialPortAktif "1",
                    // does not insert this line a second time.
                    return;
                }

                // LG format. It uses the same CentralFields.json keys and defaults as the Avaya
                // column block, plus a date column, and it always returns. A val shorter than two
                // characters makes Substring(0, 2) throw into the outer catch.
                if (LGSantralAktif=="1")
                {
                    // Lines that start with "//" are dropped without being logged.
                    if (val.Substring(0, 2) == "//") return;

                    AddLog(val, txtBilgiAkisi);
                    int iAPT = 0;
                    sql = "";
                    strDahiliNumara = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili Başlangıç") ?? "5"),
                                Convert.ToInt32(JsonReadFile(json_file, "Dahili Bitiş") ?? "4")).Replace(" ", "");

                    strDurationString = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Süre Başlangıç") ?? "18"),
                                       Convert.ToInt32(JsonReadFile(json_file, "Süre Bitiş") ?? "8")).Replace(" ", "");


                        // Unlike the Avaya column block, a SureHesapla failure here is not caught
                        // locally, so it ends the call in the outer catch.
                        strDuration = SureHesapla(strDurationString);



                        strTelefonNo = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Başlangıç") ?? "46"),
                                            Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Bitiş") ?? "11")).Replace(" ", "");
                    // The units column may lie past the end of a short line. Any failure while
                    // slicing it sets "0" instead of aborting the record.
                    try
                    {
                        strKontor = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Başlangıç") ?? "61"),
                                           Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Bitiş") ?? "5")).Replace(" ", "");
                    }
                    catch (Exception ex) {

                        strKontor = "0";
                    } 

                    // A units column that was all spaces becomes "0" so that Convert.ToInt32 below
                    // can read it.
                    if (string.IsNullOrEmpty(strKontor)) strKontor = "0";




                    //Zaman Ayıklanacak 


                        strDate = val.Substring(Convert.ToInt32(JsonReadFile(json_file, "Tarih Başlangıç") ?? "27"),
                        Convert.ToInt32(JsonReadFile(json_file, "Tarih Bitiş") ?? "17"));

                        // When the date slice (defaults: start 27, length 17) is empty, the
                        // current minute is used. Otherwise the raw slice, spaces included, must
                        // be text that DateTime.Parse accepts under the current culture.
                        if (string.IsNullOrEmpty(strDate)) strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + ":00.000";

                    // The parsed date is written back as yyyy-MM-dd HH:mm:ss.fff for CALLTIME.
                    // Text that cannot be parsed throws into the outer catch.
                    dteTarih = DateTime.Parse(strDate).ToString("yyyy-MM-dd HH:mm:ss.fff");

                    // Same pricing and ISDOMESTIC rule as the Avaya blocks: units × price when
                    // units are positive, otherwise price × duration / 60.
                    if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090")
                    {
                        if (System.Convert.ToInt32(strKontor) > 0)
                        {
                            iAPT = 0;
                            strUcret = (YDKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                        }
                        else
                        {
                            iAPT = 0;
                            strUcret = (YDKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(strKontor))
                        {
                            strKontor = "0";
                        }
                        if (System.Convert.ToInt32(strKontor) > 0)
                        {
                            iAPT = 1;
                            strUcret = (YIKontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");
                        }
                        else
                        {
                            iAPT = 1;
                            strUcret = (YIKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                        }
                    }


                    //Arama Kaydını İşle 
                    sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                 "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                 "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                 "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                 "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                 "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                 "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                 "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                 "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                 "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");



                    // One re-login and a repost after a one-second pause, under the same reply
                    // test as above.
                    if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("{") && sql.EndsWith("}")) || sql == "LoginToken is invalid")
                    {
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Login olunuyor..." + sql + Environment.NewLine;
                        login(HotelId, _User, _Password);

                        Thread.Sleep(1000);
                        AddLog(sql);

                        //Arama Kaydını İşle
                        sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                 "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                 "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                 "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                 "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                 "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                 "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                 "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                 "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                 "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");




                    }

                    // A reply that still is not a JSON object makes Parse throw into the outer
                    // catch.
                    JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);



                    if (!((bool)joJson["Success"]))
                    {
                        AddLog(joJson["Message"].ToString());
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                             " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                    else
                    {
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                    " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }



                    // Returns so that no later format sees an LG line.
                    return;
                }

                // Telesis format: one semicolon-separated record. Positions: 0 extension, 1
                // strHatNo (sent as GATEWAYNUMBER), 2 duration, 3 units, 4 number, 5 date text,
                // and 7, which is passed to TelesisGorusmeUpdate after the insert. A record with
                // fewer than six fields throws into the outer catch before anything is sent.
                if (TelesisSantralAktif == "1") {
                    string[] str2 = val.Split(';');

                    strDahili = str2[0] ?? "";
                    strPhoneNumber = str2[4] ?? "";
                    strHatNo = str2[1] ?? "";
                    strDurationString = str2[2] ?? "";
                    strKontor = str2[3] ?? "";
                    // Field 5 is cut to its first 15 characters only when it is longer than 15. A
                    // shorter field leaves strDate empty, so the parse below fails, the error is
                    // logged, and CALLTIME is sent empty.
                    if (str2[5] != null || str2[5] != "") if (str2[5].Length > 15) strDate = str2[5].Substring(0, 15);
                    // The duration field is used as sent, without SureHesapla. Any ':' in it is
                    // removed only when DURATION is written.
                    strDuration = strDurationString;
                    strDahiliNumara = strDahili;



                    // Numbers longer than 11 characters keep only their first 11. For example, a
                    // 13-digit value loses its last two digits before the price test and the
                    // insert.
                    if (strPhoneNumber.Length > 11) {
                        strPhoneNumber = strPhoneNumber.Substring(0, 11);
                    }


                    if (strDate != null) {
                        // A date that cannot be parsed is logged, and processing continues with
                        // dteTarih unchanged.
                        try {

                            dteTarih = DateTime.Parse(strDate).ToString("yyyy-MM-dd HH:mm:ss.fff");
                        }
                        catch (Exception ex) {
                            AddLog(ex.Message);
                        }
                    }

                    iApt = 0;

                    // Numbers of four characters or fewer are not priced: strUcret stays empty and
                    // ISDOMESTIC stays 0. For longer numbers both Substring calls are always in
                    // range.
                    if (strPhoneNumber.Length > 4) {
                        if (strPhoneNumber.Substring(0, 2) == "00" && strPhoneNumber.Substring(0, 4) != "0090") {
                            var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                            iApt = 0;
                            strUcret = (kontorFiyat * System.Convert.ToInt32(strKontor ?? "0")).ToString().Replace(",", ".");
                        }
                        else {
                            var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));
                            iApt = 1;
                            strUcret = (kontorFiyat * System.Convert.ToInt32(strKontor ?? "0")).ToString().Replace(",", ".");
                        }



                    }

                    // CALLERPHONE is the number after the 11-character cut.
                    strTelefonNo = strPhoneNumber;


                    //Arama Kaydını İşle 

                    sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                     "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                     "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                     "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                     "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                     "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                     "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                     "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                     "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                     "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                     "\"ISDOMESTIC\": \"" + iApt.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                    // Same reply test as the other blocks, but the login is followed directly by
                    // the repost, with no pause and no log line.
                    if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("{") && sql.EndsWith("}")) || sql == "LoginToken is invalid") {
                        login(HotelId, _User, _Password);

                        //Arama Kaydını İşle 
                        sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                     "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                     "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                     "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                     "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                     "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                     "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                     "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                     "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                     "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                     "\"ISDOMESTIC\": \"" + iApt.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");



                    }

                    JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);

                    if (!((bool)joJson["Success"])) {
                        AddLog(joJson["Message"].ToString());
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                             " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                    else {
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                    " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }

                    // Runs after the insert whatever its outcome. Any exception here, including
                    // one from a record with fewer than eight fields, is logged and ends the call.
                    try {
                        TelesisGorusmeUpdate(str2[7]);

                    }
                    catch (Exception ex) {
                        AddLog("Mdb File Update Edilirken Hata İle Karşolaşıldı. Hata Kodu = " + ex.Message, txtBilgiAkisi);
                        return;
                    }





                    return;
                }




                //Eğer bir SerialPort santrali ise
                if (SerialPortAktif == "x") {

                    //Port Verilerini ayıkla
                    string[] strValues = val.Split('|');

                    //Serial port santral ise
                    if (strValues != null) {

                        // Twelve or more '|' fields make one record. Positions: 10 date, 11 time,
                        // 6 number, 2 strHatNo, 5 extension and 9 price text. Input with fewer
                        // fields is treated instead as a block of fixed-column lines in the else
                        // part.
                        if (strValues.Count() > 11) {
                            strDate = strValues[10].ToString();
                            strTime = strValues[11].ToString();
                            strTelefonNo = strValues[6].ToString();
                            strHatNo = strValues[2].ToString();
                            strDahiliNumara = strValues[5].ToString();
                            // The price field is cleaned of "ct", "CT" and "=", so "=1.50ct" is
                            // sent as "1.50". This value is used as the price with no further
                            // calculation.
                            strUcret = strValues[9].ToString().Replace("ct", "").Replace("CT", "").Replace("=", "");
                            strDuration = SureHesapla(strValues[11].ToString());
                            strDate = strDate.Trim();
                            // Characters 0-1, 3-4 and 6-7 of the date and of the time are taken,
                            // so any one-character separators work. For example, "ab.cd.ef" with
                            // "gh:ij:kl" becomes "20ef-cd-ab gh:ij:kl.000", because the
                            // two-character value is prefixed with "20".
                            strGun = strDate.Substring(0, 2);
                            strAy = strDate.Substring(3, 2);
                            strYil = strDate.Substring(6, 2);

                            if (strYil.Length == 2) {
                                strYil = "20" + strYil;
                            }

                            strSaat = strTime.Substring(0, 2);
                            strDakika = strTime.Substring(3, 2);
                            strSaniye = strTime.Substring(6, 2);


                            strDate = strYil + "-" + strAy + "-" + strGun + " " + strSaat + ":" + strDakika + ":" + strSaniye + ".000";
                            dteTarih = strDate;

                            strDahili = strDahiliNumara;

                            //Telefon numarasını rehberde ara
                            sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");

                            //Gelen Json Datayı Parse Et
                            JArray jsonobj = JArray.Parse(sql);
                            // The lookup reply is a JSON array whose first element holds the rows,
                            // and the name comes from NAME in the first row. An empty outer array
                            // or an empty first element leaves _name empty. This lookup has no
                            // re-login step, so a non-array reply makes JArray.Parse throw into
                            // the outer catch.
                            int namecount = jsonobj.Count();
                            string _name = "";

                            //rehbersorgusu yapılan telefon rehberde kayıtlı ise 

                            if (namecount > 0) {
                                if (jsonobj[0].Count() > 0) {
                                    _name = jsonobj[0][0]["NAME"].ToString();
                                }
                            }

                            // GetNameAndSurname splits the phonebook name, and its first two
                            // elements become CALLERNAME and CALLERSURNAME. When there is no
                            // match, both are sent as "-".
                            if (_name != null && _name.Length > 0) {
                                var str = _name.GetNameAndSurname();
                                strName = str[0];
                                strSurname = str[1];
                            }
                            else {
                                strName = "-";
                                strSurname = "-";
                            }


                            strPhoneNumber = strTelefonNo;

                            //Arama Kaydını İşle 
                            sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                             "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                             "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                             "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                             "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                             "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                             "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                             "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                             "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                             "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                            // This Insert sends no ISDOMESTIC field and has no re-login step. On
                            // failure the Message is shown in a MessageBox, which blocks until it
                            // is closed and only then lets the log line and the pause run.
                            JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);

                            if (!((bool)joJson["Success"])) {
                                MessageBox.Show(joJson["Message"].ToString());
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim()
                                                    + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;



                            }
                            else {
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                            " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }


                        }
                        else {
                            // Shorter input is logged whole and then handled as newline-separated
                            // fixed-column records.
                            txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Santral Call Response: " + val + Environment.NewLine;

                            //Tüm aramaları tek tek işle
                            string[] tumCagrilar = val.Split('\n');
                            // The loop stops at the first empty line. A trailing newline therefore
                            // ends it, and any records after a blank line are not processed.
                            foreach (string strCagri in tumCagrilar) {
                                if (strCagri == null || strCagri == "") {
                                    break;
                                }


                                // Fixed columns: 0-7 date, 9-16 start time, 18-25 end time, 27-31
                                // duration, 33-35 extension, 42-44 second extension, 51-53
                                // strHatNo and 77-87 number. A line shorter than 88 characters
                                // throws at the number slice and ends the call.
                                strDate = strCagri.Substring(0, 8);
                                strTime = strCagri.Substring(9, 8);
                                strEndTime = strCagri.Substring(18, 8);
                                strDuration = strCagri.Substring(27, 5);
                                strDahiliNumara = strCagri.Substring(33, 3);
                                strDahili2 = strCagri.Substring(42, 3);

                                strHatNo = strCagri.Substring(51, 3);
                                strUcret = "0.00";
                                strTelefonNo = strCagri.Substring(77, 11);
                                strDuration = SureHesapla(strDuration);
                                strDurationString = strDuration;
                                strDate = strDate.Trim();
                                strGun = strDate.Substring(0, 2);
                                strAy = strDate.Substring(3, 2);
                                strYil = strDate.Substring(6, 2);


                                if (strYil.Length == 2) {
                                    strYil = "20" + strYil;
                                }

                                // Only duration pricing applies here. Above 10, the per-unit price
                                // from ReadExeIni (default "0") is multiplied by duration / 60, so
                                // 120 with a price of 0.5 gives 1. A duration of 10 or less keeps
                                // "0.00". iApt follows the usual number rule, but this Insert
                                // carries no ISDOMESTIC.
                                if (strUcret == "0.00" || strUcret.Trim() == "0") {
                                    if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090") {
                                        if (System.Convert.ToInt32(strDuration) > 10) {
                                            var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                                            iApt = 0;
                                            strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                        }
                                    }
                                    else {
                                        if (System.Convert.ToInt32(strDuration) > 10) {
                                            var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));
                                            iApt = 1;
                                            strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                        }
                                    }
                                }

                                strSaat = strTime.Substring(0, 2);
                                strDakika = strTime.Substring(3, 2);
                                strSaniye = strTime.Substring(6, 2);

                                // Builds CALLTIME with the same pair layout as the single-record
                                // path: year prefixed with "20", then the two-character pieces of
                                // the date and of the start time.
                                strDate = strYil + "-" + strAy + "-" + strGun + " " + strSaat + ":" + strDakika + ":" + strSaniye + ".000";
                                dteTarih = strDate;
                                strDahili = strDahiliNumara;
                                // Phonebook lookup for the trimmed number. A phonebook reply is
                                // expected to be a JSON array, so the test below checks for [ and
                                // ] instead of braces.
                                sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");

                                // On a reply that looks like a login failure or is not an array:
                                // one login, a one-second pause and one repeated lookup. A second
                                // bad reply makes JArray.Parse throw into the outer catch.
                                if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("[") && sql.EndsWith("]")) || sql.Contains("LoginToken is invalid")) {
                                    login(HotelId, _User, _Password);

                                    Thread.Sleep(1000);

                                    sql = post("{\r\n                                    \"Action\":\"Execute\",\r\n                                    \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                                    \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                                    \r\n                                    \"LoginToken\":\"" + loginToken + "\"}");
                                }

                                //Gelen Json Datayı Parse Et
                                JArray jsonobj = JArray.Parse(sql);
                                int namecount = jsonobj.Count();
                                string _name = "";

                                if (namecount > 0) {
                                    if (jsonobj[0].Count() > 0) {
                                        _name = jsonobj[0][0]["NAME"].ToString();
                                    }
                                }

                                // When a phonebook name is found it is split into name and
                                // surname. Otherwise both are sent as "-".
                                if (_name != null && _name.Length > 0) {
                                    var str = _name.GetNameAndSurname();
                                    strName = str[0];
                                    if (str.Count() >= 1)
                                        strSurname = str[1];
                                }
                                else {
                                    strName = "-";
                                    strSurname = "-";
                                }


                                strPhoneNumber = strTelefonNo;

                                //Arama Kaydını İşle 
                                sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                                 "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                                 "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                                 "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                                 "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                                 "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                                 "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                                 "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                                 "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                                 "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                                // The Insert in this loop has no re-login step, so a reply that is
                                // not a JSON object throws here. Records after it in the same
                                // input are then not sent.
                                JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);

                                if (!((bool)joJson["Success"])) {
                                    AddLog(joJson["Message"].ToString());
                                    Thread.Sleep(1000);
                                    txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                                        " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                                }
                                else {
                                    Thread.Sleep(1000);
                                    txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                                " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                                }
                            }
                        }
                    }
                    return;
                }

                // Karel format, also used for SerialPortAktif "1" when AvayaSantralAktif is not
                // "1". This block has no return, so the 3CX, NEC and Alcatel checks below still
                // run on the same val when their flags are set.
                if (KarelSantralAktif.Trim() == "1" ||SerialPortAktif=="1") {
                    // Removes the framing characters held in Msg_ENQ, Msg_ACK, Msg_ETX and
                    // Msg_STX, plus CR and LF, before the first character is tested.
                    val = val.Replace(Convert.ToString((char)Msg_ENQ), "");
                    val = val.Replace(Convert.ToString((char)Msg_ACK), "");
                    val = val.Replace(Convert.ToString((char)Msg_ETX), "");
                    val = val.Replace("\r", "");
                    val = val.Replace("\n", "");
                    val = val.Replace(Convert.ToString((char)Msg_STX), "");
                    if (val[0].ToString() == "K" || val.Contains("K") || val[0].ToString() == "D" ||
                        val[0].ToString() == "N" || val[0].ToString() == "L" || val[0].ToString() == "I" ||
                        val[0].ToString() == "#" || threeCxAktif == "1") {
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Santral Call Response: " + val + Environment.NewLine;

                        //Tüm aramaları tek tek işle
                        string[] tumCagrilar = val.Split('\n');


                        // LF was already removed from val above, so Split('\n') yields a single
                        // element and this loop runs once, on the whole cleaned line.
                        foreach (string strCagri in tumCagrilar) {
                            // Chooses the marker the record is cut at: "K" when the line contains
                            // K anywhere, otherwise the first character if it is N, L or I. Lines
                            // starting with D or # and holding no K keep an empty marker.
                            // IndexOf("") is 0, so nothing is cut. For "xxK...", the cut starts at
                            // K, and every column offset below counts from there.
                            string strIndex = "";
                            if (val.Contains("K")) strIndex = "K";
                            else if (val[0].ToString() == "N") strIndex = "N";
                            else if (val[0].ToString() == "L") strIndex = "L";
                            else if (val[0].ToString() == "I") strIndex = "I";
                            string strSubstrCmd = strCagri;
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ENQ), "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ACK), "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ETX), "");
                            strSubstrCmd = strSubstrCmd.Replace("\r", "");
                            strSubstrCmd = strSubstrCmd.Replace("\n", "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_STX), "");


                            strSubstrCmd = strSubstrCmd.Substring(strSubstrCmd.IndexOf(strIndex));
                            AddLog("SubStr Cmd: " + strSubstrCmd);
                            if (strSubstrCmd == null || strSubstrCmd == "") {
                                break;
                            }
                            // Columns come from CentralFields.json as a start and a length
                            // measured from the marker. Defaults: date 2/9, start time 11/9, end
                            // time 20/9, duration 29/9, extension 38/9, second extension 47/9,
                            // strHatNo 56/9, units 65/5, number 80/15. With the defaults, at least
                            // 95 characters are needed after the marker. The same keys serve the
                            // Avaya column and LG blocks with other defaults, so one file entry
                            // changes all three.
                            strDate = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Tarih Başlangıç") ?? "2"),
                                      Convert.ToInt32(JsonReadFile(json_file, "Tarih Bitiş") ?? "9")).Replace(" ", "");

                            // An empty date column falls back to the current minute with seconds
                            // zeroed.
                            if (string.IsNullOrEmpty(strDate)) strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + ":00.000";
                            strTime = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati") ?? "11"),
                                      Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati Bitiş") ?? "9")).Replace(" ", "");
                            strEndTime = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Bitiş Saati Başlangıç") ?? "20"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Bitiş Saati Bitiş") ?? "9")).Replace(" ", "");
                            strDuration = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Süre Başlangıç") ?? "29"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Süre Bitiş") ?? "9")).Replace(" ", "");
                            strDahiliNumara = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili Başlangıç") ?? "38"),
                                        Convert.ToInt32(JsonReadFile(json_file, "Dahili Bitiş") ?? "9")).Replace(" ", "");
                            strDahili2 = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili 2 Başlangıç") ?? "47"),
                                                   Convert.ToInt32(JsonReadFile(json_file, "Dahili 2 Bitiş") ?? "9")).Replace(" ", "");
                            strHatNo = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dış Hat Başlangıç") ?? "56"),
                            Convert.ToInt32(JsonReadFile(json_file, "Dış Hat Bitiş") ?? "9")).Replace(" ", "");

                            strKontor = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Başlangıç") ?? "65"),
                                                   Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Bitiş") ?? "5")).Replace(" ", "");

                            strUcret = "0.00";
                            strTelefonNo = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Başlangıç") ?? "80"),
                                                   Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Bitiş") ?? "15")).Replace(" ", "");


                            strDuration = SureHesapla(strDuration);
                            strDurationString = strDuration;
                            // Padding to five characters keeps Substring(0, 2) and Substring(0, 4)
                            // in range for short or empty numbers. CALLERPHONE is sent with the
                            // padding, while the phonebook lookup uses the trimmed number.
                            while (strTelefonNo.Length<5) {
                                strTelefonNo = strTelefonNo + " ";
                            }
                            strDate = strDate.Trim();


                            
                            // Prices are read through ReadExeIni (default "0"). Positive units
                            // give units × price; otherwise a duration above 10 gives price ×
                            // duration / 60; otherwise the price stays "0.00". For example, units
                            // "3" at 0.60 give 1.8, and units "0" with duration 150 at 0.60 give
                            // 1.5. Both unit and duration text must be integers for
                            // Convert.ToInt32.
                            if (strUcret == "0.00" || strUcret.Trim() == "0") {
                                if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090") {
                                    if (string.IsNullOrEmpty(strKontor)) {
                                        strKontor = "0";
                                    }
                                    if (System.Convert.ToInt32(strKontor) > 0) {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");


                                    }
                                    else if (System.Convert.ToInt32(strDuration) > 10) {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                    }



                                }
                                else {
                                    if (string.IsNullOrEmpty(strKontor)) {
                                        strKontor = "0";
                                    }
                                    if (System.Convert.ToInt32(strKontor) > 0) {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");


                                    }
                                    else if (System.Convert.ToInt32(strDuration) > 10) {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));
                                        iApt = 1;
                                        strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                    }
                                }

                            }
                            // CALLTIME is the date column exactly as sliced with spaces removed,
                            // or the current-minute fallback. It is not passed through
                            // DateTime.Parse in this block.
                            dteTarih = strDate;
                            strDahili = strDahiliNumara;

                            // The phonebook lookup uses the trimmed number and the current
                            // loginToken.
                            sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");

                            // A reply that looks like a login failure or is not a JSON array leads
                            // to one login, a one-second pause and one repeated lookup. A second
                            // bad reply throws at JArray.Parse.
                            if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("[") && sql.EndsWith("]")) || sql.Contains("LoginToken is invalid")) {
                                login(HotelId, _User, _Password);

                                Thread.Sleep(1000);

                                sql = post("{\r\n                                    \"Action\":\"Execute\",\r\n                                    \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                                    \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                                    \r\n                                    \"LoginToken\":\"" + loginToken + "\"}");
                            }

                            //Gelen Json Datayı Parse Et
                            JArray jsonobj = JArray.Parse(sql);
                            int namecount = jsonobj.Count();
                            string _name = "";

                            if (namecount > 0) {
                                if (jsonobj[0].Count() > 0) {
                                    _name = jsonobj[0][0]["NAME"].ToString();
                                }
                            }

                            if (_name != null && _name.Length > 0) {
                                var str = _name.GetNameAndSurname();
                                strName = str[0];
                                if (str.Count() >= 1) strSurname = str[1];
                            }
                            else {
                                strName = "-";
                                strSurname = "-";
                            }


                            strPhoneNumber = strTelefonNo;

                            //Arama Kaydını İşle 
                            sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                             "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                             "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                             "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                             "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                             "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                             "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                             "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                             "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                             "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                            // This Insert has no re-login step. A reply that is not a JSON object
                            // throws into the outer catch, which also skips the 3CX, NEC and
                            // Alcatel blocks for this line.
                            JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);

                            if (!((bool)joJson["Success"])) {
                                AddLog(joJson["Message"].ToString());
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                            else {
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                        }
                    }
                }
                // 3CX format: comma-separated records. It runs after the Karel block whenever its
                // flag is set, even if that block has already inserted the same line.
                if (threeCxAktif == "1")
                {
                    val = val.Replace(Convert.ToString((char)Msg_ENQ), "");
                    val = val.Replace(Convert.ToString((char)Msg_ACK), "");
                    val = val.Replace(Convert.ToString((char)Msg_ETX), "");
                    val = val.Replace("\r", "");
                    val = val.Replace("\n", "");
                    val = val.Replace(Convert.ToString((char)Msg_STX), "");

                    // Requires at least one comma. The whole line is then logged before parsing.
                    if (val.Split(',').Count()>1)
                    {
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Santral Call Response: " + val + Environment.NewLine;

                        //Tüm aramaları tek tek işle
                        string[] tumCagrilar = val.Split('\n');


                        // CR and LF were stripped from val above, so this loop runs once on the
                        // whole line.
                        foreach (string strCagri in tumCagrilar)
                        {
                            string strSubstrCmd = strCagri;
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ENQ), "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ACK), "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_ETX), "");
                            strSubstrCmd = strSubstrCmd.Replace("\r", "");
                            strSubstrCmd = strSubstrCmd.Replace("\n", "");
                            strSubstrCmd = strSubstrCmd.Replace(Convert.ToString((char)Msg_STX), "");
                            string[] strSubstrCmds = strSubstrCmd.Split(',');

                            if (strSubstrCmd == null || strSubstrCmd == "")
                            {
                                break;
                            }
                            // Positions: 2 duration, 7 extension and 8 number, with "Ext." removed
                            // from 7 and 8. Fewer than nine fields throw into the outer catch. No
                            // date field is read, so CALLTIME is the current minute.
                            strDahiliNumara = strSubstrCmds[7].Replace("Ext.","");
                            strDuration = strSubstrCmds[2];
                            strTelefonNo = strSubstrCmds[8].Replace("Ext.", "");
                            strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + ":00.000";
                            strUcret = "0.00";
                            strDuration = SureHesapla(strDuration);
                            strDurationString = strDuration;
                            while (strTelefonNo.Length < 5)
                            {
                                strTelefonNo = strTelefonNo + " ";
                            }
                            strDate = strDate.Trim();

                            

                            if (strUcret == "0.00" || strUcret.Trim() == "0")
                            {
                                if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090")
                                {
                                    // strKontor is not read from the 3CX line, so it holds
                                    // whatever earlier code in this call left: "" at the start,
                                    // which becomes "0" here, or the Karel units column when that
                                    // block ran first.
                                    if (string.IsNullOrEmpty(strKontor))
                                    {
                                        strKontor = "0";
                                    }
                                    if (System.Convert.ToInt32(strKontor) > 0)
                                    {
                                        // In this block a missing price key falls back to "6.00"
                                        // for YD numbers and "3.00" for the rest. Foreign numbers
                                        // need a duration above 10 to be priced, others above 0.
                                        // For example, duration 90 with "3.00", read as 3 under a
                                        // culture whose decimal separator is a comma, gives 4.5.
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "6.00").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");


                                    }
                                    else if (System.Convert.ToInt32(strDuration) > 10)
                                    {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "6.00").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                    }



                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(strKontor))
                                    {
                                        strKontor = "0";
                                    }
                                    if (System.Convert.ToInt32(strKontor) > 0)
                                    {
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "3.00").Replace(".", ","));
                                        iApt = 0;
                                        strUcret = (kontorFiyat * System.Convert.ToDouble(strKontor)).ToString().Replace(",", ".");


                                    }
                                    else if (System.Convert.ToInt32(strDuration) > 0)
                                    {
                                        // Domestic duration pricing: price × duration / 60 for any
                                        // positive duration, with ISDOMESTIC-style flag iApt set
                                        // to 1, although this block's Insert does not send it.
                                        var kontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "3.00").Replace(".", ","));
                                        iApt = 1;
                                        strUcret = (kontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                    }
                                }

                            }
                            
                            
                            // CALLTIME is the current-minute text built above, sent without
                            // further parsing.
                            dteTarih = strDate;
                            strDahili = strDahiliNumara;

                            // Phonebook lookup with one re-login, a one-second pause and a
                            // repeated lookup when the reply is not a JSON array or looks like a
                            // login failure.
                            sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");

                            if (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("[") && sql.EndsWith("]")) || sql.Contains("LoginToken is invalid"))
                            {
                                login(HotelId, _User, _Password);

                                Thread.Sleep(1000);

                                sql = post("{\r\n                                    \"Action\":\"Execute\",\r\n                                    \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                                    \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                                    \r\n                                    \"LoginToken\":\"" + loginToken + "\"}");
                            }

                            //Gelen Json Datayı Parse Et
                            JArray jsonobj = JArray.Parse(sql);
                            int namecount = jsonobj.Count();
                            string _name = "";

                            if (namecount > 0)
                            {
                                if (jsonobj[0].Count() > 0)
                                {
                                    _name = jsonobj[0][0]["NAME"].ToString();
                                }
                            }

                            if (_name != null && _name.Length > 0)
                            {
                                var str = _name.GetNameAndSurname();
                                strName = str[0];
                                if (str.Count() >= 1) strSurname = str[1];
                            }
                            else
                            {
                                strName = "-";
                                strSurname = "-";
                            }


                            strPhoneNumber = strTelefonNo;

                            //Arama Kaydını İşle 
                            sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                             "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                             "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                             "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                             "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                             "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                             "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                             "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                             "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                             "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                            // No re-login step for this Insert. A reply that is not a JSON object
                            // throws into the outer catch and skips the NEC and Alcatel blocks.
                            JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);

                            if (!((bool)joJson["Success"]))
                            {
                                AddLog(joJson["Message"].ToString());
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                            else
                            {
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                        }
                    }
                }



                // NEC format: only lines containing "POT" are processed. Any other line returns
                // here, before the Alcatel check.
                if (NecSantralAktif == "1"){
                    //Nec Santrali

                    if (!val.Contains("POT")) return;
                    // When client reports no connection, TcpRefresh is called, and parsing
                    // continues either way.
                    if (!client.Connected) {
                        TcpRefresh();
                    }



                    // Fixed columns: 9-13 time, 15-19 date, 26-33 duration, 35-37 extension, 46-56
                    // number and 66-69 price. A line shorter than 70 characters throws into the
                    // outer catch.
                    strTime = val.Substring(9, 5);
                    strDate = val.Substring(15, 5);
                    strDuration = val.Substring(26, 8);
                    strDahiliNumara = val.Substring(35, 3);
                    strTelefonNo = val.Substring(46, 11);
                    strUcret = val.Substring(66, 4);
                    strDuration = SureHesapla(strDuration);

                    double dKontorFiyat = 0;

                    int iAPT = 0;

                    // Minimum durations come from ReadExeIni with default "20" and replace these
                    // initial values. A stored value that is not an integer makes Convert.ToInt32
                    // throw.
                    int _YurticiMinimumSure = 20;
                    int _YurtDisiMinimumSure = 20;

                    _YurticiMinimumSure = Convert.ToInt32(ReadExeIni(hotelid.ToString(),"EASYPMS","SANTRAL","Yurt Ici Kontor Ucretlendirme Suresi","20")); 
                    _YurtDisiMinimumSure = Convert.ToInt32(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Disi Kontor Ucretlendirme Suresi", "20")); 

                    
                    // A price is computed only when the price column reads exactly "0.00" and the
                    // SureHesapla result exceeds the threshold for the number type. For example,
                    // duration 300, threshold 20 and price 0.50 give 2.5. Otherwise the column
                    // text is sent as it is, and iAPT stays 0.
                    if (strUcret == "0.00") {
                        if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090") {
                            if (System.Convert.ToInt32(strDuration) > _YurtDisiMinimumSure) {
                                dKontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt Dışı Kontör Fiyatı", "0").Replace(".", ","));
                                iAPT = 0;
                                strUcret = (dKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                            }
                        }
                        else {
                            if (System.Convert.ToInt32(strDuration) > _YurticiMinimumSure) {
                                dKontorFiyat = System.Convert.ToDouble(ReadExeIni(hotelid.ToString(), "EASYPMS", "SANTRAL", "Yurt İçi Kontör Fiyatı", "0").Replace(".", ","));
                                iAPT = 1;
                                strUcret = (dKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");

                            }
                        }
                    }
                    // Characters 0-1 and 3-4 of the date column become strGun and strAy.
                    strDate = strDate.Trim();
                    strGun = strDate.Substring(0, 2);
                    strAy = strDate.Substring(3, 2);

                    // A five-character date such as "ab/cd" carries no year, so the current year
                    // is used.
                    if (strDate.Length == 5)
                    {
                        strYil = System.DateTime.Now.Year.ToString();
                    }
                    else if (strDate.Length > 5)
                    {
                        strYil = strDate.Substring(6, 2);
                    }

                    if (strYil.Length == 2) {
                        strYil = "20" + strYil;
                    }

                    // Hours and minutes come from characters 0-1 and 3-4 of the time column.
                    // Seconds are always "00", so "gh:ij" with "ab/cd" gives "<current year>-cd-ab
                    // gh:ij:00.000".
                    strSaat = strTime.Substring(0, 2);
                    strDakika = strTime.Substring(3, 2);
                    strSaniye = "00";

                    strDate = strYil + "-" + strAy + "-" + strGun + " " + strSaat + ":" + strDakika + ":" + strSaniye + ".000";
                    dteTarih = strDate;

                    strDahili = strDahiliNumara;


                    strNameSurname = "";
                    sql = "";
                    // Holds the result of the reply test: true means the reply looks like a login
                    // failure or is not the expected JSON shape.
                    bool LoginToken = false;
                    // The whole lookup is wrapped so that any failure, including a second bad
                    // reply, is logged with the raw reply. The insert still goes ahead, with
                    // strName and strSurname left as they were ("" unless set earlier in this
                    // call).
                    try {
                        sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");
                        LoginToken = (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("[") && sql.EndsWith("]")));


                        if (LoginToken) {
                            txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Login olunuyor..." + sql + Environment.NewLine;
                            login(HotelId, _User, _Password);
                            // This block waits four seconds after login(...) before repeating the
                            // lookup.
                            Thread.Sleep(4000);
                            sql  = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");

                           
                        }


                        if (sql != null || sql != "") {
                            // The name is read only when the array and its first element are both
                            // non-empty.
                            JArray jsonFindPHF = JArray.Parse(sql);
                            int jsonFindPHFCount = jsonFindPHF.Count();
                            if (jsonFindPHF != null && jsonFindPHFCount > 0 && jsonFindPHF[0].Count() > 0) {
                                strNameSurname = jsonFindPHF[0][0]["NAME"].ToString();
                            }




                            if (strNameSurname != null && strNameSurname.Length > 0) {
                                string[] _NameSurname = strNameSurname.GetNameAndSurname();
                                strName = _NameSurname[0];
                                // The surname is taken only when GetNameAndSurname returned more
                                // than one element. Otherwise strSurname keeps its previous value.
                                if (_NameSurname.Count() > 1) {
                                    strSurname = _NameSurname[1];
                                }
                            }
                            else {
                                strName = "-";
                                strSurname = "-";
                            }
                        }


                    }
                    catch (Exception ex) {
                        // A lookup failure is logged with the raw reply, and the insert below
                        // still runs.
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Rehber okunurken hata oluştu. Hata Kodu = " + ex.Message + " Json = " + sql + Environment.NewLine;
                    }


                    strPhoneNumber = strTelefonNo;
                    sql = "";

                    sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                     "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                     "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                     "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                     "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                     "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                     "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                     "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                     "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                     "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                     "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");

                    // Insert reply test with one re-login, a one-second pause and one repost. A
                    // reply that still is not an object makes JObject.Parse below throw into the
                    // outer catch.
                    LoginToken = (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("{") && sql.EndsWith("}")) || sql == "LoginToken is invalid");

                    if (LoginToken)
                    {
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Login olunuyor..." + sql + Environment.NewLine;
                        login(HotelId, _User, _Password);
                        Thread.Sleep(1000);                        
                        //Arama Kaydını İşle 
                        sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                     "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(dteTarih.Trim()) + "\"," +
                                     "\"EXTENSION\": \"" + JsonEscape(strDahiliNumara) + "\" ," +
                                     "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                     "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                     "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                     "\"PRICE\": \"" + JsonEscape(strUcret.Replace(",", ".")) + "\"," +
                                     "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                     "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                     "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"," +
                                     "\"ISDOMESTIC\": \"" + iAPT.ToString() + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");
                    }

                    // The outcome is logged as in the other blocks, followed by a one-second
                    // pause.
                    JObject joJson = Newtonsoft.Json.Linq.JObject.Parse(sql);
                    if (!((bool)joJson["Success"])) {
                        AddLog(joJson["Message"].ToString());
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJson["Message"].ToString() + " EXTENSION: " + strDahili.Trim() +
                                             " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                    else {
                        Thread.Sleep(1000);
                        txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() +
                                    " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                    }
                }

                if (AlcatelSantralAktif == "1") {
                    //ALCATEL SANTRALİ

                    val = val.Replace("\u0002", "");
                    val = val.Replace("\u0003", "");
                    val = val.Replace("\u0005", "");
                    val = val.Replace("\u0006", "");
                    val = val.Replace("\u0003", "");
                    val = val.Replace("\r", "");
                    val = val.Replace("\n", "");
                    val = val.Replace("\u0002", "");
                    //Tüm aramaları tek tek işle
                    string[] tumCagrilar = val.Split('\n');

                    // val[0] throws on a line that is empty after stripping, which ends in the
                    // outer catch. Lines starting with any other character are ignored without a
                    // log line.
                    if (val[0].ToString() == "J" || val[0].ToString() == "K") {
                        // LF was removed from val before the split, so this loop runs once per
                        // call on the whole line.
                        foreach (string strCagri in tumCagrilar) {
                            // When the line contains K it is cut at the first K. A J line with no
                            // K keeps an empty marker and is used from index 0, since IndexOf("")
                            // is 0.
                            string strIndex = "";
                            if (val.Contains("K")) strIndex = "K";
                            else if (val[0].ToString() == "N") strIndex = "N";
                            else if (val[0].ToString() == "L") strIndex = "L";
                            string strSubstrCmd = strCagri;
                            strSubstrCmd = strSubstrCmd.Replace("\u0005", "");
                            strSubstrCmd = strSubstrCmd.Replace("\u0006", "");
                            strSubstrCmd = strSubstrCmd.Replace("\u0003", "");
                            strSubstrCmd = strSubstrCmd.Replace("\r", "");
                            strSubstrCmd = strSubstrCmd.Replace("\n", "");
                            strSubstrCmd = strSubstrCmd.Replace("\u0002", "");

                            strSubstrCmd = strSubstrCmd.Substring(strSubstrCmd.IndexOf(strIndex));
                            AddLog("SubStr Cmd: " + strSubstrCmd);

                            if (strSubstrCmd == null || strSubstrCmd == "") {
                                break;
                            }

                            // Same column layout and defaults as the Karel block, counted from the
                            // marker. With the defaults, at least 95 characters are needed after
                            // it.
                            strDate = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Tarih Başlangıç") ?? "2"),
                                          Convert.ToInt32(JsonReadFile(json_file, "Tarih Bitiş") ?? "9")).Replace(" ", "");

                            if (string.IsNullOrEmpty(strDate)) strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + ":00.000";
                            strTime = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati") ?? "11"),
                                            Convert.ToInt32(JsonReadFile(json_file, "Başlangıç Saati Bitiş") ?? "9")).Replace(" ", "");
                            strEndTime = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Bitiş Saati Başlangıç") ?? "20"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Bitiş Saati Bitiş") ?? "9")).Replace(" ", "");
                            strDuration = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Süre Başlangıç") ?? "29"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Süre Bitiş") ?? "9")).Replace(" ", "");
                            strDahiliNumara = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili Başlangıç") ?? "38"),
                                            Convert.ToInt32(JsonReadFile(json_file, "Dahili Bitiş") ?? "9")).Replace(" ", "");
                            strDahili2 = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dahili 2 Başlangıç") ?? "47"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Dahili 2 Bitiş") ?? "9")).Replace(" ", "");
                            strHatNo = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Dış Hat Başlangıç") ?? "56"),
                                        Convert.ToInt32(JsonReadFile(json_file, "Dış Hat Bitiş") ?? "9")).Replace(" ", "");

                            strKontor = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Başlangıç") ?? "65"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Kontor Sayısı Bitiş") ?? "5")).Replace(" ", "");

                            strUcret = "0.00";
                            strTelefonNo = strSubstrCmd.Substring(Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Başlangıç") ?? "80"),
                                                    Convert.ToInt32(JsonReadFile(json_file, "Telefon Numarası Bitiş") ?? "15")).Replace(" ", "");


                            strDuration = SureHesapla(strDuration);
                            strDurationString = strDuration;
                            strDahili = strDahiliNumara;

                            // Padding to five characters keeps the two prefix Substring calls in
                            // range. CALLERPHONE is sent padded, while the lookup trims it.
                            while (strTelefonNo.Length < 5) {
                                strTelefonNo = strTelefonNo + " ";
                            }

                            strDate = strDate.Trim();


                            // This block prices by duration only and ignores the units column:
                            // above 10, the YDKontorFiyat or YIKontorFiyat field × duration / 60;
                            // otherwise "0.00". For example, duration 120 at 0.75 gives 1.5.
                            int iAPT = 0;

                            if (strTelefonNo.Substring(0, 2) == "00" && strTelefonNo.Substring(0, 4) != "0090") {
                                if (System.Convert.ToInt32(strDuration) > 10) {
                                    iAPT = 0;
                                    strUcret = (YDKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                }
                            }
                            else {
                                if (System.Convert.ToInt32(strDuration) > 10) {
                                    iAPT = 1;
                                    strUcret = (YIKontorFiyat * (System.Convert.ToDouble(strDuration) / 60)).ToString().Replace(",", ".");
                                }
                            }

                            // Logs duration, price and YIKontorFiyat so that the calculation can
                            // be checked against the exchange output.
                            AddLog("Süre: " + strDuration + " Ucret: " + strUcret.ToString() + " Yurt İçi Kontor Fiyat: " + YIKontorFiyat.ToString(), txtBilgiAkisi);
                            // Phonebook lookup with one re-login, a one-second pause and a
                            // repeated lookup when the reply looks like a login failure or is not
                            // a JSON array.
                            sql = post("{\r\n                         \"Action\":\"Execute\",\r\n                         \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                         \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                         \r\n                         \"LoginToken\":\"" + loginToken + "\"}");
                            bool LoginToken = (sql == "401" || sql.Contains("not found") || sql.Contains("LoginToken") || !(sql.StartsWith("[") && sql.EndsWith("]")) || sql.Contains("LoginToken is invalid"));

                            if (LoginToken) {
                                login(HotelId, _User, _Password);

                                Thread.Sleep(1000);

                                sql = post("{\r\n                                    \"Action\":\"Execute\",\r\n                                    \"Object\":\"SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK\",\r\n                                    \"Parameters\":{\"HOTELID\":\"" + HotelId.ToString() + "\", \"PHONENUMBER\":\"" + JsonEscape(strTelefonNo.Trim()) + "\"},\r\n                                    \r\n                                    \"LoginToken\":\"" + loginToken + "\"}");
                            }


                            //Gelen Json Datayı Parse Et
                            JArray jsonFindPHF = JArray.Parse(sql);
                            int jsonFindPHFCount = jsonFindPHF.Count();
                            string _name = "";

                            if (jsonFindPHFCount > 0) {
                                if (jsonFindPHF[0].Count() > 0) {
                                    _name = jsonFindPHF[0][0]["NAME"].ToString();
                                }
                            }

                            if (_name != null && _name.Length > 0) {
                                var str = _name.GetNameAndSurname();
                                strName = str[0];
                                if (str.Count() >= 1) strSurname = str[1];
                            }
                            else {
                                strName = "-";
                                strSurname = "-";
                            }


                            strPhoneNumber = strTelefonNo;
                            //Arama Kaydını İşle 
                            sql = post("{\r\n                            \"Action\":\"Insert\",\r\n                            \"Object\":\"HOTEL_CALLLOGS\"," +
                                             "\r\n                            \"Row\":{\"CALLTIME\": \"" + JsonEscape(strDate.Trim()) + "\"," +
                                             "\"EXTENSION\": \"" + JsonEscape(strDahili) + "\" ," +
                                             "\"HOTELID\": \"" + HotelId.ToString() + "\"," +
                                             "\"CALLERPHONE\": \"" + JsonEscape(strTelefonNo) + "\"," +
                                             "\"DURATION\": \"" + JsonEscape(strDuration.Replace(":", "")) + "\"," +
                                             "\"PRICE\": \"" + JsonEscape(strUcret) + "\"," +
                                             "\"CALLERNAME\": \"" + JsonEscape(strName) + "\"," +
                                             "\"CALLERSURNAME\": \"" + JsonEscape(strSurname) + "\"," +
                                             "\"GATEWAYNUMBER\": \"" + JsonEscape(strHatNo) + "\"},\r\n                            \"LoginToken\":\"" + loginToken + "\"}");


                            // This Insert sends strDate as CALLTIME and strDahili as EXTENSION,
                            // with no re-login step. A reply that is not a JSON object throws into
                            // the outer catch.
                            JObject joJsonInsert = Newtonsoft.Json.Linq.JObject.Parse(sql);

                            if (!((bool)joJsonInsert["Success"])) {
                                AddLog(joJsonInsert["Message"].ToString());
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlenemedi. Nedeni = " + joJsonInsert["Message"].ToString() + " EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                            else {
                                Thread.Sleep(1000);
                                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "-->  Görüşme kaydı işlendi. EXTENSION: " + strDahili.Trim() + " CALLERPHONE: " + strPhoneNumber.Trim() + " CALLTIME: " + dteTarih.Trim() + " DURATION: " + strDurationString.Trim() + Environment.NewLine;


                            }
                        }
                    }
                }

            }
            catch (Exception ex) {
                // Any exception from any block ends processing of this line and is appended
                // together with whatever sql last held, either a request or a reply. Inserts
                // already posted by earlier blocks for the same line stay posted.
                txtBilgiAkisi.Text = txtBilgiAkisi.Text + DateTime.Now.ToString() + "--> Gorusme Islenirken Hata İle Karşılaşıldı. Hata Kodu =  " + ex.Message + " JSON = " + sql + Environment.NewLine;
            }
        }

        /// <summary>
        /// Makes a value safe to place between quotes in a hand-built JSON string.
        /// JsonConvert.ToString returns a complete JSON string literal, and dropping its first and
        /// last characters removes the surrounding quotes. For example, He said "hi" becomes He
        /// said \"hi\". Null is treated as "", which yields an empty result.
        /// </summary>
        private static string JsonEscape(string value) {
            string quoted = JsonConvert.ToString(value ?? "");
            // The literal always includes its two quote characters, so Length - 2 is never
            // negative, even for an empty value.
            return quoted.Substring(1, quoted.Length - 2);
        }

    }
}
