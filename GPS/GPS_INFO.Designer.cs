namespace GPS
{
    partial class GPS_INFO
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lab_title = new System.Windows.Forms.Label();
            this.lab_value = new System.Windows.Forms.Label();
            this.lab_num = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lab_title
            // 
            this.lab_title.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lab_title.Font = new System.Drawing.Font("Arial", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lab_title.ForeColor = System.Drawing.Color.White;
            this.lab_title.Location = new System.Drawing.Point(0, 0);
            this.lab_title.Name = "lab_title";
            this.lab_title.Size = new System.Drawing.Size(69, 31);
            this.lab_title.TabIndex = 1;
            this.lab_title.Text = "1";
            this.lab_title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_value
            // 
            this.lab_value.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lab_value.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.lab_value.Font = new System.Drawing.Font("Arial", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lab_value.Location = new System.Drawing.Point(-1, 113);
            this.lab_value.Name = "lab_value";
            this.lab_value.Size = new System.Drawing.Size(71, 298);
            this.lab_value.TabIndex = 2;
            this.lab_value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_num
            // 
            this.lab_num.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.lab_num.Font = new System.Drawing.Font("Arial", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lab_num.ForeColor = System.Drawing.Color.Black;
            this.lab_num.Location = new System.Drawing.Point(-1, 412);
            this.lab_num.Name = "lab_num";
            this.lab_num.Size = new System.Drawing.Size(69, 23);
            this.lab_num.TabIndex = 3;
            this.lab_num.Text = "1";
            this.lab_num.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GPS_INFO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lab_num);
            this.Controls.Add(this.lab_title);
            this.Controls.Add(this.lab_value);
            this.Name = "GPS_INFO";
            this.Size = new System.Drawing.Size(69, 436);
            this.Load += new System.EventHandler(this.GPS_INFO_Load);
            this.Resize += new System.EventHandler(this.GPS_INFO_Resize);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lab_title;
        private System.Windows.Forms.Label lab_value;
        private System.Windows.Forms.Label lab_num;
    }
}
