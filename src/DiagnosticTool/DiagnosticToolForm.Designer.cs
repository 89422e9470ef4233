namespace DiagnosticTool
{
    partial class DiagnosticToolForm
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
            this.traceLevelLabel = new System.Windows.Forms.Label();
            this.traceLevelComboBox = new System.Windows.Forms.ComboBox();
            this.outputFolderLabel = new System.Windows.Forms.Label();
            this.outputFolderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.startTraceButton = new System.Windows.Forms.Button();
            this.stopTraceButton = new System.Windows.Forms.Button();
            this.collectButton = new System.Windows.Forms.Button();
            this.statusTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // traceLevelLabel
            // 
            this.traceLevelLabel.AutoSize = true;
            this.traceLevelLabel.Location = new System.Drawing.Point(12, 15);
            this.traceLevelLabel.Name = "traceLevelLabel";
            this.traceLevelLabel.Size = new System.Drawing.Size(64, 13);
            this.traceLevelLabel.TabIndex = 0;
            this.traceLevelLabel.Text = "Trace level:";
            // 
            // traceLevelComboBox
            // 
            this.traceLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceLevelComboBox.Location = new System.Drawing.Point(100, 12);
            this.traceLevelComboBox.Name = "traceLevelComboBox";
            this.traceLevelComboBox.Size = new System.Drawing.Size(150, 21);
            this.traceLevelComboBox.TabIndex = 1;
            // 
            // outputFolderLabel
            // 
            this.outputFolderLabel.AutoSize = true;
            this.outputFolderLabel.Location = new System.Drawing.Point(12, 48);
            this.outputFolderLabel.Name = "outputFolderLabel";
            this.outputFolderLabel.Size = new System.Drawing.Size(74, 13);
            this.outputFolderLabel.TabIndex = 2;
            this.outputFolderLabel.Text = "Output folder:";
            // 
            // outputFolderTextBox
            // 
            this.outputFolderTextBox.Location = new System.Drawing.Point(100, 45);
            this.outputFolderTextBox.Name = "outputFolderTextBox";
            this.outputFolderTextBox.Size = new System.Drawing.Size(330, 20);
            this.outputFolderTextBox.TabIndex = 3;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(440, 43);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(80, 24);
            this.browseButton.TabIndex = 4;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // startTraceButton
            // 
            this.startTraceButton.Location = new System.Drawing.Point(100, 80);
            this.startTraceButton.Name = "startTraceButton";
            this.startTraceButton.Size = new System.Drawing.Size(100, 28);
            this.startTraceButton.TabIndex = 5;
            this.startTraceButton.Text = "Start trace";
            this.startTraceButton.Click += new System.EventHandler(this.startTraceButton_Click);
            // 
            // stopTraceButton
            // 
            this.stopTraceButton.Location = new System.Drawing.Point(210, 80);
            this.stopTraceButton.Name = "stopTraceButton";
            this.stopTraceButton.Size = new System.Drawing.Size(100, 28);
            this.stopTraceButton.TabIndex = 6;
            this.stopTraceButton.Text = "Stop trace";
            this.stopTraceButton.Click += new System.EventHandler(this.stopTraceButton_Click);
            // 
            // collectButton
            // 
            this.collectButton.Location = new System.Drawing.Point(320, 80);
            this.collectButton.Name = "collectButton";
            this.collectButton.Size = new System.Drawing.Size(200, 28);
            this.collectButton.TabIndex = 7;
            this.collectButton.Text = "Collect existing logs";
            this.collectButton.Click += new System.EventHandler(this.collectButton_Click);
            // 
            // statusTextBox
            // 
            this.statusTextBox.Location = new System.Drawing.Point(12, 122);
            this.statusTextBox.Multiline = true;
            this.statusTextBox.Name = "statusTextBox";
            this.statusTextBox.ReadOnly = true;
            this.statusTextBox.Size = new System.Drawing.Size(508, 50);
            this.statusTextBox.TabIndex = 8;
            // 
            // DiagnosticToolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 186);
            this.Controls.Add(this.traceLevelLabel);
            this.Controls.Add(this.traceLevelComboBox);
            this.Controls.Add(this.outputFolderLabel);
            this.Controls.Add(this.outputFolderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.startTraceButton);
            this.Controls.Add(this.stopTraceButton);
            this.Controls.Add(this.collectButton);
            this.Controls.Add(this.statusTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DiagnosticToolForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label traceLevelLabel;
        private System.Windows.Forms.ComboBox traceLevelComboBox;
        private System.Windows.Forms.Label outputFolderLabel;
        private System.Windows.Forms.TextBox outputFolderTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button startTraceButton;
        private System.Windows.Forms.Button stopTraceButton;
        private System.Windows.Forms.Button collectButton;
        private System.Windows.Forms.TextBox statusTextBox;
    }
}
