using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using static AlraLio.FrmMain;

namespace AlraLio
{
    public partial class FrmMain : Form

    {

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.tanimamalarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minibarUrunTanimlariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.santralParametreleriToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alanBasSonTanimlamalariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pAYTVParametreleriToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.genelParametrelerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iletisimAyarlariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tarifeTanimlariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ichatlarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uyruklarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gorusmelerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bilgiAkışıKopyalaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cikisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSantralAktif = new System.Windows.Forms.Button();
            this.btnPayTv = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tCInterFace = new System.Windows.Forms.TabControl();
            this.tPBilgiAkisi = new System.Windows.Forms.TabPage();
            this.txtBilgiAkisi = new AlraLio.Library.ThreadSafeTextBox();
            this.tpCICO = new System.Windows.Forms.TabPage();
            this.txtCInOutIslemleri = new AlraLio.Library.ThreadSafeTextBox();
            this.tPFolyo = new System.Windows.Forms.TabPage();
            this.txtFolyo = new System.Windows.Forms.TextBox();
            this.tPMinipar = new System.Windows.Forms.TabPage();
            this.txtMinibar = new System.Windows.Forms.TextBox();
            this.tPayTv = new System.Windows.Forms.TabPage();
            this.txtPayTv = new System.Windows.Forms.TextBox();
            this.tabpage6 = new System.Windows.Forms.TabPage();
            this.cbAck = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.CBGnd = new System.Windows.Forms.CheckBox();
            this.label2 = new AlraLio.Library.ThreadSafeLabel();
            this.CBCS = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.cbxCrc = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.txtKomutTest = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtLogs = new AlraLio.Library.ThreadSafeTextBox();
            this.tmGonder = new System.Windows.Forms.Timer(this.components);
            this.TMACK = new System.Windows.Forms.Timer(this.components);
            this.SP = new System.IO.Ports.SerialPort(this.components);
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tCInterFace.SuspendLayout();
            this.tPBilgiAkisi.SuspendLayout();
            this.tpCICO.SuspendLayout();
            this.tPFolyo.SuspendLayout();
            this.tPMinipar.SuspendLayout();
            this.tPayTv.SuspendLayout();
            this.tabpage6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tanimamalarToolStripMenuItem,
            this.gorusmelerToolStripMenuItem,
            this.cikisToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(800, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // tanimamalarToolStripMenuItem
            // 
            this.tanimamalarToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.minibarUrunTanimlariToolStripMenuItem,
            this.santralParametreleriToolStripMenuItem,
            this.alanBasSonTanimlamalariToolStripMenuItem,
            this.pAYTVParametreleriToolStripMenuItem,
            this.genelParametrelerToolStripMenuItem,
            this.iletisimAyarlariToolStripMenuItem,
            this.tarifeTanimlariToolStripMenuItem,
            this.ichatlarToolStripMenuItem,
            this.uyruklarToolStripMenuItem,
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem});
            this.tanimamalarToolStripMenuItem.Name = "tanimamalarToolStripMenuItem";
            this.tanimamalarToolStripMenuItem.Size = new System.Drawing.Size(90, 20);
            this.tanimamalarToolStripMenuItem.Text = "Tanımlamalar";
            // 
            // minibarUrunTanimlariToolStripMenuItem
            // 
            this.minibarUrunTanimlariToolStripMenuItem.Name = "minibarUrunTanimlariToolStripMenuItem";
            this.minibarUrunTanimlariToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.minibarUrunTanimlariToolStripMenuItem.Text = "Minibar Ürün Tanımları";
            this.minibarUrunTanimlariToolStripMenuItem.Click += new System.EventHandler(this.minibarUrunTanimlariToolStripMenuItem_Click);
            // 
            // santralParametreleriToolStripMenuItem
            // 
            this.santralParametreleriToolStripMenuItem.Name = "santralParametreleriToolStripMenuItem";
            this.santralParametreleriToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.santralParametreleriToolStripMenuItem.Text = "Santral Parametreleri";
            // 
            // alanBasSonTanimlamalariToolStripMenuItem
            // 
            this.alanBasSonTanimlamalariToolStripMenuItem.Name = "alanBasSonTanimlamalariToolStripMenuItem";
            this.alanBasSonTanimlamalariToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.alanBasSonTanimlamalariToolStripMenuItem.Text = "Alan Baş Son Tanımları";
            this.alanBasSonTanimlamalariToolStripMenuItem.Click += new System.EventHandler(this.alanBasSonTanimlamalariToolStripMenuItem_Click);
            // 
            // pAYTVParametreleriToolStripMenuItem
            // 
            this.pAYTVParametreleriToolStripMenuItem.Name = "pAYTVParametreleriToolStripMenuItem";
            this.pAYTVParametreleriToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.pAYTVParametreleriToolStripMenuItem.Text = "PAY TV Parametreleri";
            // 
            // genelParametrelerToolStripMenuItem
            // 
            this.genelParametrelerToolStripMenuItem.Name = "genelParametrelerToolStripMenuItem";
            this.genelParametrelerToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.genelParametrelerToolStripMenuItem.Text = "Genel Parametreler";
            this.genelParametrelerToolStripMenuItem.Click += new System.EventHandler(this.genelParametrelerToolStripMenuItem_Click);
            // 
            // iletisimAyarlariToolStripMenuItem
            // 
            this.iletisimAyarlariToolStripMenuItem.Name = "iletisimAyarlariToolStripMenuItem";
            this.iletisimAyarlariToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.iletisimAyarlariToolStripMenuItem.Text = "İletişim Ayarları";
            // 
            // tarifeTanimlariToolStripMenuItem
            // 
            this.tarifeTanimlariToolStripMenuItem.Name = "tarifeTanimlariToolStripMenuItem";
            this.tarifeTanimlariToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.tarifeTanimlariToolStripMenuItem.Text = "Tarife Tanımları";
            // 
            // ichatlarToolStripMenuItem
            // 
            this.ichatlarToolStripMenuItem.Name = "ichatlarToolStripMenuItem";
            this.ichatlarToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.ichatlarToolStripMenuItem.Text = "İçhatlar";
            // 
            // uyruklarToolStripMenuItem
            // 
            this.uyruklarToolStripMenuItem.Name = "uyruklarToolStripMenuItem";
            this.uyruklarToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.uyruklarToolStripMenuItem.Text = "Uyruklar";
            // 
            // checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem
            // 
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem.Name = "checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem";
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem.Size = new System.Drawing.Size(329, 22);
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem.Text = "CheckIn ve CheckOut Komutlarını Tekrar Gönder";
            this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem.Click += new System.EventHandler(this.checkInVeCheckOutKomutlarınıTekrarGönderToolStripMenuItem_Click);
            // 
            // gorusmelerToolStripMenuItem
            // 
            this.gorusmelerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bilgiAkışıKopyalaToolStripMenuItem,
            this.resetLogToolStripMenuItem,
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem});
            this.gorusmelerToolStripMenuItem.Name = "gorusmelerToolStripMenuItem";
            this.gorusmelerToolStripMenuItem.Size = new System.Drawing.Size(80, 20);
            this.gorusmelerToolStripMenuItem.Text = "Görüşmeler";
            // 
            // bilgiAkışıKopyalaToolStripMenuItem
            // 
            this.bilgiAkışıKopyalaToolStripMenuItem.Name = "bilgiAkışıKopyalaToolStripMenuItem";
            this.bilgiAkışıKopyalaToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.bilgiAkışıKopyalaToolStripMenuItem.Text = "Bilgi Akışı Kopyala";
            this.bilgiAkışıKopyalaToolStripMenuItem.Click += new System.EventHandler(this.bilgiAkışıKopyalaToolStripMenuItem_Click);
            // 
            // resetLogToolStripMenuItem
            // 
            this.resetLogToolStripMenuItem.Name = "resetLogToolStripMenuItem";
            this.resetLogToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.resetLogToolStripMenuItem.Text = "Reset Log";
            this.resetLogToolStripMenuItem.Click += new System.EventHandler(this.resetLogToolStripMenuItem_Click);
            // 
            // gorusmeAlanBasSonTanimlariToolStripMenuItem
            // 
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem.Name = "gorusmeAlanBasSonTanimlariToolStripMenuItem";
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem.Text = "Görüşme Alan Baş Son Tanımları";
            this.gorusmeAlanBasSonTanimlariToolStripMenuItem.Click += new System.EventHandler(this.gorusmeAlanBasSonTanimlariToolStripMenuItem_Click);
            // 
            // cikisToolStripMenuItem
            // 
            this.cikisToolStripMenuItem.Name = "cikisToolStripMenuItem";
            this.cikisToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.cikisToolStripMenuItem.Text = "Çıkış";
            this.cikisToolStripMenuItem.Click += new System.EventHandler(this.cikisToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSantralAktif);
            this.panel1.Controls.Add(this.btnPayTv);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 67);
            this.panel1.TabIndex = 1;
            // 
            // btnSantralAktif
            // 
            this.btnSantralAktif.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnSantralAktif.Location = new System.Drawing.Point(97, 0);
            this.btnSantralAktif.Name = "btnSantralAktif";
            this.btnSantralAktif.Size = new System.Drawing.Size(97, 67);
            this.btnSantralAktif.TabIndex = 1;
            this.btnSantralAktif.Text = "Santral Aktif";
            this.btnSantralAktif.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSantralAktif.UseVisualStyleBackColor = true;
            this.btnSantralAktif.Click += new System.EventHandler(this.btnSantralAktif_Click);
            // 
            // btnPayTv
            // 
            this.btnPayTv.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnPayTv.Location = new System.Drawing.Point(0, 0);
            this.btnPayTv.Name = "btnPayTv";
            this.btnPayTv.Size = new System.Drawing.Size(97, 67);
            this.btnPayTv.TabIndex = 0;
            this.btnPayTv.Text = "PAYTV Aktif";
            this.btnPayTv.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnPayTv.UseVisualStyleBackColor = true;
            this.btnPayTv.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tCInterFace);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 91);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(800, 359);
            this.panel2.TabIndex = 2;
            // 
            // tCInterFace
            // 
            this.tCInterFace.Controls.Add(this.tPBilgiAkisi);
            this.tCInterFace.Controls.Add(this.tpCICO);
            this.tCInterFace.Controls.Add(this.tPFolyo);
            this.tCInterFace.Controls.Add(this.tPMinipar);
            this.tCInterFace.Controls.Add(this.tPayTv);
            this.tCInterFace.Controls.Add(this.tabpage6);
            this.tCInterFace.Controls.Add(this.tabPage1);
            this.tCInterFace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tCInterFace.Location = new System.Drawing.Point(0, 0);
            this.tCInterFace.Name = "tCInterFace";
            this.tCInterFace.SelectedIndex = 0;
            this.tCInterFace.Size = new System.Drawing.Size(800, 359);
            this.tCInterFace.TabIndex = 0;
            // 
            // tPBilgiAkisi
            // 
            this.tPBilgiAkisi.Controls.Add(this.txtBilgiAkisi);
            this.tPBilgiAkisi.Location = new System.Drawing.Point(4, 22);
            this.tPBilgiAkisi.Name = "tPBilgiAkisi";
            this.tPBilgiAkisi.Padding = new System.Windows.Forms.Padding(3);
            this.tPBilgiAkisi.Size = new System.Drawing.Size(792, 333);
            this.tPBilgiAkisi.TabIndex = 0;
            this.tPBilgiAkisi.Text = "Bilgi Akışı";
            this.tPBilgiAkisi.UseVisualStyleBackColor = true;
            this.tPBilgiAkisi.Click += new System.EventHandler(this.tabPage1_Click);
            // 
            // txtBilgiAkisi
            // 
            this.txtBilgiAkisi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBilgiAkisi.Location = new System.Drawing.Point(3, 3);
            this.txtBilgiAkisi.Multiline = true;
            this.txtBilgiAkisi.Name = "txtBilgiAkisi";
            this.txtBilgiAkisi.ReadOnly = true;
            this.txtBilgiAkisi.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBilgiAkisi.Size = new System.Drawing.Size(786, 327);
            this.txtBilgiAkisi.TabIndex = 0;
            this.txtBilgiAkisi.TextChanged += new System.EventHandler(this.txtBilgiAkisi_TextChanged);
            // 
            // tpCICO
            // 
            this.tpCICO.Controls.Add(this.txtCInOutIslemleri);
            this.tpCICO.Location = new System.Drawing.Point(4, 22);
            this.tpCICO.Name = "tpCICO";
            this.tpCICO.Padding = new System.Windows.Forms.Padding(3);
            this.tpCICO.Size = new System.Drawing.Size(792, 333);
            this.tpCICO.TabIndex = 1;
            this.tpCICO.Text = "C/In C/Out İşlemleri";
            this.tpCICO.UseVisualStyleBackColor = true;
            // 
            // txtCInOutIslemleri
            // 
            this.txtCInOutIslemleri.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCInOutIslemleri.Location = new System.Drawing.Point(3, 3);
            this.txtCInOutIslemleri.Multiline = true;
            this.txtCInOutIslemleri.Name = "txtCInOutIslemleri";
            this.txtCInOutIslemleri.ReadOnly = true;
            this.txtCInOutIslemleri.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCInOutIslemleri.Size = new System.Drawing.Size(786, 327);
            this.txtCInOutIslemleri.TabIndex = 1;
            this.txtCInOutIslemleri.TextChanged += new System.EventHandler(this.txtCInOutIslemleri_TextChanged);
            // 
            // tPFolyo
            // 
            this.tPFolyo.Controls.Add(this.txtFolyo);
            this.tPFolyo.Location = new System.Drawing.Point(4, 22);
            this.tPFolyo.Name = "tPFolyo";
            this.tPFolyo.Size = new System.Drawing.Size(792, 333);
            this.tPFolyo.TabIndex = 2;
            this.tPFolyo.Text = "Folyo İşlemleri";
            this.tPFolyo.UseVisualStyleBackColor = true;
            // 
            // txtFolyo
            // 
            this.txtFolyo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFolyo.Location = new System.Drawing.Point(0, 0);
            this.txtFolyo.Multiline = true;
            this.txtFolyo.Name = "txtFolyo";
            this.txtFolyo.ReadOnly = true;
            this.txtFolyo.Size = new System.Drawing.Size(792, 333);
            this.txtFolyo.TabIndex = 2;
            // 
            // tPMinipar
            // 
            this.tPMinipar.Controls.Add(this.txtMinibar);
            this.tPMinipar.Location = new System.Drawing.Point(4, 22);
            this.tPMinipar.Name = "tPMinipar";
            this.tPMinipar.Size = new System.Drawing.Size(792, 333);
            this.tPMinipar.TabIndex = 3;
            this.tPMinipar.Text = "Minibar İşlemleri";
            this.tPMinipar.UseVisualStyleBackColor = true;
            // 
            // txtMinibar
            // 
            this.txtMinibar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMinibar.Location = new System.Drawing.Point(0, 0);
            this.txtMinibar.Multiline = true;
            this.txtMinibar.Name = "txtMinibar";
            this.txtMinibar.ReadOnly = true;
            this.txtMinibar.Size = new System.Drawing.Size(792, 333);
            this.txtMinibar.TabIndex = 3;
            // 
            // tPayTv
            // 
            this.tPayTv.Controls.Add(this.txtPayTv);
            this.tPayTv.Location = new System.Drawing.Point(4, 22);
            this.tPayTv.Name = "tPayTv";
            this.tPayTv.Size = new System.Drawing.Size(792, 333);
            this.tPayTv.TabIndex = 4;
            this.tPayTv.Text = "PAY TV İşlemleri";
            this.tPayTv.UseVisualStyleBackColor = true;
            // 
            // txtPayTv
            // 
            this.txtPayTv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPayTv.Location = new System.Drawing.Point(0, 0);
            this.txtPayTv.Multiline = true;
            this.txtPayTv.Name = "txtPayTv";
            this.txtPayTv.ReadOnly = true;
            this.txtPayTv.Size = new System.Drawing.Size(792, 333);
            this.txtPayTv.TabIndex = 4;
            // 
            // tabpage6
            // 
            this.tabpage6.Controls.Add(this.cbAck);
            this.tabpage6.Controls.Add(this.checkBox3);
            this.tabpage6.Controls.Add(this.CBGnd);
            this.tabpage6.Controls.Add(this.label2);
            this.tabpage6.Controls.Add(this.CBCS);
            this.tabpage6.Controls.Add(this.checkBox2);
            this.tabpage6.Controls.Add(this.cbxCrc);
            this.tabpage6.Controls.Add(this.button3);
            this.tabpage6.Controls.Add(this.txtKomutTest);
            this.tabpage6.Controls.Add(this.label1);
            this.tabpage6.Controls.Add(this.comboBox1);
            this.tabpage6.Controls.Add(this.groupBox1);
            this.tabpage6.Location = new System.Drawing.Point(4, 22);
            this.tabpage6.Name = "tabpage6";
            this.tabpage6.Size = new System.Drawing.Size(792, 333);
            this.tabpage6.TabIndex = 5;
            this.tabpage6.Text = "Komut Test";
            this.tabpage6.UseVisualStyleBackColor = true;
            // 
            // cbAck
            // 
            this.cbAck.AutoSize = true;
            this.cbAck.Location = new System.Drawing.Point(218, 207);
            this.cbAck.Name = "cbAck";
            this.cbAck.Size = new System.Drawing.Size(83, 17);
            this.cbAck.TabIndex = 18;
            this.cbAck.Text = "Ack Gönder";
            this.cbAck.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(203, 173);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(47, 17);
            this.checkBox3.TabIndex = 17;
            this.checkBox3.Text = "Test";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.Visible = false;
            // 
            // CBGnd
            // 
            this.CBGnd.AutoSize = true;
            this.CBGnd.Location = new System.Drawing.Point(119, 207);
            this.CBGnd.Name = "CBGnd";
            this.CBGnd.Size = new System.Drawing.Size(102, 17);
            this.CBGnd.TabIndex = 16;
            this.CBGnd.Text = "CIn/Out Gönder";
            this.CBGnd.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(378, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Durum:";
            // 
            // CBCS
            // 
            this.CBCS.AutoSize = true;
            this.CBCS.Location = new System.Drawing.Point(119, 173);
            this.CBCS.Name = "CBCS";
            this.CBCS.Size = new System.Drawing.Size(78, 17);
            this.CBCS.TabIndex = 14;
            this.CBCS.Text = "CheckSum";
            this.CBCS.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(23, 207);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(71, 17);
            this.checkBox2.TabIndex = 13;
            this.checkBox2.Text = "BCC Ekle";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // cbxCrc
            // 
            this.cbxCrc.AutoSize = true;
            this.cbxCrc.Location = new System.Drawing.Point(23, 173);
            this.cbxCrc.Name = "cbxCrc";
            this.cbxCrc.Size = new System.Drawing.Size(72, 17);
            this.cbxCrc.TabIndex = 12;
            this.cbxCrc.Text = "CRC Ekle";
            this.cbxCrc.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(562, 115);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(97, 23);
            this.button3.TabIndex = 11;
            this.button3.Text = "Gönder";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // txtKomutTest
            // 
            this.txtKomutTest.Location = new System.Drawing.Point(23, 118);
            this.txtKomutTest.Name = "txtKomutTest";
            this.txtKomutTest.Size = new System.Drawing.Size(533, 20);
            this.txtKomutTest.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(229, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Aksiyon Türü";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(229, 55);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(143, 21);
            this.comboBox1.TabIndex = 8;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Location = new System.Drawing.Point(23, 27);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 72);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Gönderilecek Interface";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(6, 42);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(63, 17);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "PAY TV";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(6, 19);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(58, 17);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Santral";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtLogs);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(792, 333);
            this.tabPage1.TabIndex = 6;
            this.tabPage1.Text = "Logs";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtLogs
            // 
            this.txtLogs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLogs.Location = new System.Drawing.Point(3, 3);
            this.txtLogs.Multiline = true;
            this.txtLogs.Name = "txtLogs";
            this.txtLogs.ReadOnly = true;
            this.txtLogs.Size = new System.Drawing.Size(786, 327);
            this.txtLogs.TabIndex = 0;
            this.txtLogs.TextChanged += new System.EventHandler(this.txtLogs_TextChanged);
            // 
            // tmGonder
            // 
            this.tmGonder.Interval = 3000000;
            this.tmGonder.Tag = "tmGonder";
            this.tmGonder.Tick += new System.EventHandler(this.tmGonder_Tick);
            // 
            // TMACK
            // 
            this.TMACK.Interval = 5000;
            this.TMACK.Tag = "TMACK";
            this.TMACK.Tick += new System.EventHandler(this.TMACK_Tick);
            // 
            // SP
            // 
            this.SP.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.SP_ErrorReceived);
            this.SP.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.SP_DataReceived);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmMain";
            this.Text = "AlraLio";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tCInterFace.ResumeLayout(false);
            this.tPBilgiAkisi.ResumeLayout(false);
            this.tPBilgiAkisi.PerformLayout();
            this.tpCICO.ResumeLayout(false);
            this.tpCICO.PerformLayout();
            this.tPFolyo.ResumeLayout(false);
            this.tPFolyo.PerformLayout();
            this.tPMinipar.ResumeLayout(false);
            this.tPMinipar.PerformLayout();
            this.tPayTv.ResumeLayout(false);
            this.tPayTv.PerformLayout();
            this.tabpage6.ResumeLayout(false);
            this.tabpage6.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        static bool SendAck = true;
    }
}
