/*
 * Holds two pieces of FrmMain logic. A menu handler asks the PMS gateway, through post, for every
 * PHONE-type HOTEL_INTERFACE_CHECKIN row of the current hotel. It joins the IDs of those rows and
 * sends one Delete for all of them, reporting success in a message box and failure or exceptions
 * through AddLog. SureHesapla turns an exchange call-duration string into a total number of
 * seconds, and AlcatelSantralAktif and SerialPortAktif decide which input layout it reads.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Both requests embed HotelId and loginToken, so they need a completed login. Any
        /// exception, including a reply that is not JSON or lacks TotalCount or ResultSets, ends in
        /// the catch and is only logged.
        /// </summary>
        private void checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                String ids = "";
                // Page 1 with 9999 items per page fetches at most 9999 rows in this one call.
                var response = post(@"{
                ""Action"":""Select"",
                ""Object"":""HOTEL_INTERFACE_CHECKIN"",
                ""Select"":[""ID"",""HOTELID""],
                ""Where"": [{ ""Column"":""TYPE"", ""Operator"":""="" , ""Value"": ""PHONE"" },{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" }],
                ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                ""TotalCount"": true,
                ""LoginToken"":""" + loginToken + @"""}", "", "");

                var res = JObject.Parse(response);
                JToken jArray = res["TotalCount"];

                // A zero count returns here, so no Delete with an empty key list is ever sent.
                if (Convert.ToInt32(jArray.ToString() ?? "0") == 0)
                {
                    return;
                }

                JArray jArray1 = (JArray)res["ResultSets"][0];
                int countjObjectArray = (jArray1).Count();

                // IDs are joined with a comma between each pair and none after the last: IDs 7, 9
                // and 12 give "7,9,12", which goes straight into the Keys array below.
                for (int i = 0; i <= countjObjectArray - 1; i++)
                {
                    if (i == countjObjectArray - 1)
                    {
                        ids += res["ResultSets"][0][i]["ID"].ToString();
                    }
                    else
                    {
                        ids = ids + res["ResultSets"][0][i]["ID"].ToString() + ",";
                    }

                }

                // The IDs are pasted as raw text, so the Keys array is valid JSON only when each
                // ID prints as a JSON literal such as a number.
                String response1 = post(@"{
                        ""Action"":""Delete"",
                        ""Object"":""HOTEL_INTERFACE_CHECKIN"",
                        ""Keys"":[" + ids + @"],
                        ""LoginToken"":""" + loginToken + @"""}", "", "");

                var res2 = JObject.Parse(response1);

                // A reply without a Success value makes this cast throw, and the catch below logs
                // it.
                if ((bool)res2["Success"])
                {
                    MessageBox.Show("İşlem Tamamlandı!");
                }
                else
                    AddLog("İşlem başarısız! " + res2["Message"].ToString(), null);
                ids = "";
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, null);
            }
        }

        private void btnSantralAktif_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Returns a count of seconds as a string. When AlcatelSantralAktif is "1" it reads a
        /// fixed-width value of three minute digits then two second digits: "00512" gives 5*60+12 =
        /// "312". Values of three characters or fewer come back unchanged, and longer ones need at
        /// least five characters for the seconds substring. Otherwise it reads colon-separated
        /// hh:mm:ss, and when SerialPortAktif is "1" it also accepts mm:ss.
        /// </summary>
        public string SureHesapla(string sure)
        {
            string toplam = "";
            string saat = "";
            string dakika = "";
            string saniye = "";
            if (AlcatelSantralAktif=="1")
            {
                if (sure.Length<=3)
                   return sure;                                
                else
                {                 
                    dakika = sure.Substring(0, 3);                    
                    saniye = sure.Substring(3,2);

                    int dakika1 = 0;
                    int saniye1 = 0;
                    dakika1 = Convert.ToInt32(dakika);
                    saniye1 = Convert.ToInt32(saniye);

                    if(dakika[0] == 0)
                    {
                        dakika=(Convert.ToInt32(dakika[1]) * 60).ToString();                        
                    }
                    dakika1 = Convert.ToInt32(dakika) * 60;                                        
                    return (dakika1+saniye1).ToString();
                }
            }
            else
            {
                // Surrounding spaces or a trailing CR/LF are stripped first, so "01:02:03\r\n"
                // splits into exactly three fields.
                sure = sure.Trim();
                string[] sure_list;
                sure_list = sure.Split(':');
                
                if (SerialPortAktif == "1")
                {
                    // Serial-port data may leave out the hour: "02:03" is read as 0 h, 2 min, 3 s.
                    // A value with no colon leaves saat empty, and indexing it below then throws.
                    if (sure_list.Count() == 2)
                    {
                        saat = "00";
                        dakika = sure_list[0];
                        saniye = sure_list[1];
                    }
                    else if (sure_list.Count() > 2)
                    {
                        saat = sure_list[0];
                        dakika = sure_list[1];
                        saniye = sure_list[2];
                    }
                }
                else
                {
                    // Without the serial port the value needs at least three fields, or this
                    // indexing throws.
                    saat = sure_list[0];
                    dakika = sure_list[1];
                    saniye = sure_list[2];
                }

                if (saat[0] == 0)
                {
                    saat = (saat[1] * 60).ToString();
                }
                else
                {
                    // Hours become seconds: "01" gives 3600.
                    saat = (Convert.ToInt32(saat) * 60 * 60).ToString();
                }

                if (dakika[0] == 0)
                {
                    dakika = (Convert.ToInt32(dakika[1]) * 60).ToString();
                }
                else
                {
                    // Minutes become seconds: "02" gives 120.
                    dakika = (Convert.ToInt32(dakika) * 60).ToString();
                }

                if (saniye[0] == 0)
                {
                    int saniyeKodu = dakika[1];
                    saniye = saniyeKodu.ToString();
                }

                // Seconds are added as read, so "01:02:03" totals 3600 + 120 + 3 = "3723".
                toplam = (Convert.ToInt32(saat) + Convert.ToInt32(dakika) + Convert.ToInt32(saniye)).ToString();

                return toplam;
            }
            
        }
    }
}
