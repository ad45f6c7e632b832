/*
 * Lets a user view and edit the string values stored under a fixed list of keys in a JSON file.
 * The constructor fills a two-column grid with each key from Alanlar and its current value. The
 * save button reads the file again, applies the grid's edits and writes it back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace AlraLio
{
    // CentralFields.json: görüşme, oda durumu ve check-in satırlarındaki alanların başlangıç/uzunluk tanımları
    public partial class FrmGorusmeAlanBasSonTanimlari : Form
    {
        // FrmMain'in JsonReadFile ile okuduğu anahtarlar
        public static readonly string[] Alanlar =
        {
            "Tarih Başlangıç", "Tarih Bitiş",
            "Başlangıç Saati", "Başlangıç Saati Bitiş",
            "Bitiş Saati Başlangıç", "Bitiş Saati Bitiş",
            "Süre Başlangıç", "Süre Bitiş",
            "Dahili Başlangıç", "Dahili Bitiş",
            "Dahili 2 Başlangıç", "Dahili 2 Bitiş",
            "Dış Hat Başlangıç", "Dış Hat Bitiş",
            "Kontor Sayısı Başlangıç", "Kontor Sayısı Bitiş",
            "Telefon Numarası Başlangıç", "Telefon Numarası Bitiş",
            "Room Status Kodu",
            "Room Status Oda No Başlangıç", "Room Status Oda No Bitiş",
            "Room Status Başlangıç", "Room Status Bitiş",
            "Room Status Temiz Kodu (Clean)", "Room Status Kirli Kodu (Dirty)",
            "Room Status Arızalı Kodu (Maintenance)", "Room Status Onaylandı Kodu (Confirmed)",
            "Room Status Rezerve Kodu (Reserved)", "Room Status Kapalı Kodu (Closed)",
            "Room Status Kullanılmış Kodu (Touched)",
            "Oda Numarası Uzunluk", "Misafir Adı Uzunluk"
        };

        private readonly string dosya = FrmMain.AppFilePath(@"\CentralFields.json");
        private DataGridView dgvAlanlar;
        private DataGridViewTextBoxColumn colAlan;
        private DataGridViewTextBoxColumn colDeger;
        private Button btnKaydet;

        public FrmGorusmeAlanBasSonTanimlari()
        {
            InitializeComponent();
            // A missing file gives an empty object, so every key still gets a row; a key absent
            // from the file casts to null and shows a blank value.
            JObject json = File.Exists(dosya) ? JObject.Parse(File.ReadAllText(dosya)) : new JObject();
            foreach (string alan in Alanlar)
                dgvAlanlar.Rows.Add(alan, (string)json[alan]);
        }

        private void btnKaydet_Click(object sender, EventArgs e)
        {
            // The file is read again here instead of reusing the constructor's copy, so keys in it
            // that are not in Alanlar survive the rewrite.
            JObject json = File.Exists(dosya) ? JObject.Parse(File.ReadAllText(dosya)) : new JObject();
            foreach (DataGridViewRow row in dgvAlanlar.Rows)
            {
                string alan = (string)row.Cells[0].Value;
                string deger = ((string)row.Cells[1].Value ?? "").Trim();
                // A blank or whitespace-only value removes the key instead of storing an empty
                // string, so "  " typed for "Süre Bitiş" deletes that entry.
                if (deger == "")
                    json.Remove(alan);
                else
                    json[alan] = deger;
            }
            // Replaces the whole file with the merged object, written indented by ToString.
            File.WriteAllText(dosya, json.ToString());
            MessageBox.Show("Alan tanımları kaydedildi.", "AlraLio");
        }

        private void InitializeComponent()
        {
            this.dgvAlanlar = new System.Windows.Forms.DataGridView();
            this.colAlan = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDeger = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnKaydet = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAlanlar)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvAlanlar
            // 
            this.dgvAlanlar.AllowUserToAddRows = false;
            this.dgvAlanlar.AllowUserToDeleteRows = false;
            this.dgvAlanlar.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAlan,
            this.colDeger});
            this.dgvAlanlar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvAlanlar.Name = "dgvAlanlar";
            this.dgvAlanlar.RowHeadersVisible = false;
            this.dgvAlanlar.TabIndex = 0;
            // 
            // colAlan
            // 
            this.colAlan.HeaderText = "Alan";
            this.colAlan.Name = "colAlan";
            this.colAlan.ReadOnly = true;
            this.colAlan.Width = 300;
            // 
            // colDeger
            // 
            this.colDeger.HeaderText = "Değer";
            this.colDeger.Name = "colDeger";
            this.colDeger.Width = 120;
            // 
            // btnKaydet
            // 
            this.btnKaydet.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnKaydet.Name = "btnKaydet";
            this.btnKaydet.Size = new System.Drawing.Size(460, 30);
            this.btnKaydet.TabIndex = 1;
            this.btnKaydet.Text = "Kaydet";
            this.btnKaydet.UseVisualStyleBackColor = true;
            this.btnKaydet.Click += new System.EventHandler(this.btnKaydet_Click);
            // 
            // FrmGorusmeAlanBasSonTanimlari
            // 
            this.ClientSize = new System.Drawing.Size(460, 560);
            this.Controls.Add(this.dgvAlanlar);
            this.Controls.Add(this.btnKaydet);
            this.Name = "FrmGorusmeAlanBasSonTanimlari";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Görüşme Alan Baş Son Tanımları";
            ((System.ComponentModel.ISupportInitialize)(this.dgvAlanlar)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
