using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FileBrowserDLL;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FileManager.Tests
{
    /// <summary>
    /// Starts Form1 over a C:\Test made below a new temporary folder, which is made the current
    /// folder, so that the control's "C:\Test" is that folder. Answers message boxes for the test.
    /// </summary>
    public sealed class TestTree : IDisposable
    {
        readonly string previousDirectory = Environment.CurrentDirectory;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "FileManagerTests", Guid.NewGuid().ToString("N"));
        public readonly string Root;
        public Form1 Form;
        public FileBrowserControl Control;
        public TreeView Tree;

        public TestTree(params string[] entries)
        {
            Root = Path.Combine(Folder, "C:", "Test");
            Directory.CreateDirectory(Root);
            foreach (string entry in entries)
            {
                if (entry.EndsWith("/"))
                {
                    Directory.CreateDirectory(Disk(entry));
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Disk(entry)));
                    File.WriteAllText(Disk(entry), entry);
                }
            }
            Environment.CurrentDirectory = Folder;
            Form = new Form1();
            Form.Show();
            Control = (FileBrowserControl)Form.Controls[0];
            Tree = (TreeView)Control.Controls[0];
            Application.DoEvents();
        }

        /// <summary>The disk path of a path below C:\Test, given with '/'.</summary>
        public string Disk(string path)
        {
            return Path.Combine(Root, path.TrimEnd('/'));
        }

        /// <summary>The node of a path below C:\Test, given with '/', or null.</summary>
        public TreeNode Node(string path)
        {
            TreeNode node = Tree.Nodes[0];
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = node?.Nodes.Cast<TreeNode>().FirstOrDefault(child => child.Text == part);
            }
            return node;
        }

        public static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(child => child.Text).ToArray();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Environment.CurrentDirectory = previousDirectory;
            Directory.Delete(Folder, true);
        }
    }
}
