namespace SHA2Check
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.certificateList = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusTxt = new System.Windows.Forms.Label();
            this.failReasonBtn = new System.Windows.Forms.Button();
            this.repairBtn = new System.Windows.Forms.Button();
            this.repairPFXBtn = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.label5 = new System.Windows.Forms.Label();
            this.cryptoAPIBtn = new System.Windows.Forms.Button();
            this.kontrolaIEbtn = new System.Windows.Forms.Button();
            this.cmsTestSignature = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiECREnvelope20 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiECREnvelope30 = new System.Windows.Forms.ToolStripMenuItem();
            this.testButton = new MenuButton();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.cmsTestSignature.SuspendLayout();
            this.SuspendLayout();
            // 
            // certificateList
            // 
            this.certificateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.certificateList.BackColor = System.Drawing.Color.White;
            this.certificateList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.certificateList.FormattingEnabled = true;
            this.certificateList.Location = new System.Drawing.Point(12, 25);
            this.certificateList.Name = "certificateList";
            this.certificateList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.certificateList.Size = new System.Drawing.Size(780, 173);
            this.certificateList.TabIndex = 0;
            this.certificateList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.certificateList_MouseClick);
            this.certificateList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.certificateList_DrawItem);
            this.certificateList.SelectedIndexChanged += new System.EventHandler(this.certificateList_SelectedIndexChanged);
            this.certificateList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.certificateList_MouseDoubleClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(605, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Seznam platných kvalifikovaných certifikátů v osobním úložišti, které mají privátní klíč (dvojklikem zobrazíte detaily certifikátu):";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(717, 494);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "Konec";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.statusTxt);
            this.panel1.Location = new System.Drawing.Point(0, 523);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(804, 24);
            this.panel1.TabIndex = 5;
            // 
            // statusTxt
            // 
            this.statusTxt.AutoSize = true;
            this.statusTxt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusTxt.Location = new System.Drawing.Point(5, 2);
            this.statusTxt.Name = "statusTxt";
            this.statusTxt.Size = new System.Drawing.Size(0, 15);
            this.statusTxt.TabIndex = 0;
            // 
            // failReasonBtn
            // 
            this.failReasonBtn.Enabled = false;
            this.failReasonBtn.Location = new System.Drawing.Point(484, 41);
            this.failReasonBtn.Name = "failReasonBtn";
            this.failReasonBtn.Size = new System.Drawing.Size(187, 23);
            this.failReasonBtn.TabIndex = 6;
            this.failReasonBtn.Text = "Proč zvolený certifikát nelze použít?";
            this.failReasonBtn.UseVisualStyleBackColor = true;
            this.failReasonBtn.Visible = false;
            this.failReasonBtn.Click += new System.EventHandler(this.failReasonBtn_Click);
            // 
            // repairBtn
            // 
            this.repairBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.repairBtn.Enabled = false;
            this.repairBtn.Location = new System.Drawing.Point(15, 494);
            this.repairBtn.Name = "repairBtn";
            this.repairBtn.Size = new System.Drawing.Size(146, 23);
            this.repairBtn.TabIndex = 7;
            this.repairBtn.Text = "Opravit vybrané certifikáty";
            this.repairBtn.UseVisualStyleBackColor = true;
            this.repairBtn.Click += new System.EventHandler(this.repairBtn_Click);
            // 
            // repairPFXBtn
            // 
            this.repairPFXBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.repairPFXBtn.Location = new System.Drawing.Point(539, 494);
            this.repairPFXBtn.Name = "repairPFXBtn";
            this.repairPFXBtn.Size = new System.Drawing.Size(169, 23);
            this.repairPFXBtn.TabIndex = 8;
            this.repairPFXBtn.Text = "Opravit certifikát v PFX souboru";
            this.repairPFXBtn.UseVisualStyleBackColor = true;
            this.repairPFXBtn.Click += new System.EventHandler(this.repairPFXBtn_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "pfx";
            this.openFileDialog1.Filter = "Soubory certifikátů (*.pfx)|*.pfx|Všechny soubory (*.*)|*.*";
            this.openFileDialog1.Title = "Vyberte certifikát, který chcete opravit";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "pfx";
            this.saveFileDialog1.Filter = "Soubory certifikátů (*.pfx)|*.pfx|Všechny soubory (*.*)|*.*";
            this.saveFileDialog1.Title = "Zadejte jméno souboru pro uložení certifikátu";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(190, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(141, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Nelze použít pro SHA-2";
            this.label2.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.ForeColor = System.Drawing.Color.Orange;
            this.label3.Location = new System.Drawing.Point(335, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Opravitelný";
            this.label3.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.Location = new System.Drawing.Point(412, 46);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "V pořádku";
            this.label4.Visible = false;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(15, 217);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.Size = new System.Drawing.Size(777, 270);
            this.dataGridView1.TabIndex = 12;
            this.dataGridView1.Resize += new System.EventHandler(this.dataGridView1_Resize);
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 201);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(115, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Informace o certifikátu:";
            // 
            // cryptoAPIBtn
            // 
            this.cryptoAPIBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cryptoAPIBtn.Location = new System.Drawing.Point(286, 494);
            this.cryptoAPIBtn.Name = "cryptoAPIBtn";
            this.cryptoAPIBtn.Size = new System.Drawing.Size(98, 23);
            this.cryptoAPIBtn.TabIndex = 16;
            this.cryptoAPIBtn.Text = "Simulace XSign";
            this.cryptoAPIBtn.UseVisualStyleBackColor = true;
            this.cryptoAPIBtn.Click += new System.EventHandler(this.cryptoAPIBtn_Click);
            // 
            // kontrolaIEbtn
            // 
            this.kontrolaIEbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.kontrolaIEbtn.Location = new System.Drawing.Point(391, 494);
            this.kontrolaIEbtn.Name = "kontrolaIEbtn";
            this.kontrolaIEbtn.Size = new System.Drawing.Size(141, 23);
            this.kontrolaIEbtn.TabIndex = 17;
            this.kontrolaIEbtn.Text = "Kontrola nastavení IE";
            this.kontrolaIEbtn.UseVisualStyleBackColor = true;
            this.kontrolaIEbtn.Click += new System.EventHandler(this.kontrolaIEbtn_Click);
            // 
            // cmsTestSignature
            // 
            this.cmsTestSignature.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiECREnvelope20,
            this.tsmiECREnvelope30});
            this.cmsTestSignature.Name = "cmsTestSignature";
            this.cmsTestSignature.Size = new System.Drawing.Size(153, 70);
            // 
            // tsmiECREnvelope20
            // 
            this.tsmiECREnvelope20.Name = "tsmiECREnvelope20";
            this.tsmiECREnvelope20.Size = new System.Drawing.Size(152, 22);
            this.tsmiECREnvelope20.Text = "ECR obálka 2.0";
            this.tsmiECREnvelope20.Click += new System.EventHandler(this.tsmiECREnvelope20_Click);
            // 
            // tsmiECREnvelope30
            // 
            this.tsmiECREnvelope30.Name = "tsmiECREnvelope30";
            this.tsmiECREnvelope30.Size = new System.Drawing.Size(152, 22);
            this.tsmiECREnvelope30.Text = "ECR obálka 3.0";
            this.tsmiECREnvelope30.Click += new System.EventHandler(this.tsmiECREnvelope30_Click);
            // 
            // testButton
            // 
            this.testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.testButton.Location = new System.Drawing.Point(168, 494);
            this.testButton.Menu = this.cmsTestSignature;
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(111, 23);
            this.testButton.TabIndex = 15;
            this.testButton.Text = "Test podpisu XML";
            this.testButton.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 547);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.kontrolaIEbtn);
            this.Controls.Add(this.cryptoAPIBtn);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.repairPFXBtn);
            this.Controls.Add(this.repairBtn);
            this.Controls.Add(this.failReasonBtn);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.certificateList);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Diagnostika certifikátů pro použití s SHA-2";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.cmsTestSignature.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox certificateList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label statusTxt;
        private System.Windows.Forms.Button failReasonBtn;
        private System.Windows.Forms.Button repairBtn;
        private System.Windows.Forms.Button repairPFXBtn;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button cryptoAPIBtn;
        private System.Windows.Forms.Button kontrolaIEbtn;
        private System.Windows.Forms.ContextMenuStrip cmsTestSignature;
        private System.Windows.Forms.ToolStripMenuItem tsmiECREnvelope20;
        private System.Windows.Forms.ToolStripMenuItem tsmiECREnvelope30;
        private MenuButton testButton;
    }
}
