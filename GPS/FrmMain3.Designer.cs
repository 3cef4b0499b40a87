using System;
namespace GPS
{
    partial class FrmMain3
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
       
        private System.Windows.Forms.Button btn_exit;
        private System.Windows.Forms.StatusStrip statusStrip1;
   
        private System.Windows.Forms.Button BTN_UPDATE_PORGRAM;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.ToolStripStatusLabel TXT_STATUS;
        private System.Windows.Forms.Button btnWriteFlashDisk;
        private System.Windows.Forms.ProgressBar PSTATUS;
       private System.Windows.Forms.Label TXT_MSG;
        private System.Windows.Forms.Button btn_conn;
        private System.Windows.Forms.Button BTN_UPDATE_WAVE;
        private System.Windows.Forms.Button btnReadFlashDisk;
        private System.Windows.Forms.Button btn_write_autoUpdate_data;
        private System.Windows.Forms.Button btn_delete_autoUpdate_data;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain3));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btn_exit = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.TXT_STATUS = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnWriteFlashDisk = new System.Windows.Forms.Button();
            this.btnReadFlashDisk = new System.Windows.Forms.Button();
            this.btn_write_autoUpdate_data = new System.Windows.Forms.Button();
            this.btn_delete_autoUpdate_data = new System.Windows.Forms.Button();
            
            this.BTN_UPDATE_PORGRAM = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.BTN_UPDATE_WAVE = new System.Windows.Forms.Button();
            this.PSTATUS = new System.Windows.Forms.ProgressBar();
            this.TXT_MSG = new System.Windows.Forms.Label();
            this.btn_conn = new System.Windows.Forms.Button();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btn_exit
            // 
            this.btn_exit.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btn_exit.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)134);
            this.btn_exit.Location = new System.Drawing.Point(193, 42);
            this.btn_exit.Name = "btn_exit";
            this.btn_exit.Size = new System.Drawing.Size(116, 30);
            this.btn_exit.TabIndex = 18;
            this.btn_exit.Text = "выйти из";
            this.btn_exit.UseVisualStyleBackColor = true;
            this.btn_exit.Click += new System.EventHandler(this.btn_exit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TXT_STATUS});
            this.statusStrip1.Location = new System.Drawing.Point(0, 306);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(346, 22);
            this.statusStrip1.TabIndex = 19;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // TXT_STATUS
            // 
            this.TXT_STATUS.AutoSize = false;
            this.TXT_STATUS.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.TXT_STATUS.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.TXT_STATUS.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TXT_STATUS.Name = "TXT_STATUS";
            this.TXT_STATUS.Size = new System.Drawing.Size(250, 21);
            this.TXT_STATUS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnWriteFlashDisk
            // 
            this.btnWriteFlashDisk.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnWriteFlashDisk.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnWriteFlashDisk.Location = new System.Drawing.Point(102, 91);
            this.btnWriteFlashDisk.Name = "btnWriteFlashDisk";
            this.btnWriteFlashDisk.Size = new System.Drawing.Size(116, 30);
            this.btnWriteFlashDisk.TabIndex = 25;
            this.btnWriteFlashDisk.Text = "U диск";
            this.btnWriteFlashDisk.UseVisualStyleBackColor = true;
            this.btnWriteFlashDisk.Click += new System.EventHandler(this.btnWriteFlashDisk_Click);
            // 
            // btnReadFlashDisk
            // 
            this.btnReadFlashDisk.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnReadFlashDisk.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnReadFlashDisk.Location = new System.Drawing.Point(34, 228);
            this.btnReadFlashDisk.Name = "btnReadFlashDisk";
            this.btnReadFlashDisk.Size = new System.Drawing.Size(116, 30);
            this.btnReadFlashDisk.TabIndex = 27;
            this.btnReadFlashDisk.Text = "读取U盘";
            this.btnReadFlashDisk.UseVisualStyleBackColor = true;
            this.btnReadFlashDisk.Click += new System.EventHandler(this.btnReadFlashDisk_Click);
            // 
            // btn_write_autoUpdate_data
            // 
            this.btn_write_autoUpdate_data.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btn_write_autoUpdate_data.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_write_autoUpdate_data.Location = new System.Drawing.Point(193, 228);
            this.btn_write_autoUpdate_data.Name = "btn_write_autoUpdate_data";
            this.btn_write_autoUpdate_data.Size = new System.Drawing.Size(116, 30);
            this.btn_write_autoUpdate_data.TabIndex = 28;
            this.btn_write_autoUpdate_data.Text = "自动更新数据";
            this.btn_write_autoUpdate_data.UseVisualStyleBackColor = true;
            this.btn_write_autoUpdate_data.Click += new System.EventHandler(this.btn_write_autoUpdate_data_Click);
            // 
            // btn_delete_autoUpdate_data
            // 
            this.btn_delete_autoUpdate_data.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btn_delete_autoUpdate_data.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_delete_autoUpdate_data.Location = new System.Drawing.Point(193, 266);
            this.btn_delete_autoUpdate_data.Name = "btn_delete_autoUpdate_data";
            this.btn_delete_autoUpdate_data.Size = new System.Drawing.Size(116, 30);
            this.btn_delete_autoUpdate_data.TabIndex = 29;
            this.btn_delete_autoUpdate_data.Text = "删除自动更新数据";
            this.btn_delete_autoUpdate_data.UseVisualStyleBackColor = true;
            this.btn_delete_autoUpdate_data.Click += new System.EventHandler(this.btn_delete_autoUpdate_data_Click);
            // 
            // BTN_UPDATE_PORGRAM
            // 
            this.BTN_UPDATE_PORGRAM.BackColor = System.Drawing.Color.WhiteSmoke;
            this.BTN_UPDATE_PORGRAM.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BTN_UPDATE_PORGRAM.Location = new System.Drawing.Point(34, 20);
            this.BTN_UPDATE_PORGRAM.Name = "BTN_UPDATE_PORGRAM";
            this.BTN_UPDATE_PORGRAM.Size = new System.Drawing.Size(116, 30);
            this.BTN_UPDATE_PORGRAM.TabIndex = 16;
            this.BTN_UPDATE_PORGRAM.Text = "程序";
            this.BTN_UPDATE_PORGRAM.UseVisualStyleBackColor = true;
            this.BTN_UPDATE_PORGRAM.Visible = false;
            this.BTN_UPDATE_PORGRAM.Click += new System.EventHandler(this.BTN_UPDATE_PORGRAM_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.BTN_UPDATE_WAVE);
            this.groupBox2.Controls.Add(this.PSTATUS);
            this.groupBox2.Controls.Add(this.btnWriteFlashDisk);
            this.groupBox2.Controls.Add(this.TXT_MSG);
            this.groupBox2.Controls.Add(this.BTN_UPDATE_PORGRAM);
            this.groupBox2.Controls.Add(this.btn_conn);
            this.groupBox2.Controls.Add(this.btn_exit);
            this.groupBox2.Controls.Add(this.btnReadFlashDisk);
            this.groupBox2.Controls.Add(this.btn_write_autoUpdate_data);
            this.groupBox2.Controls.Add(this.btn_delete_autoUpdate_data);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(346, 306);
            this.groupBox2.TabIndex = 25;
            this.groupBox2.TabStop = false;
            // 
            // BTN_UPDATE_WAVE
            // 
            this.BTN_UPDATE_WAVE.BackColor = System.Drawing.Color.WhiteSmoke;
            this.BTN_UPDATE_WAVE.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BTN_UPDATE_WAVE.Location = new System.Drawing.Point(193, 20);
            this.BTN_UPDATE_WAVE.Name = "BTN_UPDATE_WAVE";
            this.BTN_UPDATE_WAVE.Size = new System.Drawing.Size(116, 30);
            this.BTN_UPDATE_WAVE.TabIndex = 26;
            this.BTN_UPDATE_WAVE.Text = "语音";
            this.BTN_UPDATE_WAVE.UseVisualStyleBackColor = true;
            this.BTN_UPDATE_WAVE.Visible = false;
            this.BTN_UPDATE_WAVE.Click += new System.EventHandler(this.BTN_UPDATE_WAVE_Click);
            // 
            // PSTATUS
            // 
            this.PSTATUS.Location = new System.Drawing.Point(34, 150);
            this.PSTATUS.Name = "PSTATUS";
            this.PSTATUS.Size = new System.Drawing.Size(275, 26);
            this.PSTATUS.TabIndex = 20;
            // 
            // TXT_MSG
            // 
            this.TXT_MSG.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TXT_MSG.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TXT_MSG.Location = new System.Drawing.Point(34, 192);
            this.TXT_MSG.Name = "TXT_MSG";
            this.TXT_MSG.Size = new System.Drawing.Size(275, 26);
            this.TXT_MSG.TabIndex = 19;
            this.TXT_MSG.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btn_conn
            // 
            this.btn_conn.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btn_conn.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_conn.Location = new System.Drawing.Point(34, 42);
            this.btn_conn.Name = "btn_conn";
            this.btn_conn.Size = new System.Drawing.Size(116, 30);
            this.btn_conn.TabIndex = 13;
            this.btn_conn.Text = "Пров.соед";
            this.btn_conn.UseVisualStyleBackColor = true;
            this.btn_conn.Click += new System.EventHandler(this.button1_Click);
            // 
            // timer2
            // 
            this.timer2.Interval = 400;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // FrmMain3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(346, 328);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(16, 38);
            this.Name = "FrmMain3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Gps Patch Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
