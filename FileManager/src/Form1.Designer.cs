using System.Drawing;
using System.Windows.Forms;

namespace FileManager
{
    partial class Form1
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
            SuspendLayout();
            // 
            // fileBrowserControl
            // 
            fileBrowserControl.Location = new Point(12, 12);
            fileBrowserControl.Name = "fileBrowserControl";
            fileBrowserControl.Size = new Size(226, 358);
            fileBrowserControl.TabIndex = 0;
            fileBrowserControl.Text = "fileBrowserControl";
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(407, 421);
            Controls.Add(fileBrowserControl);
            Name = "FileBrowser";
            Text = "FileBrowser";
            ResumeLayout(false);
        }

        #endregion
    }
}
