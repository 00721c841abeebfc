using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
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
        /// <summary>The message boxes shown, as "caption: text", and the answers still to give.</summary>
        public readonly List<string> Messages = new List<string>();
        readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 20 };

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
            answerer.Tick += AnswerMessageBoxes;
            answerer.Start();
            Application.DoEvents();
        }

        /// <summary>The answers to the next message boxes; one that finds none is cancelled.</summary>
        public void Answer(params DialogResult[] results)
        {
            foreach (DialogResult result in results)
            {
                answers.Enqueue(result);
            }
        }

        void AnswerMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm").ToList())
            {
                object text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box);
                Messages.Add(box.Text + ": " + text);
                box.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.Cancel;
            }
        }

        /// <summary>Lets the form's timers and messages run for a while.</summary>
        public static void Pump(int milliseconds = 300)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(10))
            {
                Application.DoEvents();
            }
        }

        /// <summary>Raises one of the tree's events as Windows would, through its protected OnX method.</summary>
        public void Raise(string onEvent, EventArgs args)
        {
            typeof(TreeView).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(Tree, new object[] { args });
        }

        public Point Center(TreeNode node)
        {
            node.EnsureVisible();
            Application.DoEvents();
            return new Point(node.Bounds.X + node.Bounds.Width / 2, node.Bounds.Y + node.Bounds.Height / 2);
        }

        /// <summary>A right click on the node: the control's own context menu opens on it.</summary>
        public ContextMenuStrip RightClick(TreeNode node)
        {
            Point point = Center(node);
            Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
            Raise("OnNodeMouseClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, point.X, point.Y));
            Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
            return (ContextMenuStrip)typeof(FileBrowserControl).GetField("cmContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control);
        }

        /// <summary>Clicks an item of the node's context menu, which must be enabled.</summary>
        public void Click(TreeNode node, string text)
        {
            ContextMenuStrip menu = RightClick(node);
            ToolStripMenuItem item = menu.Items.OfType<ToolStripMenuItem>().SelectMany(top => new[] { top }.Concat(top.DropDownItems.OfType<ToolStripMenuItem>())).Single(each => each.Text == text);
            Assert.True(item.Enabled && (item.OwnerItem == null || item.OwnerItem.Enabled), text + " is disabled");
            menu.Close();
            item.PerformClick();
            Pump();
        }

        /// <summary>A key pressed and let go on the tree.</summary>
        public void Key(Keys keys)
        {
            Raise("OnKeyDown", new KeyEventArgs(keys));
            Raise("OnKeyUp", new KeyEventArgs(keys));
            Pump();
        }

        /// <summary>Renames the node from its menu: types the text into the label and presses Enter.</summary>
        public void Rename(TreeNode node, string text)
        {
            Click(node, "Rename");
            Tree.Controls.OfType<TextBox>().Single().Text = text;
            node.EndEdit(false);
            Pump();
        }

        /// <summary>Drags the node onto the target with the left button, Ctrl held or not.</summary>
        public void Drag(TreeNode node, TreeNode target)
        {
            Point point = Center(node);
            Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
            Drop(new DataObject(node), target, (DragDropEffects)typeof(FileBrowserControl).GetField("CurrentEffect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control));
            Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        /// <summary>Holds Ctrl down on the X server until disposed.</summary>
        public static IDisposable HoldCtrl()
        {
            var held = new CtrlHeld { Xdotool = Process.Start(new ProcessStartInfo("xdotool", "keydown Control_L sleep 30") { UseShellExecute = false }) };
            for (DateTime end = DateTime.Now.AddSeconds(10); FileBrowserControl.GetKeyState(FileBrowserControl.VirtualKeyStates.VK_CONTROL) >= 0 && DateTime.Now < end; )
            {
                Thread.Sleep(20);
            }
            return held;
        }

        /// <summary>xdotool lets go of the keys it holds when it ends.</summary>
        sealed class CtrlHeld : IDisposable
        {
            public Process Xdotool;

            public void Dispose()
            {
                Xdotool.Kill();
                Xdotool.WaitForExit();
            }
        }

        /// <summary>Plays another program that cuts (2) or copies (5) files, and Windows telling the viewers.</summary>
        public void ClipboardChanged(string[] files, byte dropEffect)
        {
            var data = new DataObject(DataFormats.FileDrop, files);
            data.SetData("Preferred DropEffect", new MemoryStream(new[] { dropEffect, (byte)0, (byte)0, (byte)0 }));
            Clipboard.SetDataObject(data);
            Message message = Message.Create(Control.Handle, 0x0308, IntPtr.Zero, IntPtr.Zero);
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, new object[] { message });
        }

        /// <summary>Which of Create, Cut, Copy, Paste, Delete and Rename the node's menu enables.</summary>
        public bool[] Offers(TreeNode node)
        {
            ContextMenuStrip menu = RightClick(node);
            menu.Close();
            return new[] { 0, 2, 3, 4, 6, 8 }.Select(index => menu.Items[index].Enabled).ToArray();
        }

        /// <summary>
        /// Drops the data on the node, as a drag from the tree or from another program does: the drop
        /// only happens when the tree takes an effect that the source allows.
        /// </summary>
        public void Drop(IDataObject data, TreeNode target, DragDropEffects allowed = DragDropEffects.Copy)
        {
            Point point = Tree.PointToScreen(Center(target));
            var args = new DragEventArgs(data, 0, point.X, point.Y, allowed, DragDropEffects.None);
            Raise("OnDragEnter", args);
            args = new DragEventArgs(data, 0, point.X, point.Y, allowed, args.Effect);
            Raise("OnDragOver", args);
            Assert.True((args.Effect & allowed) != 0, "the tree refuses the drop");
            Raise("OnDragDrop", new DragEventArgs(data, 0, point.X, point.Y, allowed, args.Effect));
            Pump();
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
            answerer.Dispose();
            Form.Close();
            Form.Dispose();
            Environment.CurrentDirectory = previousDirectory;
            Directory.Delete(Folder, true);
        }
    }
}
