namespace LA2R3AcyclicsampleCsharp
{
    partial class LA2R3ACYCLICSAMPLE
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                // Stops the transmission and closes the connection, then pairs the Init call.
                CONNECT.Checked = false;
                FENBERIO.LALanio.End();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CONNECT = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.IPADDRESS = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CYCLICTIME = new System.Windows.Forms.ComboBox();
            this.CYCLICTIME_SET = new System.Windows.Forms.Button();
            this.AI1 = new System.Windows.Forms.TextBox();
            this.AI2 = new System.Windows.Forms.TextBox();
            this.AI3 = new System.Windows.Forms.TextBox();
            this.CYCLICTRANSMIT = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CONNECT
            // 
            this.CONNECT.AutoSize = true;
            this.CONNECT.Location = new System.Drawing.Point(12, 44);
            this.CONNECT.Name = "CONNECT";
            this.CONNECT.Size = new System.Drawing.Size(66, 16);
            this.CONNECT.TabIndex = 5;
            this.CONNECT.Text = "Connect";
            this.CONNECT.UseVisualStyleBackColor = true;
            this.CONNECT.CheckedChanged += new System.EventHandler(this.CONNECT_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "IP address:";
            // 
            // IPADDRESS
            // 
            this.IPADDRESS.Location = new System.Drawing.Point(125, 12);
            this.IPADDRESS.Name = "IPADDRESS";
            this.IPADDRESS.Size = new System.Drawing.Size(147, 19);
            this.IPADDRESS.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CYCLICTRANSMIT);
            this.groupBox1.Controls.Add(this.AI3);
            this.groupBox1.Controls.Add(this.AI2);
            this.groupBox1.Controls.Add(this.AI1);
            this.groupBox1.Controls.Add(this.CYCLICTIME_SET);
            this.groupBox1.Controls.Add(this.CYCLICTIME);
            this.groupBox1.Location = new System.Drawing.Point(12, 66);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 138);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Analog Input";
            // 
            // CYCLICTIME
            // 
            this.CYCLICTIME.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CYCLICTIME.FormattingEnabled = true;
            this.CYCLICTIME.Items.AddRange(new object[] {
            "0.05sec",
            "0.1sec",
            "0.2sec",
            "0.5sec",
            "1sec",
            "2sec",
            "5sec",
            "10sec",
            "20sec",
            "30sec",
            "1min",
            "2min",
            "5min",
            "10min"});
            this.CYCLICTIME.Location = new System.Drawing.Point(6, 20);
            this.CYCLICTIME.Name = "CYCLICTIME";
            this.CYCLICTIME.Size = new System.Drawing.Size(121, 20);
            this.CYCLICTIME.TabIndex = 0;
            // 
            // CYCLICTIME_SET
            // 
            this.CYCLICTIME_SET.Location = new System.Drawing.Point(179, 18);
            this.CYCLICTIME_SET.Name = "CYCLICTIME_SET";
            this.CYCLICTIME_SET.Size = new System.Drawing.Size(75, 23);
            this.CYCLICTIME_SET.TabIndex = 1;
            this.CYCLICTIME_SET.Text = "Set";
            this.CYCLICTIME_SET.UseVisualStyleBackColor = true;
            this.CYCLICTIME_SET.Click += new System.EventHandler(this.CYCLICTIME_SET_Click);
            // 
            // AI1
            // 
            this.AI1.Location = new System.Drawing.Point(154, 60);
            this.AI1.Name = "AI1";
            this.AI1.Size = new System.Drawing.Size(100, 19);
            this.AI1.TabIndex = 2;
            // 
            // AI2
            // 
            this.AI2.Location = new System.Drawing.Point(154, 85);
            this.AI2.Name = "AI2";
            this.AI2.Size = new System.Drawing.Size(100, 19);
            this.AI2.TabIndex = 3;
            // 
            // AI3
            // 
            this.AI3.Location = new System.Drawing.Point(154, 110);
            this.AI3.Name = "AI3";
            this.AI3.Size = new System.Drawing.Size(100, 19);
            this.AI3.TabIndex = 4;
            // 
            // CYCLICTRANSMIT
            // 
            this.CYCLICTRANSMIT.AutoSize = true;
            this.CYCLICTRANSMIT.Location = new System.Drawing.Point(6, 87);
            this.CYCLICTRANSMIT.Name = "CYCLICTRANSMIT";
            this.CYCLICTRANSMIT.Size = new System.Drawing.Size(105, 16);
            this.CYCLICTRANSMIT.TabIndex = 5;
            this.CYCLICTRANSMIT.Text = "Cyclic Transmit";
            this.CYCLICTRANSMIT.UseVisualStyleBackColor = true;
            this.CYCLICTRANSMIT.CheckedChanged += new System.EventHandler(this.CYCLICTRANSMIT_CheckedChanged);
            // 
            // LA2R3ACYCLICSAMPLE
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 213);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CONNECT);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.IPADDRESS);
            this.Name = "LA2R3ACYCLICSAMPLE";
            this.Text = "LA-2R3A cyclic sample";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox CONNECT;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox IPADDRESS;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox CYCLICTIME;
        private System.Windows.Forms.Button CYCLICTIME_SET;
        public System.Windows.Forms.TextBox AI3;
        public System.Windows.Forms.TextBox AI2;
        public System.Windows.Forms.TextBox AI1;
        private System.Windows.Forms.CheckBox CYCLICTRANSMIT;
    }
}
