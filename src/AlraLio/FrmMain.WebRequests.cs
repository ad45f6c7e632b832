/*
 * Pushes guest check-outs from a hotel web API to a telephone exchange, and surrounds that with
 * the HTTP, TCP and log-box plumbing it needs. CheckOutGonderAsync reads pending check-outs
 * through post and sends one framed command per room over a TcpClient or SerialPort. It then looks
 * up the matching HOTEL_INTERFACE_CHECKIN row IDs and deletes them. post and get are synchronous
 * HttpWebRequest wrappers that return the response body, or the error body on failure; login
 * stores the token that every later JSON request embeds. Form fields such as OdaNo, MisafirAdi,
 * SendCmd and CheckOutGonderiliyor carry state between steps, and the TextChanged handlers keep
 * the log boxes under their MaxLength.
 */
using AlraLio.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AlraLio
{
    public partial class FrmMain : Form
    {
		/// <summary>
		/// Runs the whole check-out cycle synchronously on the calling thread, with Thread.Sleep
		/// pauses. Each room therefore costs about one or two seconds plus CmdDelayTime before the
		/// next one starts. Any exception lands in the single catch at the end, which logs the
		/// message and clears CheckOutGonderiliyor. That includes a non-JSON reply, a missing
		/// TotalCount or ResultSets, or a failed Success cast.
		/// </summary>
		private void CheckOutGonderAsync(TcpClient client = null, SerialPort serialPort = null)
		{
			try
			{
				// The digits 0 to 9; each one is stripped out of the guest name before the name is
				// padded into the fixed-width command field.
				List<int> arr = new List<int>
				{
					0,
					1,
					2,
					3,
					4,
					5,
					6,
					7,
					8,
					9
				};
				this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut komutu gönderiliyor... " + Environment.NewLine;
				string response = this.post("{\r\n                \"Action\":\"Select\",\r\n                \"Object\":\"QA_HOTEL_INTERFACE_CHECKOUT\",\r\n                \"Select\":[\"ROOMNO\",\"GUESTNAME\",\"EXTENSION\",\"RESID\",\"RESID\",\"ROOMNO\"],\r\n                \"Where\": [{ \"Column\":\"TYPE\", \"Operator\":\"=\" , \"Value\": \"PHONE\" },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + this.HotelId.ToString() + "\" }],\r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                \"TotalCount\": true,\r\n                \"LoginToken\":\"" + this.loginToken + "\"}", "", "");
				// A reply counts as failed when it is "401", contains "not found" or "LoginToken",
				// or is not wrapped in braces. It is then posted once more with the same token,
				// followed by a one-second pause. The second reply is parsed whatever it contains,
				// so a repeated failure throws in JObject.Parse and goes to the catch.
				if (response == "401" || response.Contains("not found") || response.Contains("LoginToken") || !response.StartsWith("{") || !response.EndsWith("}") || response == "LoginToken is invalid")
				{
					response = this.post("{\r\n                \"Action\":\"Select\",\r\n                \"Object\":\"QA_HOTEL_INTERFACE_CHECKOUT\",\r\n                \"Select\":[\"ROOMNO\",\"GUESTNAME\",\"EXTENSION\",\"RESID\",\"RESID\",\"ROOMNO\"],\r\n                \"Where\": [{ \"Column\":\"TYPE\", \"Operator\":\"=\" , \"Value\": \"PHONE\" },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + this.HotelId.ToString() + "\" }],\r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                \"TotalCount\": true,\r\n                \"LoginToken\":\"" + this.loginToken + "\"}", "", "");
					Thread.Sleep(1000);
				}
				JObject checkoutList = JObject.Parse(response);
				// TotalCount is present because the request sets "TotalCount": true; zero means
				// there is nothing to send, and the method ends after logging that.
				if (Convert.ToInt32(checkoutList["TotalCount"].ToString()) == 0)
				{
					this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut yapılacak kayıt bulunamadı." + Environment.NewLine;
				}
				else
				{
					this.CheckOutGonderiliyor = true;
					JArray queryResult = (JArray)checkoutList["ResultSets"][0];
					List<HOTEL_INTERFACE_CHECKIN> CheckOutListesi = new List<HOTEL_INTERFACE_CHECKIN>();
					int keyCount = queryResult.Count();
					this.CheckOutKomutu = this.ReadExeIni(this.HotelId, "EASYPMS", "SANTRAL", "Cin Komutu", "A [ODANO] [MADI1][LNG]    [PSWD] 4     9.00      0");
					this.CheckOutKomutu = "";
					CheckOutListesi.Clear();
					if (this.KarelSantralAktif == "1" || this.SerialPortAktif == "1")
					{
						this.CheckOutKomutu = "C [ODANO] 0 [MADI1]";
					}
					else
					{
						this.CheckOutKomutu = "[STX] [D] [ODANO] [CRC] [ETX]";
					}
					string ResIdList = "";
					int i = 0;
					while (i <= keyCount - 1)
					{
						// The row values go into form fields rather than locals, so everything
						// later in this iteration, including SendText and the log lines, reads the
						// current row through those fields.
						this.OdaNo = checkoutList["ResultSets"][0][i]["ROOMNO"].ToString();
						this.MisafirAdi = checkoutList["ResultSets"][0][i]["GUESTNAME"].ToString();
						this.DahiliNo = checkoutList["ResultSets"][0][i]["EXTENSION"].ToString();
						this.Kno = checkoutList["ResultSets"][0][i]["RESID"].ToString();
						if (this.KarelSantralAktif == "1" || this.SerialPortAktif == "1")
						{
							this.CheckOutKomutu = "C [ODANO] 0 [MADI1]";
							this.MisafirAdi = this.ConvertTRCharToENChar(this.MisafirAdi);
							// Example: "AYSE 2 KAYA" loses its '2' and becomes "AYSE  KAYA" (10
							// characters), which the loop below pads with 10 spaces to exactly 20.
							// Names longer than 20 after stripping are cut to their first 20
							// characters.
							for (int j = 0; j < arr.Count(); j++)
							{
								if (this.MisafirAdi.Any((char x) => x.ToString() == arr[j].ToString()))
								{
									this.MisafirAdi = this.MisafirAdi.Replace(arr[j].ToString(), "");
								}
							}
							if (this.MisafirAdi.Length < 20)
							{
								while (this.MisafirAdi.Length < 20)
								{
									this.MisafirAdi += " ";
								}
							}
							if (this.MisafirAdi.Length > 20)
							{
								this.MisafirAdi = this.MisafirAdi.Substring(0, 20);
							}
							// The room is padded on the right with zeros up to four characters, so
							// "12" becomes "1200"; rooms of four or more characters are left as
							// they are.
							while (this.OdaNo.Length < 4)
							{
								this.OdaNo += "0";
							}
							this.CheckOutKomutu = this.CheckOutKomutu.Replace("[MADI1]", this.MisafirAdi);
							this.CheckOutKomutu = this.CheckOutKomutu.Replace("[ODANO]", this.OdaNo);
							this.CheckOutKomutu = "\u0002" + this.CheckOutKomutu + this.KarelCheckSum(this.CheckOutKomutu) + "\u0003";
							this.SendCmd = this.CheckOutKomutu;
							this.SendText(client, this.SendCmd, null, null);
							Thread.Sleep(1000);
						}
						else if (this.AlcatelSantralAktif == "1")
						{
							this.CheckOutKomutu = "D[ROOMNO]";
							// Right-aligns the room in eight characters with leading spaces, so
							// "12" becomes six spaces plus "12" and the command is "D      12"
							// before the CRC and framing are added.
							if (this.OdaNo.Length < 8)
							{
								while (this.OdaNo.Length < 8)
								{
									this.OdaNo = this.OdaNo.Insert(0, " ");
								}
							}
							this.CheckOutKomutu = this.CheckOutKomutu.Replace("[ROOMNO]", this.OdaNo);
							string CRC = this.CRCBUL(this.CheckOutKomutu);
							this.CheckOutKomutu = "\u0002" + this.CheckOutKomutu + CRC + "\u0003";
							this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut komutu gönderiliyor... " + Environment.NewLine;
							this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->CheckOut Komutu: " + this.CheckOutKomutu + Environment.NewLine;
							this.SendCmd = this.CheckOutKomutu;
							this.SendText(client, this.SendCmd, null, null);
							Thread.Sleep(2000);
						}
						// This check stands apart from the if/else above, so it runs for every row
						// whenever its flag is "1". Replacing "123" puts the room into the
						// template: room 204 gives "GO | RN204 |".
						if (this.NecSantralAktif == "1")
						{
							this.CheckOutKomutu = "GO | RN123 |";
							this.CheckOutKomutu = this.CheckOutKomutu.Replace("123", this.OdaNo);
						}
						this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut komutu: " + this.SendCmd + Environment.NewLine;
						this.CheckOutGonderiliyor = true;
						// CmdDelayTime is converted to milliseconds for the pause. A non-numeric
						// value throws here, and the catch then ends the whole cycle.
						Thread.Sleep(Convert.ToInt32(this.CmdDelayTime));
						// When no TcpClient was passed but a SerialPort was, the last SendCmd is
						// written to the serial port.
						if (client != null)
						{
						}
						else if (serialPort != null)
						{
							this.SendText(null, this.SendCmd, null, serialPort);
						}
						if (this.SamsungYeniAktif == "1")
						{
							this.Smg.SendCout(checkoutList, i);
							Thread.Sleep(1000);
						}
						// The collected entries hold the padded name and room, not the API values;
						// only RESID is read from them afterwards.
						CheckOutListesi.Add(new HOTEL_INTERFACE_CHECKIN
						{
							GUESTNAME = this.MisafirAdi,
							HOTELID = this.HotelId.ToString(),
							RESID = this.Kno,
							ROOMNO = this.OdaNo,
							TYPE = "PHONE"
						});
						this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> " + this.MisafirAdi + " kişisi checkout yapıldı. Oda no: " + this.OdaNo + Environment.NewLine;
						i++;
					}
					this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut komutu gönderildi. " + Environment.NewLine;
					// Joins the RESIDs with commas and no trailing comma, so 5, 7, 9 gives
					// "5,7,9". The values go unquoted into the JSON IN array below, so the array
					// parses only when they are numeric.
					for (int i2 = 0; i2 <= CheckOutListesi.Count() - 1; i2++)
					{
						if (i2 == CheckOutListesi.Count() - 1)
						{
							ResIdList += CheckOutListesi[i2].RESID;
						}
						else
						{
							ResIdList = ResIdList + CheckOutListesi[i2].RESID + ",";
						}
					}
					// Maps the reservation IDs to the ID keys of HOTEL_INTERFACE_CHECKIN rows for
					// this hotel, because the Delete action below takes row keys, not RESIDs.
					string resultBody = this.post("{\r\n                \"Action\":\"Select\",\r\n                \"Object\":\"HOTEL_INTERFACE_CHECKIN\",\r\n                \"Select\":[\"ID\"],\r\n                \"Where\": [{ \"Column\":\"RESID\", \"Operator\":\"IN\" , \"Value\": [" + ResIdList + "] },{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + this.HotelId.ToString() + "\" }],\r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                \"LoginToken\":\"" + this.loginToken + "\"}", "", "");
					if (resultBody != null)
					{
						checkoutList = JObject.Parse(resultBody);
						string DeleteKeys = "";
						queryResult = (JArray)checkoutList["ResultSets"][0];
						// Reuses i from the send loop and builds the comma-separated key list the
						// same way the RESID list was built.
						for (i = 0; i <= queryResult.Count() - 1; i++)
						{
							if (i == queryResult.Count() - 1)
							{
								DeleteKeys += checkoutList["ResultSets"][0][i]["ID"].ToString();
							}
							else
							{
								DeleteKeys = DeleteKeys + checkoutList["ResultSets"][0][i]["ID"].ToString() + ",";
							}
						}
						List<string> list = new List<string>();
						// The Delete reply's Success flag decides which log line is written; on
						// failure the whole reply object is logged as the reason.
						string str = this.post("{\r\n                        \"Action\":\"Delete\",\r\n                        \"Object\":\"HOTEL_INTERFACE_CHECKIN\",\r\n                        \"Keys\":[" + DeleteKeys + "],\r\n                        \"LoginToken\":\"" + this.loginToken + "\"}", "", "");
						JObject o = JObject.Parse(str);
						if ((bool)o["Success"])
						{
							this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut İşlemi Yapıldı." + Environment.NewLine;
						}
						else
						{
							this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> CheckOut Yapılamadı. Nededi: " + o?.ToString() + Environment.NewLine;
						}
						CheckOutListesi.Clear();
						list.Clear();
						// CheckOutGonderiliyor is cleared here or in the catch; if resultBody is
						// null, neither of those runs and the flag stays true.
						this.CheckOutGonderiliyor = false;
						this.AddLog("CheckOut gönderimi tamamlandı", this.txtCInOutIslemleri);
					}
				}
			}
			catch (Exception ex)
			{
				this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "--> Hata. Hata Kodu = " + ex.Message;
				this.CheckOutGonderiliyor = false;
			}
		}

		/// <summary>
		/// Builds "RE|RN&lt;room&gt;|DNY|" by replacing "123" in the template, and sends it over
		/// the form's TcpClient only when the flag checked here is "1".
		/// </summary>
		public void OdaTelefonKapat(string OdaNo)
		{
			string CmdKapat = "";
			CmdKapat = "RE|RN123|DNY|";
			if (this.NecSantralAktif == "1")
			{
				CmdKapat = CmdKapat.Replace("123", OdaNo);
				this.SendText(this.client, CmdKapat, null, null);
				this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->" + OdaNo + " nolu odanın telefonu kapatıldı. " + Environment.NewLine;
			}
		}
		/// <summary>
		/// Builds and sends the same "RE|RN&lt;room&gt;|DNY|" text, under the same flag, as
		/// OdaTelefonKapat, and writes the same log line.
		/// </summary>
		public void OdaTelefonAc(string OdaNo)
		{
			string CmdKapat = "";
			CmdKapat = "RE|RN123|DNY|";
			if (this.NecSantralAktif == "1")
			{
				CmdKapat = CmdKapat.Replace("123", OdaNo);
				this.SendText(this.client, CmdKapat, null, null);
				this.txtCInOutIslemleri.Text += DateTime.Now.ToString() + "-->" + OdaNo + " nolu odanın telefonu kapatıldı. " + Environment.NewLine;
			}
		}
		/// <summary>
		/// When txtLogs reaches MaxLength, its text is appended to logPath as UTF-16 and the box is
		/// cleared. If the write throws, Clear is skipped and the exception is swallowed, so the
		/// text stays and the next change tries again.
		/// </summary>
		private void txtLogs_TextChanged(object sender, EventArgs e)
		{
			if (this.txtLogs.Text.Length >= this.txtLogs.MaxLength)
			{
				try
				{
					if (this.txtLogs.Text.Length > 0)
					{
						File.AppendAllText(this.logPath, this.txtLogs.Text, Encoding.Unicode);
					}
					this.txtLogs.Clear();
				}
				catch (Exception ex)
				{
				}
			}
		}
		/// <summary>
		/// This box, like txtCInOutIslemleri below, is simply emptied at MaxLength, and its text is
		/// discarded rather than saved.
		/// </summary>
		private void txtBilgiAkisi_TextChanged(object sender, EventArgs e)
		{
			if (this.txtBilgiAkisi.Text.Length >= this.txtBilgiAkisi.MaxLength)
			{
				this.txtBilgiAkisi.Clear();
			}
		}
		private void txtCInOutIslemleri_TextChanged(object sender, EventArgs e)
		{
			if (this.txtCInOutIslemleri.Text.Length >= this.txtCInOutIslemleri.MaxLength)
			{
				this.txtCInOutIslemleri.Clear();
			}
		}
		private void gorusmeAlanBasSonTanimlariToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FrmGorusmeAlanBasSonTanimlari frm = new FrmGorusmeAlanBasSonTanimlari();
			frm.Show();
		}
		private void SP_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
		}
		private void alanBasSonTanimlamalariToolStripMenuItem_Click(object sender, EventArgs e)
		{
			gorusmeAlanBasSonTanimlariToolStripMenuItem_Click(sender, e);
		}
		private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
		}
		private void button1_Click(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Sleeps 500 ms on the thread that raises the tick, then returns early only when both busy
		/// flags are already true. Otherwise it sets both flags, runs SendCommand, and clears both
		/// flags afterwards.
		/// </summary>
		private void tmGonder_Tick(object sender, EventArgs e)
		{
			Thread.Sleep(500);
			if (this.CheckInGonderiliyor && this.CheckOutGonderiliyor)
			{
				return;
			}
			this.CheckInGonderiliyor = true;
			this.CheckOutGonderiliyor = true;
			this.AddLog("Cin Cout Komutları Gönderiliyor...", null);
			this.SendCommand(this.client, this.SP, false);
			this.AddLog("Cin Cout Komutları Gönderildi...", null);
			this.CheckInGonderiliyor = false;
			this.CheckOutGonderiliyor = false;
		}
		/// <summary>
		/// Sends one GET with Digest credentials to a fixed query URL; the password is read from
		/// the INI. It then logs the body, the cookie count and each cookie to txtBilgiAkisi.
		/// </summary>
		public void GetCookie()
		{
			string responseString = null;
			string header = "";
			String opUrl = "https://192.168.1.10:8443/pmsapi?token=YOUR_API_TOKEN&format=xml&data=<pms_data_request><checkin><address>18</address><language>TR</language><room>18</room><name>OPERASYON</name><extension>18</extension><datein>20230315</datein><dateout>20230315</dateout></checkin></pms_data_request>";
			// These are process-wide ServicePointManager settings, so they also apply to every
			// later request the process makes.
			if (opUrl.StartsWith("https"))
			{
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				ServicePointManager.DefaultConnectionLimit = 9999;
			}
			HttpWebRequest request = WebRequest.Create(opUrl) as HttpWebRequest;
			// Specify the credentials.
			CredentialCache myCredentialCache = new CredentialCache
			{
				{
					new Uri(opUrl),
					"Digest",
					new NetworkCredential("cdrapi", ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "GrandStream Api Password", ""))
				}
			};
			request.Credentials = myCredentialCache;
			request.PreAuthenticate = true;
			request.Host = opUrl.Replace("https://", "").Replace("http://", "").Split('/')[0];
			request.MaximumAutomaticRedirections = int.MaxValue;
			request.Method = "GET";
			request.ContentType = "text/xml";
			request.Accept = "text/xml";
			request.Timeout = int.MaxValue;
			request.ReadWriteTimeout = int.MaxValue;
			Encoding enc = Encoding.GetEncoding("utf-8");
			try
			{
				this.AddLog("post 1", this.txtBilgiAkisi);
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				responseString = new StreamReader(response.GetResponseStream(), enc).ReadToEnd();
				this.AddLog("post 2", this.txtBilgiAkisi);
				this.AddLog("Cookies count : " + response.Cookies.Count.ToString(), this.txtBilgiAkisi);
				foreach (object cookie in response.Cookies)
				{
					this.AddLog(cookie.ToString(), this.txtBilgiAkisi);
				}
				// GetResponse throws WebException for error statuses, so a 401 normally goes to
				// the catch, which keeps the error body as responseString.
				if (response.StatusCode == HttpStatusCode.Unauthorized)
				{
					this.AddLog("401", this.txtBilgiAkisi);
				}
				response.Close();
			}
			catch (WebException e)
			{
				if (e.Response != null)
				using (WebResponse response2 = e.Response)
				{
					using (Stream data = response2.GetResponseStream())
					{
						using (StreamReader sr = new StreamReader(data))
						{
							responseString = sr.ReadToEnd();
						}
					}
				}
			}
			this.AddLog("header: " + header, this.txtBilgiAkisi);
			this.AddLog("response:  " + responseString, this.txtBilgiAkisi);
		}

		public async void executeUrl3() {
		}

		/// <summary>
		/// Sends a GET through HttpClient with the same Digest user and INI password, and
		/// PreAuthenticate set. The credential's domain is the URL itself. The response body is
		/// logged whatever its status.
		/// </summary>
		public async Task executeUrl(string url)
		{
			AddLog("exeCuteUrl", txtBilgiAkisi);
			NetworkCredential credentials = new NetworkCredential("cdrapi", ReadExeIni(HotelId, "EASYPMS", "SANTRAL", "GrandStream Api Password", ""), url);
			HttpClientHandler handler = new HttpClientHandler();
			handler.Credentials = credentials;
			handler.PreAuthenticate = true;
			HttpClient client = new HttpClient(handler);
			Uri uri = new Uri(url);
			HttpResponseMessage response = await client.GetAsync(uri);
			string responseBody = await response.Content.ReadAsStringAsync();
			AddLog("responseBody: " + responseBody, txtBilgiAkisi);
			AddLog("exeCuteUrl end", txtBilgiAkisi);
		}

		/// <summary>
		/// Returns the body and the final URI after any redirects. The body is written only for
		/// POST with non-null postData, and the timeout is 50 seconds. It returns null, with
		/// responseUri null, when requestUri is empty or the created request is not HTTP. Response
		/// cookies are added to cookieContainer so a later call can reuse the session.
		/// </summary>
		private static string doRequestWithBytesPostData(string requestUri, string method, byte[] postData, CookieContainer cookieContainer, string userAgent, string acceptHeaderString, string referer, string contentType, out string responseUri)
		{
			string responseBody = "";
			if (!String.IsNullOrEmpty(requestUri))
			{
				HttpWebRequest request = WebRequest.Create(requestUri) as HttpWebRequest;
				if (request != null)
				{
					request.KeepAlive = true;
					// BypassCache forces a network round trip. Clearing Expect stops the request
					// from waiting for a 100-Continue reply before the body is sent.
					System.Net.Cache.RequestCachePolicy requestCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);

					request.CachePolicy = requestCachePolicy;

					request.Expect = null;

					if (!String.IsNullOrEmpty(method))
						request.Method = method;

					if (!String.IsNullOrEmpty(acceptHeaderString))
						request.Accept = acceptHeaderString;

					if (!String.IsNullOrEmpty(referer))
						request.Referer = referer;

					if (!String.IsNullOrEmpty(contentType))
						request.ContentType = contentType;

					if (!String.IsNullOrEmpty(userAgent))
						request.UserAgent = userAgent;

					if (cookieContainer != null)
						request.CookieContainer = cookieContainer;

					request.Timeout = 50000;
					if (request.Method == "POST")
					{
						if (postData != null)
						{
							request.ContentLength = postData.Length;
							using (Stream writeStream = request.GetRequestStream())
							{
								writeStream.Write(postData, 0, postData.Length);
							}
						}
					}
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response != null)
						{
							responseUri = response.ResponseUri.AbsoluteUri;
							if (cookieContainer != null)
								cookieContainer.Add(response.Cookies);
							// Each cookie opens a modal MessageBox, so this call blocks until
							// every box is dismissed.
							foreach (var cookie in response.Cookies)
								MessageBox.Show(cookie.ToString());

							using (StreamReader readStream = new StreamReader(response.GetResponseStream()))
							{
								var content = readStream.ReadToEnd();
								responseBody = content;
							}
							return responseBody;
						}
					}
				}
			}
			responseUri = null;
			return null;
		}

        /// <summary>
        /// Builds the endpoint from the JSON's Action and Object, dropping one trailing '/' from
        /// ENDPOINTURL. For example, base "B/" with Action "Select" and Object "ROOM" gives
        /// "B/Select/ROOM".
        /// </summary>
        public string getApiUrl(string req)
        {
            try
            {
                JObject jobj = JObject.Parse(req);

                string action = jobj["Action"].ToString();
                string _object = jobj["Object"].ToString();
                if (!string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(_object))
                    return (ENDPOINTURL[ENDPOINTURL.Length - 1].ToString() == "/" ? ENDPOINTURL.Substring(0, ENDPOINTURL.Length - 1) : ENDPOINTURL) + "/" + action + "/" + _object;
                else return null;
            } catch (Exception ex)
            {
                // Invalid JSON, or a missing Action or Object (ToString on a null token throws),
                // falls back to the bare ENDPOINTURL. Present but empty values return null
                // instead.
                return ENDPOINTURL;
            }
        }

        /// <summary>
        /// Posts the JSON text to url, or to ENDPOINTURL when url is empty. It returns the body,
        /// the error body from a WebException, null when there is no response, or "401". Callers
        /// such as CheckOutGonderAsync test for that "401" string.
        /// </summary>
        private string post(string requestBody, string BearerToken = "", string url = "")
		{
			string responseString = null;
			if (ENDPOINTURL.StartsWith("https"))
			{
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				ServicePointManager.DefaultConnectionLimit = 9999;
				// This process-wide callback accepts a server certificate only when there are no
				// SSL policy errors, and it replaces any callback set elsewhere.
				ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
				{
					return errors == SslPolicyErrors.None;
				};
			}
			HttpWebRequest request = WebRequest.Create(url == "" ? this.ENDPOINTURL : url) as HttpWebRequest;
			// The Host header always comes from ENDPOINTURL, even when url points to another
			// server.
			request.Host = this.ENDPOINTURL.Replace("https://", "").Replace("http://", "").Split('/')[0];
			request.AutomaticDecompression = DecompressionMethods.GZip;
			request.AllowAutoRedirect = true;
			request.MaximumAutomaticRedirections = int.MaxValue;
			request.Method = "POST";
			request.ContentType = "application/json";
			request.Accept = "application/json";
			request.Timeout = int.MaxValue;
			request.ReadWriteTimeout = int.MaxValue;
			byte[] data = Encoding.UTF8.GetBytes(requestBody);
			// The request stream is opened and written outside the try, so a connection failure
			// here throws to the caller instead of yielding null.
			Stream postStream = request.GetRequestStream();
			postStream.Write(data, 0, data.Length);
			postStream.Close();
			Encoding enc = Encoding.GetEncoding("utf-8");
			try
			{
				HttpWebResponse response = (HttpWebResponse)(request != null ? request.GetResponse() : null);
				responseString = new StreamReader(response.GetResponseStream(), enc).ReadToEnd();
				if (response.StatusCode == HttpStatusCode.Unauthorized)
				{
					return "401";
				}
				response.Close();
			}
			catch (WebException e)
			{
				if (e.Response != null)
				using (WebResponse response2 = e.Response)
				{
					using (Stream data2 = response2.GetResponseStream())
					{
						using (StreamReader sr = new StreamReader(data2))
						{
							responseString = sr.ReadToEnd();
						}
					}
				}
			}
			return responseString;
		}
		private string get(string requestBody, string ReqUrl)
		{
			string responseString = null;
			// Same TLS setup, Host handling and error-body capture as post, but it sends a GET to
			// ReqUrl and sets PreAuthenticate.
			if (ReqUrl.StartsWith("https"))
			{
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				ServicePointManager.DefaultConnectionLimit = 9999;
			}
			HttpWebRequest request = WebRequest.Create(ReqUrl) as HttpWebRequest;
			request.Host = ReqUrl.Replace("https://", "").Replace("http://", "").Split('/')[0];
			request.PreAuthenticate = true;
			request.AllowAutoRedirect = true;
			request.MaximumAutomaticRedirections = int.MaxValue;
			request.Method = "GET";
			request.Timeout = int.MaxValue;
			request.ReadWriteTimeout = int.MaxValue;
			if (request.Method != "GET")
			{
				byte[] data = Encoding.UTF8.GetBytes(requestBody);
				Stream postStream = request.GetRequestStream();
				postStream.Write(data, 0, data.Length);
				postStream.Close();
			}
			Encoding enc = Encoding.GetEncoding("utf-8");
			try
			{
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				responseString = new StreamReader(response.GetResponseStream(), enc).ReadToEnd();
				if (response.StatusCode == HttpStatusCode.Unauthorized)
				{
					return "401";
				}
				response.Close();
			}
			catch (WebException e)
			{
				if (e.Response != null)
				using (WebResponse response2 = e.Response)
				{
					using (Stream data2 = response2.GetResponseStream())
					{
						using (StreamReader sr = new StreamReader(data2))
						{
							responseString = sr.ReadToEnd();
						}
					}
				}
			}
			return responseString;
		}
		/// <summary>
		/// Posts a Login action and, when Success is true, stores the token, the hotel ID and Smg's
		/// copy of the token. A non-numeric _hotelid throws after loginToken is already set; the
		/// catch then shows the message and returns false. A non-null EndPointUrl replaces
		/// ENDPOINTURL before the call.
		/// </summary>
		public bool login(string _hotelid, string user, string password, string EndPointUrl = null)
		{
			try
			{
				if (!string.IsNullOrEmpty(EndPointUrl))
				{
					this.ENDPOINTURL = EndPointUrl;
				}
				// Each value passes through JsonEscape before it is spliced into the JSON text.
				string respo = this.post("{ \"Action\":\"Login\", \"Tenant\":\"" + JsonEscape(_hotelid) + "\", \"Usercode\":\"" + JsonEscape(user) + "\", \"Password\":\"" + JsonEscape(password) + "\" }", "", "");
				JObject jtoken = JObject.Parse(respo);
				if ((bool)jtoken["Success"])
				{
					this.loginToken = (string)jtoken["LoginToken"];
					this.hotelid = Convert.ToInt32(_hotelid);
					if (this.Smg != null)
					{
						this.Smg.loginToken = this.loginToken;
					}
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				this.AddLog(ex.Message, null);
				return false;
			}
		}
		/// <summary>
		/// Only the loginToken argument reaches the request. The body is a fixed department query,
		/// and the method returns null whatever the reply.
		/// </summary>
		private string ApiSelect(string Object, string[] Fields, string @where = "", string loginToken = "", string orderBy = "", string Paging = "")
		{
			string respo = this.post("{\r\n                \"Action\":\"Select\",\r\n                \"Object\":\"HOTEL_DEPARTMENT\",\r\n                \"Where\": [{ \"Column\":\"DEPTTYPE\", \"Operator\":\"=\" , \"Value\": 2 }],\r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n                \"LoginToken\":\"" + loginToken + "\"}", "", "");
			return null;
		}
		/// <summary>
		/// Listens on ip:port and blocks forever in AcceptSocket, handling one connection at a
		/// time.
		/// </summary>
		public void ListenerOnRead(string ip, int port)
		{
			try
			{
				IPAddress localAddr = IPAddress.Parse(ip);
				Console.WriteLine("Starting TCP listener...");
				TcpListener server = new TcpListener(localAddr, port);
				server.Start();
				while (true)
				{
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Server is listening on " + server.LocalEndpoint?.ToString() + Environment.NewLine;
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Waiting for a connection..." + Environment.NewLine;
					Socket s = server.AcceptSocket();
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Connection accepted." + Environment.NewLine;
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Reading data..." + Environment.NewLine;
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Reading data..." + Environment.NewLine;
					// Each connection gets one Receive of up to 100 bytes; anything beyond that
					// first read is dropped when the socket closes. Each byte is logged on its own
					// line as the char with the same code value.
					byte[] b = new byte[100];
					int k = s.Receive(b);
					this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Recieved data: " + Environment.NewLine;
					for (int i = 0; i < k; i++)
					{
						this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Recieved data: " + Convert.ToChar(b[i]) + Environment.NewLine;
					}

					s.Close();
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as an unparsable IP, a busy port or a socket error, ends the
				// loop and logs only the stack trace.
				this.txtBilgiAkisi.Text += DateTime.Now.ToString() + "-->Error: " + ex.StackTrace + Environment.NewLine;
			}
		}
	}
}
