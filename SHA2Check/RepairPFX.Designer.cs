namespace SHA2Check
{
    partial class RepairPFX
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.windowsXpRb = new System.Windows.Forms.RadioButton();
            this.winVistaRB = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.readPfxFileBtn = new System.Windows.Forms.Button();
            this.pfxFileNameTb = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.showPasswordCb = new System.Windows.Forms.CheckBox();
            this.passwordTb = new System.Windows.Forms.TextBox();
            this.ofDialog = new System.Windows.Forms.OpenFileDialog();
            this.repairBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.leaveWindowOpenCb = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.windowsXpRb);
            this.groupBox1.Controls.Add(this.winVistaRB);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(424, 74);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kde bude opravený PFX soubor importován";
            // 
            // windowsXpRb
            // 
            this.windowsXpRb.AutoSize = true;
            this.windowsXpRb.Location = new System.Drawing.Point(12, 43);
            this.windowsXpRb.Name = "windowsXpRb";
            this.windowsXpRb.Size = new System.Drawing.Size(86, 17);
            this.windowsXpRb.TabIndex = 1;
            this.windowsXpRb.Text = "Windows XP";
            this.windowsXpRb.UseVisualStyleBackColor = true;
            // 
            // winVistaRB
            // 
            this.winVistaRB.AutoSize = true;
            this.winVistaRB.Checked = true;
            this.winVistaRB.Location = new System.Drawing.Point(12, 19);
            this.winVistaRB.Name = "winVistaRB";
            this.winVistaRB.Size = new System.Drawing.Size(139, 17);
            this.winVistaRB.TabIndex = 0;
            this.winVistaRB.TabStop = true;
            this.winVistaRB.Text = "Windows Vista/7/8.x/...";
            this.winVistaRB.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.readPfxFileBtn);
            this.groupBox2.Controls.Add(this.pfxFileNameTb);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 74);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(424, 55);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "PFX soubor s certifikátem";
            // 
            // readPfxFileBtn
            // 
            this.readPfxFileBtn.Location = new System.Drawing.Point(337, 17);
            this.readPfxFileBtn.Name = "readPfxFileBtn";
            this.readPfxFileBtn.Size = new System.Drawing.Size(75, 23);
            this.readPfxFileBtn.TabIndex = 1;
            this.readPfxFileBtn.Text = "Vybrat";
            this.readPfxFileBtn.UseVisualStyleBackColor = true;
            this.readPfxFileBtn.Click += new System.EventHandler(this.readPfxFileBtn_Click);
            // 
            // pfxFileNameTb
            // 
            this.pfxFileNameTb.Location = new System.Drawing.Point(12, 19);
            this.pfxFileNameTb.Name = "pfxFileNameTb";
            this.pfxFileNameTb.Size = new System.Drawing.Size(319, 20);
            this.pfxFileNameTb.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.showPasswordCb);
            this.groupBox3.Controls.Add(this.passwordTb);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(0, 129);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(424, 53);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Heslo k PFX souboru";
            // 
            // showPasswordCb
            // 
            this.showPasswordCb.AutoSize = true;
            this.showPasswordCb.Location = new System.Drawing.Point(337, 21);
            this.showPasswordCb.Name = "showPasswordCb";
            this.showPasswordCb.Size = new System.Drawing.Size(64, 17);
            this.showPasswordCb.TabIndex = 1;
            this.showPasswordCb.Text = "Zobrazit";
            this.showPasswordCb.UseVisualStyleBackColor = true;
            this.showPasswordCb.CheckedChanged += new System.EventHandler(this.showPasswordCb_CheckedChanged);
            // 
            // passwordTb
            // 
            this.passwordTb.Location = new System.Drawing.Point(12, 19);
            this.passwordTb.Name = "passwordTb";
            this.passwordTb.PasswordChar = '*';
            this.passwordTb.Size = new System.Drawing.Size(319, 20);
            this.passwordTb.TabIndex = 0;
            // 
            // ofDialog
            // 
            this.ofDialog.FileName = "*.pfx";
            this.ofDialog.Filter = "Soubor s certifikátem|*.pfx";
            // 
            // repairBtn
            // 
            this.repairBtn.AutoSize = true;
            this.repairBtn.Location = new System.Drawing.Point(107, 221);
            this.repairBtn.Name = "repairBtn";
            this.repairBtn.Size = new System.Drawing.Size(94, 23);
            this.repairBtn.TabIndex = 3;
            this.repairBtn.Text = "Opravit certifikát";
            this.repairBtn.UseVisualStyleBackColor = true;
            this.repairBtn.Click += new System.EventHandler(this.repairBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeBtn.Location = new System.Drawing.Point(242, 221);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.TabIndex = 4;
            this.closeBtn.Text = "Zavřít";
            this.closeBtn.UseVisualStyleBackColor = true;
            // 
            // leaveWindowOpenCb
            // 
            this.leaveWindowOpenCb.AutoSize = true;
            this.leaveWindowOpenCb.Location = new System.Drawing.Point(12, 188);
            this.leaveWindowOpenCb.Name = "leaveWindowOpenCb";
            this.leaveWindowOpenCb.Size = new System.Drawing.Size(100, 17);
            this.leaveWindowOpenCb.TabIndex = 5;
            this.leaveWindowOpenCb.Text = "Nezavírat okno";
            this.leaveWindowOpenCb.UseVisualStyleBackColor = true;
            // 
            // RepairPFX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 252);
            this.Controls.Add(this.leaveWindowOpenCb);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.repairBtn);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RepairPFX";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Opravit certifikát v PFX souboru";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton windowsXpRb;
        private System.Windows.Forms.RadioButton winVistaRB;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button readPfxFileBtn;
        private System.Windows.Forms.TextBox pfxFileNameTb;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox showPasswordCb;
        private System.Windows.Forms.TextBox passwordTb;
        private System.Windows.Forms.OpenFileDialog ofDialog;
        private System.Windows.Forms.Button repairBtn;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.CheckBox leaveWindowOpenCb;
    }
}
