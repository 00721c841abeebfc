/*
 * Shows a window that hosts a file browser control given the path C:\Test.
 */
using System;
using System.Windows.Forms;
using FileBrowserDLL;
namespace FileManager
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created before the constructor body runs, so InitializeComponent can lay it out.
        /// </summary>
        FileBrowserControl fileBrowserControl = new FileBrowserControl("C:\\Test");
        public Form1()
        {
            InitializeComponent();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
