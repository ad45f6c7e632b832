// Stand-in for the hotel PMS JSON web API that AlraLio's FrmMain.post() talks to (the real one cannot be had here).
// One endpoint; the body's "Action" decides: Login, Select, Insert, Update, Delete, Execute, Function.
// Tables live in memory, seeded from a JSON file; every answer is worked out from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PmsApi
{
    public class PmsServer
    {
        private readonly Dictionary<string, List<JObject>> tables = new Dictionary<string, List<JObject>>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly object sync = new object();
        private HttpListener listener;
        public TextWriter Log { get; set; } = Console.Out;

        public PmsServer(string seedFile)
        {
            string seed = File.ReadAllText(seedFile).Replace("{TODAY}", DateTime.Today.ToString("yyyy-MM-dd"));
            foreach (var table in JObject.Parse(seed).Properties())
                tables[table.Name] = table.Value.Children<JObject>().ToList();
        }

        public List<JObject> Table(string name)
        {
            lock (sync)
            {
                if (!tables.ContainsKey(name))
                    tables[name] = new List<JObject>();
                return tables[name];
            }
        }

        public void ForgetTokens()
        {
            lock (sync) tokens.Clear();
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (ObjectDisposedException) { return; }
            catch (HttpListenerException) { return; }

            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string answer;
            try
            {
                lock (sync) answer = Handle(JObject.Parse(body));
            }
            catch (Exception ex)
            {
                answer = new JObject { ["Success"] = false, ["Message"] = ex.Message }.ToString();
            }
            Log.WriteLine("<< " + body.Replace("\r", "").Replace("\n", " "));
            Log.WriteLine(">> " + answer.Replace("\r", "").Replace("\n", " "));
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = answer.StartsWith("{") || answer.StartsWith("[") ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Handle(JObject req)
        {
            string action = (string)req["Action"];
            if (action == "Login")
                return Login(req);
            if (!tokens.Contains((string)req["LoginToken"] ?? ""))
                return "LoginToken is invalid";
            string name = (string)req["Object"];
            switch (action)
            {
                case "Select": return Select(name, req);
                case "Insert": return Insert(name, (JObject)req["Row"]);
                case "Update": return Update(name, (JObject)req["Row"]);
                case "Delete": return Delete(name, (JArray)req["Keys"]);
                case "Execute": return Execute(name, (JObject)req["Parameters"] ?? new JObject());
                case "Function": return Function(name);
            }
            return Result(false, "Bilinmeyen işlem: " + action);
        }

        private static string Result(bool success, string message)
        {
            return new JObject { ["Success"] = success, ["Message"] = message }.ToString();
        }

        private static string Sets(IEnumerable<JObject> rows)
        {
            return new JArray { new JArray(rows) }.ToString();
        }

        private string Login(JObject req)
        {
            bool known = Table("USERS").Any(u => (string)u["TENANT"] == (string)req["Tenant"]
                && (string)u["USERCODE"] == (string)req["Usercode"] && (string)u["PASSWORD"] == (string)req["Password"]);
            if (!known)
                return Result(false, "Kullanıcı adı veya şifre hatalı");
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new JObject { ["Success"] = true, ["LoginToken"] = token }.ToString();
        }

        // Views that the program reads, worked out from the tables
        private IEnumerable<JObject> Rows(string name)
        {
            Func<string, string> extension = roomNo =>
                (string)Table("HOTEL_ROOM").FirstOrDefault(r => (string)r["ROOMNO"] == roomNo)?["EXTENSION"];
            Func<JObject, bool> sent = res =>
                Table("HOTEL_INTERFACE_CHECKIN").Any(c => (string)c["RESID"] == (string)res["RESID"] && (string)c["TYPE"] == "PHONE");
            switch (name)
            {
                case "QA_HOTEL_INTERFACE_CHECKIN":
                    return Table("HOTEL_RESERVATION").Where(r => (string)r["STATUS"] == "INHOUSE" && !sent(r)).Select(r =>
                    {
                        var row = (JObject)r.DeepClone();
                        row["GUESTNAME"] = r["LNAME"] + " " + r["GNAME"];
                        row["EXTENSION"] = extension((string)r["ROOMNO"]);
                        row["TYPE"] = "PHONE";
                        return row;
                    });
                case "QA_HOTEL_INTERFACE_CHECKOUT":
                    return Table("HOTEL_RESERVATION").Where(r => (string)r["STATUS"] == "DEPARTED" && sent(r)).Select(r => new JObject
                    {
                        ["ROOMNO"] = r["ROOMNO"], ["GUESTNAME"] = r["LNAME"] + " " + r["GNAME"], ["EXTENSION"] = extension((string)r["ROOMNO"]),
                        ["RESID"] = r["RESID"], ["HOTELID"] = r["HOTELID"], ["TYPE"] = "PHONE"
                    });
                case "QA_HOTEL_WAKEUPCALL":
                    return Table("HOTEL_WAKEUPCALL").Select(w =>
                    {
                        var row = (JObject)w.DeepClone();
                        string[] parts = ((string)w["WAKEUPDATE"]).Split(' ');
                        row["WAKEUPDATE"] = parts[0];
                        row["WAKEUPTIME"] = parts.Length > 1 ? parts[1] : "00:00:00";
                        return row;
                    });
            }
            return Table(name);
        }

        private static bool Matches(JObject row, JArray where)
        {
            foreach (JObject condition in where ?? new JArray())
            {
                string value = row[(string)condition["Column"]] + "";
                JToken wanted = condition["Value"];
                bool ok = wanted is JArray list && (string)condition["Operator"] == "IN" ? list.Any(v => v + "" == value) : wanted + "" == value;
                if (!ok)
                    return false;
            }
            return true;
        }

        private string Select(string name, JObject req)
        {
            var found = Rows(name).Where(r => Matches(r, (JArray)req["Where"])).ToList();
            var columns = ((JArray)req["Select"])?.Select(c => (string)c).Distinct().ToList();
            var paging = req["Paging"];
            int perPage = paging != null ? (int)paging["ItemsPerPage"] : found.Count;
            int page = paging != null ? (int)paging["Current"] : 1;
            var rows = found.Skip((page - 1) * perPage).Take(perPage).Select(r =>
                columns == null ? r : new JObject(columns.Select(c => new JProperty(c, r[c]))));
            return new JObject { ["Success"] = true, ["TotalCount"] = found.Count, ["ResultSets"] = new JArray { new JArray(rows) } }.ToString();
        }

        private string Insert(string name, JObject row)
        {
            var table = Table(name);
            row = (JObject)row.DeepClone();
            row["ID"] = table.Select(r => (int?)r["ID"] ?? 0).DefaultIfEmpty(0).Max() + 1;
            if (name == "HOTEL_INTERFACE_CHECKIN" && row["TYPE"] == null)
                row["TYPE"] = "PHONE";
            table.Add(row);
            return new JObject { ["Success"] = true, ["Message"] = "Kayıt eklendi", ["ID"] = row["ID"] }.ToString();
        }

        private string Update(string name, JObject row)
        {
            var target = Table(name).FirstOrDefault(r => r["ID"] + "" == row["ID"] + "");
            if (target == null)
                return Result(false, "Kayıt bulunamadı: " + row["ID"]);
            foreach (var field in row.Properties().Where(p => p.Name != "ID"))
                target[field.Name] = field.Value;
            return Result(true, "Kayıt güncellendi");
        }

        private string Delete(string name, JArray keys)
        {
            var ids = keys.Select(k => k + "").ToList();
            int count = Table(name).RemoveAll(r => ids.Contains(r["ID"] + ""));
            return Result(true, count + " kayıt silindi");
        }

        private string Execute(string name, JObject p)
        {
            switch (name)
            {
                case "SP_HOTEL_FIND_PHONE_FROM_PHONEBOOK":
                    return Sets(Table("HOTEL_PHONEBOOK").Where(r => (string)r["PHONENUMBER"] == (string)p["PHONENUMBER"])
                        .Select(r => new JObject { ["NAME"] = r["NAME"] }));
                case "SP_READHOTELCONFIG":
                    return Sets(Table("HOTEL_CONFIG").Where(r => (string)r["KEYSTR"] == (string)p["KEYSTR"])
                        .Select(r => new JObject { ["CURRENTVALUE"] = r["CURRENTVALUE"] }));
                case "SP_EASYPMS_DELETE_HOTEL_INTERFACE_CHECKIN":
                    var resIds = ((string)p["IDS"] ?? "").Split(',').Select(s => s.Trim()).ToList();
                    int count = Table("HOTEL_INTERFACE_CHECKIN").RemoveAll(r => resIds.Contains((string)r["RESID"]));
                    return Sets(new[] { new JObject { ["MESSAGE"] = count + " kayıt silindi" } });
                case "SP_INTERFACE_MINIBAR_POST":
                    Table("INTERFACE_MINIBAR").Add(new JObject { ["HOTELID"] = p["HOTELID"], ["CMD"] = p["CMD"], ["INTERFACE"] = p["INTERFACE"] });
                    return Sets(new[] { new JObject { ["MESSAGE"] = "Minibar kaydı alındı" } });
                case "SP_AVAYA_IPPBX":
                    string record = (string)p["BODY"];
                    Table("AVAYA_IPPBX").Add(new JObject { ["BODY"] = record });
                    return Sets(new[] { new JObject { ["BODY"] = FiasAnswer(record) } });
            }
            return Result(false, "Bilinmeyen prosedür: " + name);
        }

        // FIAS: LS (link start) -> LA (link alive); DR (database resync) -> GI of each in-house guest; others -> LA
        private string FiasAnswer(string record)
        {
            string now = "|DA" + DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture) + "|TI" + DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture) + "|";
            if (record.StartsWith("DR"))
                return string.Concat(Table("HOTEL_RESERVATION").Where(r => (string)r["STATUS"] == "INHOUSE")
                    .Select(r => "GI|RN" + r["ROOMNO"] + "|G#" + r["RESID"] + "|GN" + r["LNAME"] + " " + r["GNAME"] + "|"));
            return "LA" + now;
        }

        private string Function(string name)
        {
            if (name != "FN_PBX_GET_DEPARTMENT_AND_REVENUE_DEFINATIONS")
                return Result(false, "Bilinmeyen fonksiyon: " + name);
            return Sets(Table("HOTEL").Select(h => new JObject { ["PBXDEPID"] = h["PBXDEPID"], ["PBXREVID"] = h["PBXREVID"] }));
        }
    }
}
