/*
 * Shows a directory tree in a TreeView and mirrors every edit in it to disk: drags within the
 * tree, files dropped from outside, cut, copy and paste, delete, rename and new folders. Every
 * disk path is rebuilt from a node's FullPath, so the root node's text must be a real directory
 * path with at least two segments, each node's text must be its name on disk, and folders are
 * recognised by image index 0 or 18. Pastes come from two sources: an in-control cut or copy held
 * in ndCutCopy and CutCopyEffect, or a file list on the system clipboard. The clipboard is watched
 * by joining the clipboard viewer chain, and WndProc hands each change to SetClipboard, which
 * fills bClipPaste, nOperation and sCutCopy for PasteClickHandler to read. Disk work runs through
 * CopyMoveFolder, CreateFileStructure, BatchCopyFiles and CopyMoveFile, which ask before
 * overwriting and report skipped files through bFileSkipped. The tree is then patched by adding
 * nodes, or rebuilt from disk with CreateNodeStructure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.InteropServices;

namespace FileBrowserDLL
{
	/// <summary>
	/// The control holds only tvFileView, docked to fill it, plus the context menu and the rename
	/// timer. All user actions arrive through the tree's event handlers and the menu click handlers
	/// wired in InitializeComponent.
	/// </summary>
	public class FileBrowserControl : System.Windows.Forms.Control
	{
		#region Class Member Declarations

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Drag state is set by ManagerItemDrag and reset to Idle by a drop or by any mouse button
		/// release. While it is not Idle, ManagerKeyDown and ManagerKeyUp leave CurrentEffect
		/// alone, so a key press during a file drag cannot switch between move and copy.
		/// </summary>
		private States CurrentState = States.Idle;
		/// <summary>
		/// Last folder node that ManagerDragOver highlighted. It is kept so its colours can be set
		/// back to white and black when the cursor moves to another node, leaves the folders, or
		/// the drag ends in ManagerItemDrag.
		/// </summary>
		private TreeNode ndOld;

		private TreeView tvFileView;
		private ImageList ilIcons;
		private ContextMenuStrip cmContext;
		private ToolStripMenuItem miCut;
		private ToolStripMenuItem miCopy;
		private ToolStripMenuItem miPaste;
		private ToolStripMenuItem miDelete;
		private ToolStripMenuItem miRename;
		private ToolStripSeparator miSplit;
		private ToolStripSeparator miSplitTwo;

		#endregion

		#region Member Variable Declarations

        /// <summary>
        /// Built from the root path before InitializeComponent runs, and used only in the
        /// constructor to create and fill the root node.
        /// </summary>
        private FileBrowser fbBrowser;
		/// <summary>
		/// Node picked by Cut or Copy inside the control and waiting for Paste, or null when
		/// nothing is pending. A paste, a rename, or the deletion of that node or of a folder that
		/// holds it clears it again.
		/// </summary>
		private TreeNode ndCutCopy;
		/// <summary>
		/// Move for a pending cut and Copy for a pending copy. It is None when nothing is pending,
		/// which is also the field's default value. PasteClickHandler picks its branch from this
		/// value, so with None neither branch runs.
		/// </summary>
		private DragDropEffects CutCopyEffect;
		/// <summary>
		/// Effect offered for drags within the tree. It starts as Move, becomes Copy while Ctrl is
		/// held at mouse down or key down, becomes None after a right click, and returns to Move
		/// after each node drop.
		/// </summary>
		private DragDropEffects CurrentEffect = DragDropEffects.Move;

		/// <summary>
		/// Extension of the node being renamed, set by RenameClickHandler and null for folders.
		/// AfterLabelEdit compares a new name's extension against it, and appends it when the new
		/// name has no dot.
		/// </summary>
		private string sExtension;
		/// <summary>
		/// Final file name that RenameTimerTick writes into the node after a rename has been
		/// committed. It is null when no such update is pending.
		/// </summary>
		private string sExtText;

		/// <summary>
		/// Every path in the control is split on these. Both slash kinds count, so paths from the
		/// clipboard or from drops split the same way as node FullPath values.
		/// </summary>
		private char [] cDot = { '.' };
        private char[] cSlash = { '\\', '/' };
        /// <summary>
        /// Fires once after a rename so the node text can be set after the label edit has been
        /// committed. Its interval is never set, so it uses the Timer default.
        /// </summary>
        private Timer tmRenameTimer;
        private ToolStripMenuItem miCreate;
        private ToolStripSeparator miSplitThree;
        private ToolStripMenuItem miFolder;

		/// <summary>
		/// True while the system clipboard holds a file list that is marked as cut or copied. It
		/// enables Paste in the menu, and it makes PasteClickHandler use PasteFromClipboard instead
		/// of ndCutCopy.
		/// </summary>
		private bool bClipPaste;
		/// <summary>
		/// Set by either BatchCopyFiles overload when a file was not copied, because the overwrite
		/// was refused or an IOException occurred. Callers reset it before a merge and, if it is
		/// set afterwards, keep the source folder instead of deleting it.
		/// </summary>
		private bool bFileSkipped;
		/// <summary>
		/// Kind of clipboard paste that is pending: 1 for a cut, 2 for a copy, 0 for none.
		/// ContainsPastePath also reads it, to refuse moving the root folder.
		/// </summary>
		private int nOperation;
		/// <summary>
		/// Paths read from the clipboard's file list for the pending paste. It is null when no
		/// clipboard paste is pending.
		/// </summary>
		private string [] sCutCopy;

		private const int WM_DRAWCLIPBOARD = 0x0308;
		private const int WM_CHANGECBCHAIN = 0x030D;
		/// <summary>
		/// Handle of the next window in the clipboard viewer chain. Every WM_DRAWCLIPBOARD must be
		/// passed on to it, and WndProc replaces it when that window leaves the chain.
		/// </summary>
		private IntPtr pClipboardViewer;

		/// <summary>
		/// Output of ContainsPastePath: the tree node matching the path it looked up, or null when
		/// no match was found.
		/// </summary>
		private TreeNode ndClipboard;
		/// <summary>
		/// Rule that gives the logged-on user full control. dsSecurity holds this rule, and every
		/// Directory.CreateDirectory call in the control passes dsSecurity as the new folder's
		/// security.
		/// </summary>
		private FileSystemAccessRule farUser;
		private DirectorySecurity dsSecurity;

		#endregion

		#region Windows Declarations

		//Standard win32 command for sending messages
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		//Virtual Key States
		public enum VirtualKeyStates
		{
			/// <summary>
			/// ManagerMouseDown passes only VK_CONTROL to GetKeyState.
			/// </summary>
			VK_CONTROL = 0x11,
			VK_LCONTROL = 0xA2,
			VK_RCONTROL = 0xA3
		}

		//Get key state 
		[DllImport("user32.dll")]
		public static extern int GetKeyState(VirtualKeyStates lpKeyState);

		//Set Clipboard Viewer
		[DllImport("User32.dll")]
		protected static extern int SetClipboardViewer(int hWndNewViewer);

		//Remove Clipboard Viewer
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// The root path goes to fbBrowser first. InitializeComponent must then build tvFileView
		/// before the root node can be created in it. The root is filled and expanded only when
		/// CreateTreeRoot reports success.
		/// </summary>
		public FileBrowserControl(string sRoot)
		{
            fbBrowser = new FileBrowser(sRoot);
			InitializeComponent();
            if (fbBrowser.CreateTreeRoot(tvFileView))
            {
                fbBrowser.EnumerateDirectory(tvFileView.Nodes[0]);
                tvFileView.Nodes[0].Expand();
            }

			//Register application as clipboard viewer
			Clipboard.Clear();
			// Reading this.Handle creates the control's window if it does not exist yet, and that
			// window is what joins the viewer chain. SetClipboardViewer returns the window that
			// was first in the chain before, which becomes the one to forward messages to. The
			// clipboard was cleared just before this call, so the control starts with no file list
			// offered for paste.
			this.pClipboardViewer = (IntPtr)SetClipboardViewer((int)this.Handle);
		}

		/// <summary>
		/// Leaves the clipboard chain before anything else, handing pClipboardViewer over so the
		/// chain stays linked without this window. It then disposes the designer components and the
		/// base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			ChangeClipboardChain(this.Handle, pClipboardViewer);

			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #endregion

        #region Windows Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileBrowserControl));
            this.ilIcons = new System.Windows.Forms.ImageList(this.components);
            this.tvFileView = new System.Windows.Forms.TreeView();
            this.cmContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCut = new System.Windows.Forms.ToolStripMenuItem();
            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.miSplit = new System.Windows.Forms.ToolStripSeparator();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.miSplitTwo = new System.Windows.Forms.ToolStripSeparator();
            this.miRename = new System.Windows.Forms.ToolStripMenuItem();
            this.tmRenameTimer = new System.Windows.Forms.Timer(this.components);
            this.miCreate = new System.Windows.Forms.ToolStripMenuItem();
            this.miSplitThree = new System.Windows.Forms.ToolStripSeparator();
            this.miFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.cmContext.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilIcons
            // 
            this.ilIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilIcons.ImageStream")));
            this.ilIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.ilIcons.Images.SetKeyName(0, "folder.gif");
            this.ilIcons.Images.SetKeyName(1, "fx.gif");
            this.ilIcons.Images.SetKeyName(2, "bmp.gif");
            this.ilIcons.Images.SetKeyName(3, "dds.gif");
            this.ilIcons.Images.SetKeyName(4, "dib.gif");
            this.ilIcons.Images.SetKeyName(5, "hdr.gif");
            this.ilIcons.Images.SetKeyName(6, "jpg.gif");
            this.ilIcons.Images.SetKeyName(7, "pfm.gif");
            this.ilIcons.Images.SetKeyName(8, "png.gif");
            this.ilIcons.Images.SetKeyName(9, "ppm.gif");
            this.ilIcons.Images.SetKeyName(10, "spritefont.gif");
            this.ilIcons.Images.SetKeyName(11, "tga.gif");
            this.ilIcons.Images.SetKeyName(12, "fbx.gif");
            this.ilIcons.Images.SetKeyName(13, "x.gif");
            this.ilIcons.Images.SetKeyName(14, "xact.gif");
            this.ilIcons.Images.SetKeyName(15, "xap.gif");
            this.ilIcons.Images.SetKeyName(16, "unknown.gif");
            this.ilIcons.Images.SetKeyName(17, "txt.gif");
            this.ilIcons.Images.SetKeyName(18, "folderCut.gif");
            this.ilIcons.Images.SetKeyName(19, "fxCut.gif");
            this.ilIcons.Images.SetKeyName(20, "bmpCut.gif");
            this.ilIcons.Images.SetKeyName(21, "ddsCut.gif");
            this.ilIcons.Images.SetKeyName(22, "dibCut.gif");
            this.ilIcons.Images.SetKeyName(23, "hdrCut.gif");
            this.ilIcons.Images.SetKeyName(24, "jpgCut.gif");
            this.ilIcons.Images.SetKeyName(25, "pfmCut.gif");
            this.ilIcons.Images.SetKeyName(26, "pngCut.gif");
            this.ilIcons.Images.SetKeyName(27, "ppmCut.gif");
            this.ilIcons.Images.SetKeyName(28, "spritefontCut.gif");
            this.ilIcons.Images.SetKeyName(29, "tgaCut.gif");
            this.ilIcons.Images.SetKeyName(30, "fbxCut.gif");
            this.ilIcons.Images.SetKeyName(31, "xCut.gif");
            this.ilIcons.Images.SetKeyName(32, "xactCut.gif");
            this.ilIcons.Images.SetKeyName(33, "xapCut.gif");
            this.ilIcons.Images.SetKeyName(34, "txtCut.gif");
            this.ilIcons.Images.SetKeyName(35, "unknownCut.gif");
            // 
            // tvFileView
            // 
            this.tvFileView.AllowDrop = true;
            this.tvFileView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFileView.ImageIndex = 0;
            this.tvFileView.ImageList = this.ilIcons;
            this.tvFileView.Location = new System.Drawing.Point(0, 0);
            this.tvFileView.Name = "tvFileView";
            this.tvFileView.SelectedImageIndex = 0;
            this.tvFileView.Size = new System.Drawing.Size(226, 358);
            this.tvFileView.TabIndex = 0;
            this.tvFileView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.AfterLabelEdit);
            this.tvFileView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ManagerMouseUp);
            this.tvFileView.DragDrop += new System.Windows.Forms.DragEventHandler(this.ManagerDragDrop);
            this.tvFileView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ManagerMouseDown);
            this.tvFileView.DragEnter += new System.Windows.Forms.DragEventHandler(this.ManagerDragEnter);
            this.tvFileView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ManagerKeyUp);
            this.tvFileView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.ManagerNodeMouseClick);
            this.tvFileView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManagerKeyDown);
            this.tvFileView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ManagerItemDrag);
            this.tvFileView.DragOver += new System.Windows.Forms.DragEventHandler(this.ManagerDragOver);
            // 
            // cmContext
            // 
            this.cmContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCreate,
            this.miSplit,
            this.miCut,
            this.miCopy,
            this.miPaste,
            this.miSplitTwo,
            this.miDelete,
            this.miSplitThree,
            this.miRename});
            this.cmContext.Name = "cmContext";
            this.cmContext.Size = new System.Drawing.Size(159, 154);
            // 
            // miCut
            // 
            this.miCut.Name = "miCut";
            this.miCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.miCut.Size = new System.Drawing.Size(158, 22);
            this.miCut.Text = "Cut";
            this.miCut.Click += new System.EventHandler(this.CutClickHandler);
            // 
            // miCopy
            // 
            this.miCopy.Name = "miCopy";
            this.miCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.miCopy.Size = new System.Drawing.Size(158, 22);
            this.miCopy.Text = "Copy";
            this.miCopy.Click += new System.EventHandler(this.CopyClickHandler);
            // 
            // miPaste
            // 
            this.miPaste.Name = "miPaste";
            this.miPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.miPaste.Size = new System.Drawing.Size(158, 22);
            this.miPaste.Text = "Paste";
            this.miPaste.Click += new System.EventHandler(this.PasteClickHandler);
            // 
            // miSplit
            // 
            this.miSplit.Name = "miSplit";
            this.miSplit.Size = new System.Drawing.Size(155, 6);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.miDelete.Size = new System.Drawing.Size(158, 22);
            this.miDelete.Text = "Delete";
            this.miDelete.Click += new System.EventHandler(this.DeleteClickHandler);
            // 
            // miSplitTwo
            // 
            this.miSplitTwo.Name = "miSplitTwo";
            this.miSplitTwo.Size = new System.Drawing.Size(155, 6);
            // 
            // miRename
            // 
            this.miRename.Name = "miRename";
            this.miRename.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.miRename.Size = new System.Drawing.Size(158, 22);
            this.miRename.Text = "Rename";
            this.miRename.Click += new System.EventHandler(this.RenameClickHandler);
            // 
            // tmRenameTimer
            // 
            this.tmRenameTimer.Tick += new System.EventHandler(this.RenameTimerTick);
            // 
            // miCreate
            // 
            this.miCreate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFolder});
            this.miCreate.Name = "miCreate";
            this.miCreate.Size = new System.Drawing.Size(158, 22);
            this.miCreate.Text = "Create";
            // 
            // miSplitThree
            // 
            this.miSplitThree.Name = "miSplitThree";
            this.miSplitThree.Size = new System.Drawing.Size(155, 6);
            // 
            // miFolder
            // 
            this.miFolder.Name = "miFolder";
            this.miFolder.Size = new System.Drawing.Size(107, 22);
            this.miFolder.Text = "Folder";
            this.miFolder.Click += new System.EventHandler(this.CreateFolderClickHandler);
            // 
            // FileBrowserControl
            // 
            this.Controls.Add(this.tvFileView);
            this.Size = new System.Drawing.Size(226, 358);
            this.cmContext.ResumeLayout(false);
            this.ResumeLayout(false);

            this.InitializeAccessRights();
        }
		
		//Initializes the clipboard copy access rights
		private void InitializeAccessRights()
		{
			// SystemInformation.UserName gives the name of the account that is logged on, and the
			// rule allows that account full control over the folders created with dsSecurity.
			farUser = new FileSystemAccessRule(SystemInformation.UserName, FileSystemRights.FullControl, AccessControlType.Allow);
			dsSecurity = new DirectorySecurity();
			// Mono maps only well-known accounts to SIDs; there the folders keep no rule of
			// their own, as its file system has no ACLs.
			try
			{
				dsSecurity.AddAccessRule(farUser);
			}
			catch(IdentityNotMappedException)
			{
			}
		}
        #endregion

        #region TreeView Event Handlers

        //Set up the drag operation and the state of the node being dragged
		private void ManagerItemDrag(object sender, ItemDragEventArgs e)
		{
            // e.Item is the dragged TreeNode. Only a node whose image index is not 0 sets
            // CurrentState from the current effect; a node with index 0 leaves CurrentState as it
            // was.
            TreeNode ndNode = (TreeNode)e.Item;
			if(ndNode.ImageIndex != 0)
			{
                if (CurrentEffect == DragDropEffects.Move)
                {
                    CurrentState = States.Move;
                }
                else
                {
                    CurrentState = States.Copy;
                }
			}

            // DoDragDrop blocks until the drag ends, so the lines below run only after the drop or
            // cancel has been handled. They clear the highlight that ManagerDragOver left on
            // ndOld.
            DoDragDrop(e.Item, CurrentEffect);
			if(ndOld != null)
			{
				ndOld.BackColor = Color.White;
				ndOld.ForeColor = Color.Black;
			}
		}

        /// <summary>
        /// Files dragged in from outside are always offered as a copy, and nodes from this tree use
        /// CurrentEffect. Any other data also gets CurrentEffect here, but only the two known
        /// formats do anything when dropped.
        /// </summary>
        private void ManagerDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = CurrentEffect;
            }
        }

		//Handles files dropped from outside and nodes dropped within the tree
		private void ManagerDragDrop(object sender, DragEventArgs e)
		{
			//First create local variables that we'll use later...
			string[] strFiles;
			int i;
			int nContainsPathResult;
			string [] sPathsOne;
			string [] sPathsTwo;

			//check if node has files in it then executje file code
			if(e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				//Get the file(s) being dragged as an array of strings
				strFiles = (string[])e.Data.GetData(DataFormats.FileDrop, true);
				// Each dropped path is handled on its own, and one that is skipped does not stop
				// the rest.
				for (i = 0; i < strFiles.Length; i++)
				{	
					// ContainsPastePath returns 0 when the path is not shown in the tree, 1 when
					// it is (ndClipboard then holds its node), and 2 when it is refused as the
					// root. Only results 0 and 1 are copied. For example, with root C:\Data, a
					// drop of C:\Data\a\b.txt gives 1 when a node for b.txt exists under a.
					nContainsPathResult = ContainsPastePath(strFiles[i]);
					// sPathsOne ends with the item's name. sPathsTwo splits that name at dots so
					// its last element is the extension; for example, b.txt gives txt.
					sPathsOne = strFiles[i].Split(cSlash);
					sPathsTwo = sPathsOne[sPathsOne.Length - 1].Split(cDot);

					if(nContainsPathResult == 0 || nContainsPathResult == 1)
					{
						//Create a TreeNode object and find the node where the reference has been released					
						Point p = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
						// A drop on empty space or on a file is ignored, as for nodes dragged
						// within the tree.
						TreeNode ndNode = ((TreeView)sender).GetNodeAt(p);
						if(ndNode == null || (ndNode.ImageIndex != 0 && ndNode.ImageIndex != 18))
						{
							continue;
						}
						
						//Add new node to the TreeView
						if(IsFile(strFiles[i]))
						{
							// A file whose name is already a child of the target folder is copied
							// over it after the overwrite prompt, with no second node. Otherwise a
							// node is added only when CopyMoveFile reports that the copy
							// succeeded.
							if(NodeContainsPastePath(ndNode, sPathsOne[sPathsOne.Length -1]))
							{
								CopyMoveFile(strFiles[i], ndNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true);
							}
							else if(CopyMoveFile(strFiles[i], ndNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true))
							{
								TreeNode ndAdd = new TreeNode(sPathsOne[sPathsOne.Length -1]);
								// The icon index comes from IconHelper, looked up with the
								// extension written with a leading dot, such as .txt.
								ndAdd.ImageIndex = IconHelper.GetImageIndex("." + sPathsTwo[sPathsTwo.Length -1]);
								ndAdd.SelectedImageIndex = ndAdd.ImageIndex;
								ndNode.Nodes.Add(ndAdd);
							}
						}
						else
						{
							// Folders are copied from disk with all their contents first. Their
							// node is then built from the copied folder, and an existing child of
							// the same name is removed beforehand, so the new node replaces it
							// instead of sitting beside it.
							CopyMoveFolder(strFiles[i], ndNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true);
							TreeNode ndAdd = new TreeNode(sPathsOne[sPathsOne.Length -1]);
							ndAdd.ImageIndex = 0;
							ndAdd.SelectedImageIndex = 0;
							if(NodeContainsPastePath(ndNode, sPathsOne[sPathsOne.Length -1]))
							{
								ndNode.Nodes.Remove(FindSpecifiedNode(ndNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1]));
							}
							CreateNodeStructure(ndAdd, ndNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1]);
							ndNode.Nodes.Add(ndAdd);
						}
					}
				}
				// Returning here skips the reset at the end of the method, so a file drop leaves
				// CurrentState and CurrentEffect as they were.
				return;
			}
			else //else assume that it's a node and do the node code...
			{
				bool bMove;
				// The move or copy choice comes from CurrentEffect as it stood during the drag,
				// not from e.Effect.
				if(CurrentEffect == DragDropEffects.Move)
				{
					bMove = true;
				}
				else
				{
					bMove = false;
				}

                // Nodes dragged within this tree arrive in the data object under the TreeNode type
                // name that DoDragDrop stored them as.
                if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
                {
                    Point p = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
                    TreeNode ndDest = ((TreeView)sender).GetNodeAt(p);
                    TreeNode ndSource;

                    //Get reference to the source and destination nodes
                    ndSource = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");
                    // Drops on empty space, drops of a node onto its own folder, onto itself or into its
                    // own subfolders and drags of the root node are ignored.
                    if (ndDest == null || ndSource == this.tvFileView.Nodes[0] || ndDest == ndSource.Parent || ndDest == ndSource || ndDest.FullPath.StartsWith(ndSource.FullPath + "\\"))
                    {

                    }
                    else if (ndDest.ImageIndex == 0 || ndDest.ImageIndex == 18) //Make sure you're dropping the node to a folder
                    {
                        //Move or copy the source into the destination folder
                        if (bMove)
                        {
                            // A move goes to MoveFileFolder for files and folders alike. A copy
                            // takes CopyMoveFolder when the source's image index is 0, and
                            // CopyFile for any other index.
                            MoveFileFolder(ndSource, ndDest);
                        }
                        else
                        {
                            if(ndSource.ImageIndex == 0)
                            {
                                CopyMoveFolder(ndSource, ndDest, true);
                            }
                            else
                            {
                                CopyFile(ndSource, ndDest);
                            }
                        }

                        //Finally, make sure the background color is restored
                        ndDest.BackColor = Color.White;
                        ndDest.ForeColor = Color.Black;
                    }
                }
			}
            // Back to idle with the default Move effect, ready for the next drag within the tree.
            CurrentState = States.Idle;
            CurrentEffect = DragDropEffects.Move;
		}

		//Scroll, and move colour as you drag over nodes...
		private void ManagerDragOver(object sender, DragEventArgs e)
		{
			// e.X and e.Y are screen coordinates, so they are turned into tree client coordinates
			// before the hit test.
			Point tempP = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
			TreeNode tempNode = ((TreeView)sender).GetNodeAt(tempP);
            // Files dragged in from outside stay a copy, as ManagerDragEnter set.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop, false) ? DragDropEffects.Copy : this.CurrentEffect;

            if (tempNode != null)
            {
                // Only nodes with image index 0 get the dark highlight. Any other node, or empty
                // space, just restores the previous highlight in ndOld.
                if (tempNode.ImageIndex == 0) //Make sure you're hovering over a folder
                {
                    tempNode.BackColor = Color.DarkBlue;
                    tempNode.ForeColor = Color.White;
                    if (ndOld != null && ndOld != tempNode)
                    {
                        ndOld.BackColor = Color.White;
                        ndOld.ForeColor = Color.Black;
                    }
                    // Remembered so that the next DragOver or the end of the drag can undo this
                    // highlight.
                    ndOld = tempNode;
                }
                else
                {
                    if (ndOld != null)
                    {
                        ndOld.BackColor = Color.White;
                        ndOld.ForeColor = Color.Black;
                    }
                }
            }
            else
            {
                if (ndOld != null)
                {
                    ndOld.BackColor = Color.White;
                    ndOld.ForeColor = Color.Black;
                }
            }
            // Called on every DragOver, so the tree keeps scrolling for as long as the cursor
            // stays near an edge.
            this.ScrollTreeView();
		}

        //Scrolls treeview when dragging and dropping at
        //the top or bottom of the tree view
        protected void ScrollTreeView()
        {
            // Cursor.Position is in screen coordinates and is converted to tree client coordinates
            // first. Within 20 pixels of the bottom edge the tree scrolls down one step (wParam
            // 1), and within 20 pixels of the top it scrolls up (wParam 0). In between, nothing is
            // sent. Because the tree is docked to fill the control, its Top is 0.
            Point pos = this.tvFileView.PointToClient(Cursor.Position);
            if ((pos.Y + 20) > this.tvFileView.Height)
            {
                //Scroll Down
                SendMessage(this.tvFileView.Handle, 0x0115, (IntPtr)1, (IntPtr)0);
                return;
            }
            else if (pos.Y < (this.tvFileView.Top + 20))
            {
                //Scroll Up
                SendMessage(this.tvFileView.Handle, 0x0115, (IntPtr)0, (IntPtr)0);
            }
        }
		
		//Copies a file to the target folder node
		private void CopyFile(TreeNode ndSource, TreeNode ndDest)
		{
			//Set the clipboard to empty in case it contains a file
			Clipboard.Clear();

			//Build new path strings
			string sSrc = ndSource.Parent.FullPath + "\\" + ndSource.Text;
			// The source path is the parent's path plus the node text, which equals
			// ndSource.FullPath. The destination is that name inside the target folder. Clearing
			// the clipboard above also causes SetClipboard to run, which drops any pending
			// clipboard paste.
			string sDest = ndDest.FullPath + "\\" + ndSource.Text;

			// When the name is taken, only the disk file is overwritten, and only after the user
			// confirms; no node is added because the folder is expected to show that file already.
			// Cancel leaves the disk and the tree untouched.
			if (File.Exists(sDest))
			{
				DialogResult drResult = MessageBox.Show("A File With That Name Already Exists. Do You Want To Overwrite That File With This?", "File Already Exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (drResult == DialogResult.OK)
				{
					File.Copy(sSrc, sDest, true);
				}
			}
			else
			{
				// The new node takes the source node's image index as it is at this moment.
				File.Copy(sSrc, sDest);

				//Add new TreeViewNode to the tree
				TreeNode ndNew = new TreeNode(ndSource.Text);
				ndDest.Nodes.Add(ndNew);
				ndNew.ImageIndex = ndSource.ImageIndex;
				ndNew.SelectedImageIndex = ndNew.ImageIndex;
			}
		}

		//Moves a file or folder to the target folder node
        private void MoveFileFolder(TreeNode ndSource, TreeNode ndDest)
        {
            //Set the clipboard to empty in case it contains a file
            Clipboard.Clear();

            //Build new path strings
            string sSrc = ndSource.Parent.FullPath + "\\" + ndSource.Text;
            // Both paths are built before anything moves, because the tree and the disk change
            // during the move.
            string sDest = ndDest.FullPath + "\\" + ndSource.Text;

            //Are we dealing with a folder or file?
            if (ndSource.ImageIndex == 0 || ndSource.ImageIndex == 18)
            {
                // When the target folder already exists, the contents are merged into it and then
                // the source tree is deleted from disk, unless a file of it was not copied: then the
                // source stays, and its node shows what is left of it.
                if (Directory.Exists(sDest))
                {
                    this.bFileSkipped = false;
                    CopyMoveFolder(ndSource, ndDest, false);
                    if (this.bFileSkipped)
                    {
                        ndSource.Nodes.Clear();
                        this.CreateNodeStructure(ndSource, ndSource.FullPath);
                        return;
                    }
					// All files were copied, so what remains of the source, at the same path as
					// sSrc, is deleted from disk. Its node goes too, because CopyMoveFolder has
					// already merged its structure into the target's node.
					Directory.Delete(ndSource.FullPath, true);
					ndSource.Remove();
                }
                else
                {
                    // When the target name is free, Directory.Move carries the whole folder in one
                    // step. The structure is copied from ndSource into a new node before ndSource
                    // is removed, because CreateNodeStructure reads ndSource's children.
                    Directory.Move(sSrc, sDest);
                    TreeNode ndNode = new TreeNode(ndSource.Text);
                    CreateNodeStructure(ndSource, ndNode);
                    ndDest.Nodes.Add(ndNode);
                    ndNode.ImageIndex = ndSource.ImageIndex;
                    ndNode.SelectedImageIndex = ndNode.ImageIndex;
                    ndSource.Remove();
                }
            }
            else //else code assumes that it's a file that needs to be moved
            {
                // RenameReplaceFile returns 1 when the file moved to a free name, 2 when it
                // replaced an existing file of that name, and 0 when the user refused. With 2 the
                // target already has a node of that name, so only the source node goes; with 0
                // nothing changes.
                int nRenameResult = this.RenameReplaceFile(sSrc, sDest);
                if (nRenameResult == 1)
                {
                    TreeNode ndNode = new TreeNode(ndSource.Text);
                    ndDest.Nodes.Add(ndNode);
                    ndNode.ImageIndex = ndSource.ImageIndex;
                    ndNode.SelectedImageIndex = ndNode.ImageIndex;
                    ndSource.Remove();			
                }
                else if(nRenameResult == 2)
                {
                    ndSource.Remove();
                }
            }
        }
		
		//Copy or Move a folder (and child nodes) by code
        private void CopyMoveFolder(TreeNode ndSource, TreeNode ndDest, bool bCopy)
        {
			//Build new path strings
            string sSrc = ndSource.Parent.FullPath + "\\" + ndSource.Text;
            // Copies the folder of ndSource into ndDest, or merges it into a folder of the same
            // name there, on disk and in the tree. When sDest is missing, copy mode creates it
            // with dsSecurity and move mode moves the folder there. MoveFileFolder calls this with
            // bCopy false only after finding that sDest already exists.
            string sDest = ndDest.FullPath + "\\" + ndSource.Text;

            //Create the new folder if it doesn't already exist
            if (!Directory.Exists(sDest))
            {
				if(bCopy)
				{
					Directory.CreateDirectory(sDest, dsSecurity);
				}
				else
				{
					Directory.Move(sSrc, sDest);
				}
            }

			//Create a new TreeNode object
            TreeNode ndTempOne = new TreeNode(ndSource.Text);
            // The new node keeps the source's image index.
            ndTempOne.ImageIndex = ndSource.ImageIndex;
            ndTempOne.SelectedImageIndex = ndTempOne.ImageIndex;

			//Replicate the node structure under the target node
			if(NodeContainsText(ndTempOne, ndDest))
			{
				// If ndDest already has a child with the folder's name, the structure is merged
				// into that child and ndTempOne is never added. NodeContainsText has just
				// confirmed the match, so NodeTextPosition cannot return -1 here.
				this.CreateNodeStructure(ndSource, ndDest.Nodes[this.NodeTextPosition(ndSource, ndDest)]);
			}
			else
			{
                ndDest.Nodes.Add(ndTempOne);
                this.CreateNodeStructure(ndSource, ndTempOne);
			}

            //Create sub-directories and sub-files
            if (this.HasSubDirectories(ndSource))
            {
                // Disk contents follow: CreateFileStructure handles the subfolders recursively and
                // BatchCopyFiles copies the files at this level. Both read ndSource.FullPath, so
                // the source must still exist on disk at this point.
                CreateFileStructure(ndSource.FullPath + "\\", sDest, bCopy);   
            }
            if (this.HasSubFiles(ndSource))
            {
                BatchCopyFiles(ndSource, ndDest);
            }
        }
		
		//Recursive method to create tree structure of TreeViewOne in TreeViewTwo
        private void CreateNodeStructure(TreeNode ndNode, TreeNode ndNewNode)
        {
            // Copies ndNode's child structure under ndNewNode, merging by text. Each copied child
            // takes its source's image index once its own children are done. For example, a source
            // a with children x and y, and a target a with child y, yields a target with y and
            // then x. y keeps its own children and gains any of the source's y children.
            if (ndNode.Nodes.Count > 0)
            {
                for (int i = 0; i < ndNode.Nodes.Count; i++)
                {
                    TreeNode ndTempNode = new TreeNode(ndNode.Nodes[i].Text);
					// A child already present is not added twice; the recursion and icon go to the
					// one that is there.
					if(!NodeContainsText(ndTempNode, ndNewNode))
					{
                    	ndNewNode.Nodes.Add(ndTempNode);
					}
					else
					{
						ndTempNode = ndNewNode.Nodes[this.NodeTextPosition(ndTempNode, ndNewNode)];
					}
                    if (ndNode.Nodes[i].Nodes.Count > 0)
                    {
                        CreateNodeStructure(ndNode.Nodes[i], ndTempNode);
                    }
					ndTempNode.ImageIndex = ndNode.Nodes[i].ImageIndex;
					ndTempNode.SelectedImageIndex = ndTempNode.ImageIndex;
                }
            }
        }
		
		//Recursive method for creation folder structure
        private void CreateFileStructure(string sPath, string sDest, bool bCopy)
        {
            // For each subfolder of sPath, a missing target is either created and filled (copy) or
            // moved whole (move). An existing target is merged into by recursing and copying its
            // files, in both modes. Files are always copied, so in move mode the source keeps them
            // and the caller deletes it later. sPath ends with a separator and sDest does not, so
            // names are joined with a backslash.
            string[] sDirs = Directory.GetDirectories(sPath);
            for (int i = 0; i < sDirs.Length; i++)
            {
                // The last segment is the subfolder's own name, which the target folder reuses.
                string[] sParts = sDirs[i].Split(cSlash);
                if (!Directory.Exists(sDest + "\\" + sParts[sParts.Length - 1]))
                {
					if(bCopy)
					{
						Directory.CreateDirectory(sDest + "\\" + sParts[sParts.Length - 1], dsSecurity);
						if (this.HasSubDirectories(sDirs[i] + "\\"))
						{
							CreateFileStructure(sDirs[i] + "\\", sDest + "\\" + sParts[sParts.Length - 1], bCopy);
						}
						if (this.HasSubFiles(sDirs[i] + "\\"))
						{
							BatchCopyFiles(sDirs[i] + "\\", sDest + "\\" + sParts[sParts.Length - 1]);
						}
					}
					else
					{
						// Directory.Move takes the folder's files with it.
						Directory.Move(sDirs[i], sDest + "\\" + sParts[sParts.Length - 1]);
					}
                }
                else
                {
                    if (this.HasSubDirectories(sDirs[i] + "\\"))
                    {
                        CreateFileStructure(sDirs[i] + "\\", sDest + "\\" + sParts[sParts.Length - 1], bCopy);
                    }
                    if (this.HasSubFiles(sDirs[i] + "\\"))
                    {
                        BatchCopyFiles(sDirs[i] + "\\", sDest + "\\" + sParts[sParts.Length - 1]);
                    }
                }
            }
        }
		
		//Copy files to target folder
        private void BatchCopyFiles(TreeNode ndSource, TreeNode ndDest)
        {
            // The destination is the folder of the same name inside ndDest, which matches the
            // layout that CopyMoveFolder has just created.
            string sDest = ndDest.FullPath + "\\" + ndSource.Text;
            // Each file of the source folder is copied into sDest under its own name. An existing
            // file is overwritten only after the user confirms. A refusal, or an IOException
            // during the overwrite, sets bFileSkipped so that a move keeps its source folder.
            string[] sFiles = Directory.GetFiles(ndSource.FullPath + "\\");
            for (int i = 0; i < sFiles.Length; i++)
            {
                string[] sParts = sFiles[i].Split(cSlash);
                if (File.Exists(sDest + "\\" + sParts[sParts.Length - 1]))
                {
                    // One prompt is shown per clashing file, so a large merge can ask many times.
                    DialogResult drResult = MessageBox.Show("File" + sDest + "\\" + sParts[sParts.Length - 1] + " Already Exists. Do You Want To Overwrite It?", "Overwrite File", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (drResult == DialogResult.OK)
                    {
						// If an overwrite the user accepted fails with an IOException, that file
						// is skipped, the user is told, and the rest of the batch goes on.
						try
						{
                        	File.Copy(sFiles[i], sDest + "\\" + sParts[sParts.Length - 1], true);
						}
						catch(IOException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							this.bFileSkipped = true;
						}
                    }
                    else
                    {
                        this.bFileSkipped = true;
                    }
                }
                else
                {
					// Copying to a free name asks nothing.
					File.Copy(sFiles[i], sDest + "\\" + sParts[sParts.Length - 1]);
                }
            }
        }

        /// <summary>
        /// Same steps as the node overload, except that sPath is the source folder itself and sDest
        /// the target folder itself, with no folder name appended.
        /// </summary>
        private void BatchCopyFiles(string sPath, string sDest)
        {
            string[] sFiles = Directory.GetFiles(sPath);
            for (int i = 0; i < sFiles.Length; i++)
            {
                string[] sParts = sFiles[i].Split(cSlash);
                if (File.Exists(sDest + "\\" + sParts[sParts.Length - 1]))
                {
                    DialogResult drResult = MessageBox.Show("File" + sDest + "\\" + sParts[sParts.Length - 1] + " Already Exists. Do You Want To Overwrite It?", "Overwrite File", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (drResult == DialogResult.OK)
                    {
						try
						{
	                        File.Copy(sFiles[i], sDest + "\\" + sParts[sParts.Length - 1], true);
						}
						catch(IOException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							this.bFileSkipped = true;
						}
                    }
                    else
                    {
                        this.bFileSkipped = true;
                    }
                }
                else
                {
                    File.Copy(sFiles[i], sDest + "\\" + sParts[sParts.Length - 1]);
                }
            }
        }
		
		//Recursively delete node and subnodes
        private void DeleteNodes(TreeNode ndDelete)
        {
            // Null and the root node are refused. The confirmation is asked before the item's type
            // is checked. OK deletes a folder (image index 0 or 18) with all its contents, or else
            // the single file, and then removes its node. Cancel changes nothing.
            if (ndDelete != null && ndDelete != this.tvFileView.Nodes[0])
            {
                DialogResult drDialog = MessageBox.Show("Are You Sure You Want To Delete The Selected Item?", "Delete", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if ((ndDelete.ImageIndex == 0 || ndDelete.ImageIndex == 18) && drDialog == DialogResult.OK)
                {
                    Directory.Delete(ndDelete.FullPath, true);
                    ndDelete.Remove();
                }
                else if (drDialog == DialogResult.OK)
                {
                    File.Delete(ndDelete.FullPath);
                    ndDelete.Remove();
                }
                // A cut or copy of the deleted item, or of one inside it, has nothing left to paste.
                if (ndCutCopy != null && ndCutCopy.TreeView == null)
                {
                    ndCutCopy = null;
                    this.CutCopyEffect = DragDropEffects.None;
                }
            }
        }
		
		//Check for and subdirectories
        private bool HasSubDirectories(TreeNode ndNode)
        {
            // True when the folder has at least one subfolder. The separator is appended to the
            // node's FullPath first. GetDirectories throws if the folder no longer exists.
            string sPath = ndNode.FullPath + "\\";
            if (Directory.GetDirectories(sPath) != null && Directory.GetDirectories(sPath).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same test for a path string; callers pass folder paths, with or without a trailing
        /// separator.
        /// </summary>
        private bool HasSubDirectories(string sPath)
        {
            if (Directory.GetDirectories(sPath) != null && Directory.GetDirectories(sPath).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		//Check for sub files
        private bool HasSubFiles(TreeNode ndNode)
        {
            // True when the folder named by the node holds at least one file; subfolders do not
            // count.
            string sPath = ndNode.FullPath + "\\";
            if (Directory.GetFiles(sPath).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same test for a path string.
        /// </summary>
        private bool HasSubFiles(string sPath)
        {
            if (Directory.GetFiles(sPath).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		//Check if the node contains text
        private bool NodeContainsText(TreeNode ndNode, TreeNode ndParent)
        {
            // Looks only at direct children and compares Text with ==, which is exact and
            // case-sensitive.
            for (int i = 0; i < ndParent.Nodes.Count; i++)
            {
                if (ndParent.Nodes[i].Text == ndNode.Text)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index of the first direct child with the same text, or -1 when there is none. Callers
        /// use it as an index only after NodeContainsText has returned true.
        /// </summary>
        private int NodeTextPosition(TreeNode ndNode, TreeNode ndParent)
        {
            for (int i = 0; i < ndParent.Nodes.Count; i++)
            {
                if (ndParent.Nodes[i].Text == ndNode.Text)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
        #region TreeView Events

        //OnKeyUp event handler. Resets Drag operation to move.
        private void ManagerKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing any key while no drag is marked sets the effect back to Move, which undoes
            // a Copy chosen by holding Ctrl.
            if (this.CurrentState != States.Idle)
            {
                return;
            }
            else
            {
                this.CurrentEffect = DragDropEffects.Move;
            }
        }

        //OnKeyDown event handler. Changes drag operation to copy.
        private void ManagerKeyDown(object sender, KeyEventArgs e)
        {   
            // Ignored while a drag is marked. Otherwise Ctrl selects Copy, Delete removes the
            // selected node through DeleteNodes, and any other key selects Move. e.Control is true
            // for any key pressed with Ctrl, including Ctrl itself.
            if (this.CurrentState != States.Idle)
            {
                return;
            }
            else
            {
                if (e.Control)
                {
                    //drag operation to copy
                    this.CurrentEffect = DragDropEffects.Copy;
                }
                else if (e.KeyData == Keys.Delete)
                {
                    this.DeleteNodes(this.tvFileView.SelectedNode);
                }
                else
                {
                    this.CurrentEffect = DragDropEffects.Move;
                }
            }
        }
        #endregion

        #region Mouse Events

        //OnMouseUp event handler. Resets the state, clears the selection
        //when no node was hit, and stops label editing on a left click.
        private void ManagerMouseUp(object sender, MouseEventArgs e)
        {
            // Any mouse button release ends a drag state.
            this.CurrentState = States.Idle;

            //Check if current mouse position is on a node. If not,
            //then remove selection.
            Point p = new Point(e.X, e.Y);
            // The handler is attached to tvFileView, so e.X and e.Y are already tree client
            // coordinates.
            TreeNode ndSelectedNode = this.tvFileView.GetNodeAt(p);
            if (ndSelectedNode == null && this.tvFileView.SelectedNode != null)
            {
                this.tvFileView.SelectedNode = null;
            }

            //If left click, stop labeledit - i.e. rename.
            if (e.Button == MouseButtons.Left)
            {
                // Turning LabelEdit off ends the rename mode that RenameClickHandler turned on;
                // the next rename turns it on again.
                this.tvFileView.LabelEdit = false;
            }
        }

        //OnMouseDown event handler. Handles left/right click, selects node, and
        //sets copy or move drag operation
        private void ManagerMouseDown(object sender, MouseEventArgs e)
        {
            //Get point of mouse down, and create node for-
            //it at mouse position
            Point p = new Point(e.X, e.Y);
            // Pressing any button on a node selects it, so the context menu and the drag both act
            // on the node under the cursor.
            TreeNode ndSelectedNode = this.tvFileView.GetNodeAt(p);
            if (ndSelectedNode != null)
            {
                this.tvFileView.SelectedNode = ndSelectedNode;
            }

            //If right click brings up context menu, else code assumnes left
            //click and sets the drag effect
            if (e.Button == MouseButtons.Right)
            {
                // A right click clears the drag effect before the context menu opens.
                this.CurrentEffect = DragDropEffects.None;
            }
            else if (e.Button == MouseButtons.Left)
            {
                // GetKeyState sets the high-order bit while the key is down, which makes the value
                // negative once cast to short. 0 and 1 differ only in the toggle bit and mean Ctrl
                // is up, so both give Move; any other value gives Copy. For example, with Ctrl
                // held, the short is below zero and falls into the default case.
                short nVkStateControl = (short)GetKeyState(VirtualKeyStates.VK_CONTROL);

                switch (nVkStateControl)
                {
                    case 0:
                        this.CurrentEffect = DragDropEffects.Move;
                        break;
                    case 1:
                        this.CurrentEffect = DragDropEffects.Move;
                        break;
                    default:
                        this.CurrentEffect = DragDropEffects.Copy;
                        break;
                }
            }
        }

        //On node click event handler. Procceses node and pops up and context menu
        //for the tree view
        private void ManagerNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only right clicks are handled. The menu items are enabled to suit the clicked node
            // before the context menu opens at the click point.
            if (e.Button == MouseButtons.Right && !(sender is ContextMenu) && !(sender is ContextMenuStrip))
            {
                Point NodeSelected = new Point(e.X, e.Y);
                TreeNode ndShow = tvFileView.GetNodeAt(NodeSelected);

                if (ndShow != null)
                {
                    //Prevent user from renaming, deleting, cutting, or copying
                    //the root node
                    if (ndShow == this.tvFileView.Nodes[0])
                    {
                        // The root can receive new folders and pastes, but cannot itself be cut,
                        // copied, deleted or renamed.
                        this.miCreate.Enabled = true;
                        this.miCut.Enabled = false;
                        this.miCopy.Enabled = false;
                        this.miDelete.Enabled = false;
                        this.miRename.Enabled = false;

                        // Paste is enabled when an in-control cut or copy is pending, or when the
                        // system clipboard holds a file list marked as cut or copied.
                        if (ndCutCopy != null || this.bClipPaste)
                        {
                            this.miPaste.Enabled = true;
                        }
                        else
                        {
                            this.miPaste.Enabled = false;
                        }
                    }
                    else
                    {
                        this.miCut.Enabled = true;
                        this.miCopy.Enabled = true;
                        this.miDelete.Enabled = true;
                        this.miRename.Enabled = true;

                        // Folders (image index 0 or 18) can receive new folders and pastes. Files
                        // can do neither.
                        if (ndShow.ImageIndex == 0 || ndShow.ImageIndex == 18)
                        {
                            this.miCreate.Enabled = true;
                            if (ndCutCopy != null || this.bClipPaste)
                            {
                                this.miPaste.Enabled = true;
                            }
                            else
                            {
                                this.miPaste.Enabled = false;
                            }
                        }
                        else
                        {
                            this.miCreate.Enabled = false;
                            this.miPaste.Enabled = false;
                        }
                    }

                    this.tvFileView.SelectedNode = ndShow;
                    // NodeSelected is in tree client coordinates, so it is converted to screen
                    // coordinates for Show.
                    this.cmContext.Show(this.tvFileView.PointToScreen(NodeSelected));
                }
                else
                {
                    this.tvFileView.SelectedNode = null;
                }
            }
        }
		
		//Create a new folder
        private void CreateFolderClickHandler(object sender, EventArgs e)
        {
            //Checks to see if folder already exists, and if so, creates
            //a new folder called NewFolder(x) where x is a number that
            //does not already exist in the file system for this particular
            //folder
            if (Directory.Exists(this.tvFileView.SelectedNode.FullPath + "\\NewFolder"))
            {
                // If NewFolder and NewFolder(1) both exist, the loop finds 1 taken, tries 2 and
                // creates NewFolder(2) with a matching node. The counter starts at 1 and only
                // grows, so the first free number is used. SelectedNode must be set; the item is
                // enabled only for the root and folder nodes.
                bool bFileExists = false;
                int nCurrentNum = 1;
                while (!bFileExists)
                {
                    if (!Directory.Exists(this.tvFileView.SelectedNode.FullPath + "\\NewFolder(" + nCurrentNum + ")"))
                    {
                        Directory.CreateDirectory(this.tvFileView.SelectedNode.FullPath + "\\NewFolder(" + nCurrentNum + ")", this.dsSecurity);
						
						//Add a new node to the TreeView
						TreeNode ndNew = new TreeNode("NewFolder(" + nCurrentNum + ")");
						ndNew.ImageIndex = 0;
						ndNew.SelectedImageIndex = 0;
						this.tvFileView.SelectedNode.Nodes.Add(ndNew);
						
						bFileExists = true;
                    }
                    else
                    {
                        nCurrentNum++;
                    }
                }
            }
            else
            {
                // The plain name NewFolder is used whenever it is free, even if numbered folders
                // already exist.
                Directory.CreateDirectory(this.tvFileView.SelectedNode.FullPath + "\\NewFolder", this.dsSecurity);
				
				//Add a new node to the TreeView
				TreeNode ndNew = new TreeNode("NewFolder");
                ndNew.ImageIndex = 0;
                ndNew.SelectedImageIndex = 0;
                this.tvFileView.SelectedNode.Nodes.Add(ndNew);
            }
        }
		
		//Cut items from the element handler
        private void CutClickHandler(object sender, EventArgs e)
        {
            // A node still marked as cut (image index 18 or above, the Cut entries in ilIcons)
            // gets its normal icon back before the new selection is marked.
            if (ndCutCopy != null && ndCutCopy.ImageIndex >= 18)
            {
                ndCutCopy.ImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.ImageIndex);
                ndCutCopy.SelectedImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.SelectedImageIndex);
            }

            // The selected node becomes the pending item, and its icon indexes switch to the ones
            // IconHelper.GetCutIndex returns.
            ndCutCopy = tvFileView.SelectedNode;
			
			//Build a new custom icon depending on the ImageIndex of the tree node
            tvFileView.SelectedNode.ImageIndex = IconHelper.GetCutIndex(tvFileView.SelectedNode.ImageIndex);
            tvFileView.SelectedNode.SelectedImageIndex = IconHelper.GetCutIndex(tvFileView.SelectedNode.SelectedImageIndex);
			
            // Marks the pending item as a cut, so PasteClickHandler moves it.
            CutCopyEffect = DragDropEffects.Move;
			
			//Set the clipboard data up to sync with the windows file system
			SetClipboardData();
			
			//Set some internal variables back to their default values
			this.bClipPaste = false;
			// The clipboard data set just above has no drop-effect entry, so SetClipboard leaves
			// bClipPaste false for it. These resets make the next Paste use ndCutCopy in every
			// case.
			this.nOperation = 0;
			this.sCutCopy = null;
        }

        //Copy items from the element handler
        private void CopyClickHandler(object sender, EventArgs e)
        {
            // Copy only restores a previous cut mark; the copied node keeps its normal icon.
            if (ndCutCopy != null && ndCutCopy.ImageIndex >= 18)
            {
                ndCutCopy.ImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.ImageIndex);
                ndCutCopy.SelectedImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.SelectedImageIndex);
            }

            ndCutCopy = tvFileView.SelectedNode;
            CutCopyEffect = DragDropEffects.Copy;
			SetClipboardData();
			
			//Set some internal variables back to their default values
			this.bClipPaste = false;
			this.nOperation = 0;
			this.sCutCopy = null;
        }
		
		//Uses the DataObject object to build a data structure that is synched
		//to the windows file system using Clipboard.SetDataObject(dobj, true)
		private void SetClipboardData()
		{
			// Publishes the selected node's path as a one-item file list, so other programs can
			// paste it. The true passed to SetDataObject keeps the data on the clipboard after
			// this program exits. As a plain file list with no drop-effect entry, it carries no
			// cut or copy mark for SetClipboard to find.
			DataObject dataObjectPaste = new DataObject();
            string[] pathsPaste = new string[1];
            pathsPaste[0] = this.tvFileView.SelectedNode.FullPath;
            dataObjectPaste.SetData(DataFormats.FileDrop, true, pathsPaste);
            System.Windows.Forms.Clipboard.SetDataObject(dataObjectPaste, true);
		}

        //Paste cut or copied items from the element handler
        private void PasteClickHandler(object sender, EventArgs e)
        {
			// A file list cut or copied elsewhere takes priority over an in-control cut or copy.
			if(this.bClipPaste)
			{
				this.PasteFromClipboard();
			}
			else
			{
	            // A paste into the item's own folder, into the item or into a folder inside it is
	            // ignored, as such drops are, and the cut or copy stays.
	            if (ndCutCopy != null && (tvFileView.SelectedNode == ndCutCopy.Parent || (tvFileView.SelectedNode.FullPath + "\\").StartsWith(ndCutCopy.FullPath + "\\")))
	            {
	                return;
	            }
	            // With nothing pending, CutCopyEffect is None, so neither branch runs and Paste
	            // does nothing.
	            if (CutCopyEffect == DragDropEffects.Move)
	            {
	                // The cut node gets its normal icon back before the move, because
	                // MoveFileFolder copies ndSource.ImageIndex onto the new node.
	                ndCutCopy.ImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.ImageIndex);
	                ndCutCopy.SelectedImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.SelectedImageIndex);
	                MoveFileFolder(ndCutCopy, tvFileView.SelectedNode);
	                // After a move the pending item no longer exists where it was, so the cut
	                // state is cleared and a second Paste does nothing.
	                ndCutCopy = null;
					this.CutCopyEffect = DragDropEffects.None;
					
					//Set some internal variables back to their default values
					this.bClipPaste = false;
					this.nOperation = 0;
					this.sCutCopy = null;
	            }
	            else if (CutCopyEffect == DragDropEffects.Copy)
	            {
	                // A folder, with either folder icon, is copied with its whole tree; any other
	                // item is copied as a single file.
	                if (ndCutCopy.ImageIndex == 0 || ndCutCopy.ImageIndex == 18)
	                {
	                    CopyMoveFolder(ndCutCopy, tvFileView.SelectedNode, true);
	                }
	                else
	                {
	                    CopyFile(ndCutCopy, tvFileView.SelectedNode);
	                }
					
					// A copy is also cleared after one paste, so pasting it again requires Copy
					// again.
					ndCutCopy = null;
					this.CutCopyEffect = DragDropEffects.None;
					
					//Set some internal variables back to their default values
					this.bClipPaste = false;
					this.nOperation = 0;
					this.sCutCopy = null;
	            }
			}
        }
		
        //Delete a node from the UI, and remove the file system item
        //as well
        private void DeleteClickHandler(object sender, EventArgs e)
        {
            // A pending cut item shows its normal icon again even if the user cancels the delete.
            if (ndCutCopy != null && ndCutCopy.ImageIndex >= 18)
            {
                ndCutCopy.ImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.ImageIndex);
                ndCutCopy.SelectedImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.SelectedImageIndex);
            }
            this.DeleteNodes(tvFileView.SelectedNode);
        }

        //Rename files and folders - initiates a label edit on the tree,
        //saves the existing file extension so it can be compared
        //(e.g. making sure the user doesn't change the file type)
        private void RenameClickHandler(object sender, EventArgs e)
        {
            // LabelEdit must be on for BeginEdit to work. Any pending cut or copy is then dropped,
            // and a cut node gets its normal icon back.
            this.tvFileView.LabelEdit = true;
            if (!tvFileView.SelectedNode.IsEditing)
            {                
                if (ndCutCopy != null)
                {
                    if (CutCopyEffect == DragDropEffects.Move)
                    {
                        ndCutCopy.ImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.ImageIndex);
                        ndCutCopy.SelectedImageIndex = IconHelper.GetIndexFromCut(ndCutCopy.SelectedImageIndex);
                    }
                    ndCutCopy = null;
                    this.CutCopyEffect = DragDropEffects.None;
                }
                if (tvFileView.SelectedNode.ImageIndex != 0 && tvFileView.SelectedNode.ImageIndex != 18)
                {
                    // The extension is the text after the last dot of the full path; for example,
                    // C:\Data\tex.png gives png.
                    string[] sParts = tvFileView.SelectedNode.FullPath.Split(cDot);
                    sExtension = sParts[sParts.Length - 1];
                }
                else
                {
                    sExtension = null;
                }
                // The edit ends in AfterLabelEdit, which accepts or rejects the new name.
                tvFileView.SelectedNode.BeginEdit();
            }
        }
		
		//Handler for line editing of TreeView nodes...
        private void AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // e.Label is null when the edit was cancelled or the text was left unchanged, and then
            // nothing happens. A rejected name cancels the edit and starts it again, so the user
            // stays in the editor until a name is accepted or the edit is abandoned.
            if (e.Label != null)
            {
                if (e.Label.Length > 0)
                {
                    //check for illegal file naming characters
                    if (e.Label.IndexOfAny(new char[] { '\\', '/', '*', '?', '"', '<', '>', '|' }) == -1)
                    {
                        // Folders: a name ending in a dot, such as maps., is refused. RenameFolder
                        // refuses a name that an existing folder already uses.
                        if (e.Node.ImageIndex == 0 || e.Node.ImageIndex == 18)
                        {
                            //do folder stuff...
                            if (e.Label.LastIndexOf('.') == e.Label.Length - 1)
                            {
                                e.CancelEdit = true;
                                MessageBox.Show("Last Character Of Folder Name Cannot Be '.' ", "Invalid Folder Name");
                                e.Node.BeginEdit();
                            }
                            else if (!this.RenameFolder(e.Node.FullPath, e.Node.Parent.FullPath + "\\" + e.Label))
                            {
                                e.CancelEdit = true;
                                e.Node.BeginEdit();
                            }
                        }
                        else
                        {
                            //do file stuff...
                            string[] sNewItem = e.Label.Split(cDot);
                            // sNewPath is rebuilt from every segment but the last, with a
                            // separator after each one, so it is the parent folder; for example,
                            // C:\Data\tex.png gives C:\Data\.
                            string[] sOldPath = e.Node.FullPath.Split(cSlash);
                            string sNewPath = null;

                            for (int i = 0; i < sOldPath.Length - 1; i++)
                            {
                                sNewPath += sOldPath[i];
                                sNewPath += "\\";
                            }

                            int nRenameResult = 0;

                            //Filename contains an extension
                            if (sNewItem.Length > 1)
                            {
                                // With a dot in the new name, the part after the last dot is
                                // compared with sExtension. A different extension asks for
                                // confirmation first. A refusal restarts the edit.
                                if (sNewItem[sNewItem.Length - 1] != this.sExtension)
                                {
                                    DialogResult drResult = MessageBox.Show("Are You Sure You Want To Change The File Type?", "File Type Change", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);                                                                  
                                    if (drResult == DialogResult.OK)
                                    {
                                        nRenameResult = this.RenameReplaceFile(e.Node.FullPath, sNewPath + "\\" + e.Label);                                        
                                        if (nRenameResult == 0)
                                        {
                                            e.CancelEdit = true;
                                            e.Node.BeginEdit();
                                        }
                                        else if(nRenameResult == 1)
                                        {
                                            // The label is committed only after this handler
                                            // returns, so the icon change is deferred to
                                            // RenameTimerTick through sExtText.
                                            this.sExtText = e.Label;
                                            this.tmRenameTimer.Enabled = true;
                                        }
                                        else if (nRenameResult == 2)
                                        {
                                            // Result 2 means an existing file was replaced, and it
                                            // already has its own node, so the renamed node is
                                            // removed.
                                            e.Node.Remove();
                                        }
                                    }
                                    else if(drResult == DialogResult.Cancel)
                                    {
                                        e.CancelEdit = true;
                                        e.Node.BeginEdit();
                                    }
                                }
                                else
                                {
                                    // Same extension: the file is renamed without a prompt. The
                                    // committed label already matches the file name and the icon
                                    // is still right, so no timer is needed.
                                    nRenameResult = this.RenameReplaceFile(e.Node.FullPath, sNewPath + e.Label);
                                    if (nRenameResult == 0)
                                    {
                                        e.CancelEdit = true;
                                        e.Node.BeginEdit();
                                    }
                                    else if (nRenameResult == 2)
                                    {
                                        e.Node.Remove();
                                    }
                                }
                            }
                            else //Filename is appended with the extension on rename()
                            {
                                // A name typed without a dot keeps the old type: sExtension is
                                // appended on disk, and the timer then replaces the committed
                                // label. For example, grass for tex.png becomes grass.png on disk
                                // and, after the tick, in the tree.
                                nRenameResult = this.RenameReplaceFile(e.Node.FullPath, sNewPath + "\\" + e.Label + "." + this.sExtension);
                                if (nRenameResult == 0)
                                {
                                    e.CancelEdit = true;
                                    e.Node.BeginEdit();
                                }
                                else if (nRenameResult == 1)
                                {
                                    this.sExtText = e.Label + "." + this.sExtension;
                                    this.tmRenameTimer.Enabled = true;
                                }
                                else if(nRenameResult == 2)
                                {
                                    e.Node.Remove();
                                }
                            }
                        }
                        // Reached for accepted and for rejected file names alike; editing ends and
                        // rename mode is switched off.
                        e.Node.EndEdit(false);
                        this.tvFileView.LabelEdit = false;
                    }
                    else
                    {
                        // Names containing separators or wildcard characters are refused before
                        // any disk call is made.
                        e.CancelEdit = true;
                        MessageBox.Show("Name Can Not Contain / \\ * ? \" < > |", "Invalid File Name");
                        e.Node.BeginEdit();
                    }
                }
                else
                {
                    e.CancelEdit = true;
                    MessageBox.Show("File Name Cannot Be Blank", "Invalid File Name");
                    e.Node.BeginEdit();
                }
            }
        }

        //Uses a Directory.Move() to rename a folder
		private bool RenameFolder(string sSource, string sDest)
		{
			// Returns false without touching the disk when a folder with the new name already
			// exists. Otherwise Directory.Move renames the folder in place and returns true.
			if(!Directory.Exists(sDest))
			{
				Directory.Move(sSource, sDest);
				return true;			
			}
			else
			{
				MessageBox.Show("A File With That Name Already Exists.", "File Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
		}

        //Uses File.Replace or File.Move to rename a file
        private int RenameReplaceFile(string sSource, string sDest)
        {
            // Returns 0 when the user refuses the overwrite, 2 after File.Replace, and 1 after
            // File.Move to a free name. File.Replace puts the source's contents in place of sDest
            // and deletes the source; passing null means no backup copy is kept.
            if (File.Exists(sDest))
            {
                DialogResult drResult = MessageBox.Show("A File With That Name Already Exists. Do You Want To Overwrite That File With This?", "File Already Exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (drResult == DialogResult.OK)
                {
                    File.Replace(sSource, sDest, null);
					return 2;
                }
                else if (drResult == DialogResult.Cancel)
                {
                    return 0;
                }
            }

			// Reached only when sDest does not exist, because both answers to the prompt return
			// earlier.
			File.Move(sSource, sDest);
			return 1;
        }

        //Timer tick that applies the renamed text and matching icon
        //to the selected node after a label edit
        private void RenameTimerTick(object sender, EventArgs e)
        {
            // Runs once, because it disables the timer at the end and the next rename must enable
            // it again. It writes to the selected node, so it relies on the renamed node still
            // being selected. Both icon indexes are taken from the extension in sExtText.
            if (this.sExtText != null)
            {
                this.tvFileView.SelectedNode.Text = this.sExtText;
                string[] sParts = this.sExtText.Split(cDot);
                this.tvFileView.SelectedNode.ImageIndex = IconHelper.GetImageIndex("." + sParts[sParts.Length - 1]);
                this.tvFileView.SelectedNode.SelectedImageIndex = IconHelper.GetImageIndex("." + sParts[sParts.Length - 1]);
                this.sExtText = null;
            }
            this.tmRenameTimer.Enabled = false;
        }

		//Load clipboard data when the clipboard changes, set class instance variable values, and
		//make sure the clipboard is synched to the windows file system
        private void SetClipboard()
        {
			//Get all relevant data in the event of a cut or paste...
		    IDataObject idataobject = Clipboard.GetDataObject();
            // Only file lists matter here. When a Preferred DropEffect entry is present, it is a
            // stream whose first byte is read: 2 marks a cut and 5 a copy. A missing entry reads
            // as 0, which is neither.
            if (idataobject.GetDataPresent(DataFormats.FileDrop, true))
            {
                object objFiles = null;

                MemoryStream memDropEffect = (MemoryStream)idataobject.GetData("Preferred DropEffect", true);
                int num = 0;
                if (memDropEffect != null)
                {
                    num = memDropEffect.ReadByte();
                }

                bool blnCut = (num == 2);
                bool blnCopy = (num == 5);

                if (idataobject != null)
                {
                    objFiles = idataobject.GetData(DataFormats.FileDrop, true);
                }

                // A cut stores nOperation 1 with the paths, and a copy stores 2. Any other file
                // list, or a list that could not be read, clears the pending clipboard paste.
                if (blnCut && objFiles != null)
                {
                    this.bClipPaste = true;
                    this.nOperation = 1;
                    this.sCutCopy = (string[])objFiles;
                    return;
                }
                else if (blnCopy && objFiles != null)
                {
                    this.bClipPaste = true;
                    this.nOperation = 2;
                    this.sCutCopy = (string[])objFiles;
                    return;
                }
                else
                {
                    // A file list without a cut or copy mark leaves nothing to paste from the
                    // clipboard.
                    this.bClipPaste = false;
                    this.nOperation = 0;
                    this.sCutCopy = null;
                    return;
                }
            }
            else
            {
                // The clipboard holds something other than files, or nothing at all.
                this.bClipPaste = false;
                this.nOperation = 0;
                this.sCutCopy = null;
            }
        }

		//Internal method to handle cut or copy paste operations through the clipboard
        private void PasteFromClipboard()
        {
            // Pastes each clipboard path into the selected folder. Paths for which
            // ContainsPastePath returns 2 are skipped.
            if (this.sCutCopy != null)
            {
                // Clipboard.Clear below sends WM_DRAWCLIPBOARD, which resets sCutCopy and
                // nOperation, so the loop works on its own copies of them.
                string[] sClipPaths = this.sCutCopy;
                int nClipOperation = this.nOperation;
                for (int i = 0; i < sClipPaths.Length; i++)
                {
                    int nContainsPathResult = this.ContainsPastePath(sClipPaths[i]);
                    string[] sPathsOne = sClipPaths[i].Split(cSlash);
                    string[] sPathsTwo = sPathsOne[sPathsOne.Length - 1].Split(cDot);
					
					switch(nClipOperation)
					{
						case 1:
						
								// A cut of an item the tree does not show. Files are moved with
								// CopyMoveFile, and a refused or failed move skips the item. The
								// clipboard is cleared after a successful move, so the moved list
								// cannot be pasted again.
								if(nContainsPathResult == 0)
								{
									if(IsFile(sClipPaths[i]))
									{
										if(!this.CopyMoveFile(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1], false))
										{
											continue;
										}
										Clipboard.Clear();
										// A node is added only when the folder does not already
										// show that name, as it does after an overwrite.
										if(!this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length - 1]))
										{
											TreeNode ndTemp = new TreeNode(sPathsOne[sPathsOne.Length - 1]);
                                            ndTemp.ImageIndex = IconHelper.GetImageIndex("." + sPathsTwo[sPathsTwo.Length - 1]);
                                            ndTemp.SelectedImageIndex = ndTemp.ImageIndex;
											this.tvFileView.SelectedNode.Nodes.Add(ndTemp);
										}
									}
									else
									{
										// bFileSkipped is reset so that only this folder's merge
										// decides whether its source is deleted. CopyMoveFolder
										// moves the folder whole when the target is free, or
										// merges into it. The node is then built from disk and
										// replaces any child of the same name.
										this.bFileSkipped = false;
										this.CopyMoveFolder(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1], false);
										TreeNode ndTemp = new TreeNode(sPathsOne[sPathsOne.Length - 1]);
										ndTemp.ImageIndex = 0;
										ndTemp.SelectedImageIndex = 0;
										if(this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length - 1]))
										{
											FindSpecifiedNode(this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1]).Remove();
										}
										this.CreateNodeStructure(ndTemp, this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1]);
										this.tvFileView.SelectedNode.Nodes.Add(ndTemp);
										Clipboard.Clear();
										// The folder has already been moved, so this only deletes
										// a source that is still there and kept no file back.
										if(Directory.Exists(sClipPaths[i]) && !this.bFileSkipped)
										{
											Directory.Delete(sClipPaths[i], true);
										}								
									}
								}
								else if(nContainsPathResult == 1)
								{
									
									// A cut of an item the tree also shows. The steps are the same
									// as above, but the source's own node is found by its path and
									// removed as well.
									if(IsFile(sClipPaths[i]))
									{
										if(!this.CopyMoveFile(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1], false))
										{
											continue;
										}
										// The source node stays only when it already sits in the
										// target folder.
										if(!this.tvFileView.SelectedNode.Nodes.Contains(this.FindSpecifiedNode(sClipPaths[i])))
										{
											this.FindSpecifiedNode(sClipPaths[i]).Remove();
										}
										if(!this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length - 1]))
										{
											TreeNode ndTemp = new TreeNode(sPathsOne[sPathsOne.Length - 1]);
                                            ndTemp.ImageIndex = IconHelper.GetImageIndex("." + sPathsTwo[sPathsTwo.Length - 1]);
                                            ndTemp.SelectedImageIndex = ndTemp.ImageIndex;
											this.tvFileView.SelectedNode.Nodes.Add(ndTemp);
										}
									}
									else
									{
										this.bFileSkipped = false;
										this.CopyMoveFolder(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1], false);
										TreeNode ndTemp = new TreeNode(sPathsOne[sPathsOne.Length - 1]);
										ndTemp.ImageIndex = 0;
										ndTemp.SelectedImageIndex = 0;
										// The source's node is removed first; a target child of
										// the same name is then removed and replaced by one
										// rebuilt from disk.
										FindSpecifiedNode(sClipPaths[i]).Remove();
										if(this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length - 1]))
										{
											FindSpecifiedNode(this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1]).Remove();
										}
										this.CreateNodeStructure(ndTemp, this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length - 1]);
										this.tvFileView.SelectedNode.Nodes.Add(ndTemp);
										Clipboard.Clear();
										if(Directory.Exists(sClipPaths[i]) && !this.bFileSkipped)
										{
											Directory.Delete(sClipPaths[i], true);
										}	
									}
								}
								
								break;
							
							
						case 2:
						
								// Copies leave the source and the clipboard alone, so the same
								// list can be pasted again. Files are copied over an existing name
								// after the prompt without adding a second node, and folders are
								// rebuilt from disk.
								if(nContainsPathResult == 0 || nContainsPathResult == 1)
								{
									if(IsFile(sClipPaths[i]))
									{
										if(this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length -1]))
										{
											this.CopyMoveFile(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true);
										}
										else
										{
											this.CopyMoveFile(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true);
											TreeNode ndAdd = new TreeNode(sPathsOne[sPathsOne.Length -1]);
											ndAdd.ImageIndex = IconHelper.GetImageIndex("." + sPathsTwo[sPathsTwo.Length -1]);
											ndAdd.SelectedImageIndex = ndAdd.ImageIndex;
											this.tvFileView.SelectedNode.Nodes.Add(ndAdd);
										}
									}
									else
									{
										this.CopyMoveFolder(sClipPaths[i], this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1], true);
										TreeNode ndAdd = new TreeNode(sPathsOne[sPathsOne.Length -1]);
										ndAdd.ImageIndex = 0;
										ndAdd.SelectedImageIndex = 0;
										if(this.NodeContainsPastePath(this.tvFileView.SelectedNode, sPathsOne[sPathsOne.Length -1]))
										{
											FindSpecifiedNode(this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1]).Remove();
										}
										this.CreateNodeStructure(ndAdd, this.tvFileView.SelectedNode.FullPath + "\\" + sPathsOne[sPathsOne.Length -1]);
										this.tvFileView.SelectedNode.Nodes.Add(ndAdd);
									}
								}
													
								break;
								
						default:
								break;
					}
				}
				
				//Clear out variables after we're done...
				if(this.nOperation == 1)
				{
					// Cleared here only if nOperation is still 1. After a Clipboard.Clear above,
					// SetClipboard has already reset these fields.
					this.bClipPaste = false;
					this.nOperation = 0;
					this.sCutCopy = null;
				}
            }
			else
			{
				// No paths means there is nothing to paste, so the clipboard state is reset.
				this.bClipPaste = false;
				this.nOperation = 0;
				this.sCutCopy = null;
			}
        }
		
		/// <summary>
		/// Copies (bCopy true) or moves one file to sDest, and returns whether it got there. An
		/// existing sDest is overwritten only after the user agrees: with File.Copy for a copy, or
		/// File.Replace for a move, which also removes the source. On UnauthorizedAccessException,
		/// the current user is granted full control of the source file and the operation is tried
		/// once more.
		/// </summary>
		private bool CopyMoveFile(string sSource, string sDest, bool bCopy)
		{
			if(File.Exists(sDest))
			{
				DialogResult drDialog = MessageBox.Show("A File With That Name Already Exists. Do You Want To Overwrite That File With This?", "File Already Exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if(drDialog == DialogResult.OK)
				{
					if(bCopy)
					{
						try
						{
							File.Copy(sSource, sDest, true);
							return true;
						}
						catch(IOException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
						catch(System.UnauthorizedAccessException)
						{
							// SetAccessRule replaces this user's existing Allow rules on the
							// source with a full control rule, and SetAccessControl writes it to
							// the file before the retry.
							string sUser = SystemInformation.UserName; 
							FileInfo fiFile = new FileInfo(sSource);
							FileSecurity fsSec = new FileSecurity(sSource, AccessControlSections.Access);
							fsSec.SetAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
							fiFile.SetAccessControl(fsSec);
							try
							{
								File.Copy(sSource, sDest, true);
								return true;
							}
							catch(System.UnauthorizedAccessException e)
							{
								MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return false;
							}
						}
					}
					else
					{
						try
						{
							File.Replace(sSource, sDest, null);
							return true;
						}
						catch(IOException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
						catch(System.UnauthorizedAccessException)
						{
							string sUser = SystemInformation.UserName; 
							FileInfo fiFile = new FileInfo(sSource);
							FileSecurity fsSec = new FileSecurity(sSource, AccessControlSections.Access);
							fsSec.SetAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
							fiFile.SetAccessControl(fsSec);
							try
							{
								File.Replace(sSource, sDest, null);
								return true;
							}
							catch(System.UnauthorizedAccessException e)
							{
								MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return false;
							}
						}
					}
				}
				else
				{
					// The overwrite was declined, so nothing on disk changed.
					return false;
				}
			}
			else
			{
				if(bCopy)
				{
					try
					{
						File.Copy(sSource, sDest);
					}
					catch(IOException e)
					{
						MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
					catch(System.UnauthorizedAccessException)
					{
						string sUser = SystemInformation.UserName; 
						FileInfo fiFile = new FileInfo(sSource);
						FileSecurity fsSec = new FileSecurity(sSource, AccessControlSections.Access);
						fsSec.SetAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
						fiFile.SetAccessControl(fsSec);
						try
						{
							File.Copy(sSource, sDest);
							return true;
						}
						catch(System.UnauthorizedAccessException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					}
				}
				else
				{
					try
					{
						File.Move(sSource, sDest);
					}
					catch(IOException e)
					{
						MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK , MessageBoxIcon.Error);
						return false;
					}
					catch(System.UnauthorizedAccessException)
					{
						string sUser = SystemInformation.UserName; 
						FileInfo fiFile = new FileInfo(sSource);
						FileSecurity fsSec = new FileSecurity(sSource, AccessControlSections.Access);
						fsSec.SetAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
						fiFile.SetAccessControl(fsSec);
						try
						{
							File.Move(sSource, sDest);
							return true;
						}
						catch(System.UnauthorizedAccessException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					}
				}
				// Reached after a copy or move to a free name that succeeded on the first try.
				return true;
			}
		}

		/// <summary>
		/// Path version used for clipboard and dropped items. A missing target is created with
		/// dsSecurity in copy mode and then filled. In move mode, Directory.Move takes the whole
		/// folder and the method returns. An existing target is merged into; in move mode the
		/// source keeps its files, and the caller deletes it afterwards.
		/// </summary>
		private void CopyMoveFolder(string sSource, string sDest, bool bCopy)
		{
			//If the new directory doesn't already exist, create it.
            if (!Directory.Exists(sDest))
            {
				if(bCopy)
				{
					try
					{
						Directory.CreateDirectory(sDest, dsSecurity);
					}
					catch(System.UnauthorizedAccessException)
					{
						// On UnauthorizedAccessException, the current user is granted full control
						// of the folder and creation is tried once more. A second refusal only
						// shows a message, and the method carries on.
						string sUser = SystemInformation.UserName; 
						DirectoryInfo diFolder = new DirectoryInfo(sDest);
						DirectorySecurity dsFolder = diFolder.GetAccessControl();
						dsFolder.AddAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
						diFolder.SetAccessControl(dsFolder);
						try
						{
							Directory.CreateDirectory(sDest, dsSecurity);
						}
						catch(System.UnauthorizedAccessException e)
						{
							MessageBox.Show("Can't Access File " + e.Message, "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				else
				{
					try
					{
						Directory.Move(sSource, sDest);
					}
					catch(System.UnauthorizedAccessException)
					{
						string sUser = SystemInformation.UserName; 
						DirectoryInfo diFolder = new DirectoryInfo(sSource);
						// This local dsSecurity hides the field of the same name inside this block
						// only.
						DirectorySecurity dsSecurity = diFolder.GetAccessControl();
						dsSecurity.AddAccessRule(new FileSystemAccessRule(sUser, FileSystemRights.FullControl, AccessControlType.Allow));
						diFolder.SetAccessControl(dsSecurity);
						try
						{
							Directory.Move(sSource, sDest);
						}
						catch(System.UnauthorizedAccessException e)
						{
							MessageBox.Show("Can't Access File " + e.Message , "Can't Access File", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					// The folder and everything in it have been moved, so there is nothing left to
					// merge.
					return;
				}
            }

            //Create the folder's complete directory structure (i.e. for all the nodes)
            if (this.HasSubDirectories(sSource))
            {
                //Call some recursive code
                CreateFileStructure(sSource, sDest, bCopy);
            }
            if (this.HasSubFiles(sSource))
            {
                BatchCopyFiles(sSource, sDest);
            }
		}
		
		//Recursive method to create tree structure of TreeViewOne in TreeViewTwo
        private void CreateNodeStructure(TreeNode ndNode, string sPath)
        {
            // Adds one node under ndNode for each subfolder (icon 0, filled recursively when the
            // subfolder is not empty), then one for each file (icon from its extension). Children
            // already under ndNode are not checked, so callers pass a fresh or cleared node. For
            // example, C:\Data\tex.png becomes a child node tex.png with the icon for .png.
            string[] strParts = null;
            string[] strDotParts = null;

            if (this.HasSubDirectories(sPath))
            {
                string[] sDir = Directory.GetDirectories(sPath);
                for (int i = 0; i < sDir.Length; i++)
                {
                    strParts = sDir[i].Split(cSlash);
                    TreeNode ndTempNode = new TreeNode(strParts[strParts.Length - 1]);

                    ndTempNode.ImageIndex = 0;
                    ndTempNode.SelectedImageIndex = ndTempNode.ImageIndex;

                    //Recursive calling bit...
                    if (this.HasSubDirectories(sDir[i]) || this.HasSubFiles(sDir[i]))
                    {
                        CreateNodeStructure(ndTempNode, sDir[i]);
                    }

                    //add the new child node recursively created
                    ndNode.Nodes.Add(ndTempNode);
                }
            }
            if (this.HasSubFiles(sPath))
            {
                string[] sFile = Directory.GetFiles(sPath);
                for (int i = 0; i < sFile.Length; i++)
                {
                    strParts = sFile[i].Split(cSlash);
                    strDotParts = sFile[i].Split(cDot);
                    TreeNode ndTempNode = new TreeNode(strParts[strParts.Length - 1]);

                    ndTempNode.ImageIndex = IconHelper.GetImageIndex("." + strDotParts[strDotParts.Length - 1]);
                    ndTempNode.SelectedImageIndex = ndTempNode.ImageIndex;

                    //add a new child file to the parent folder in the tree view
                    ndNode.Nodes.Add(ndTempNode);
                }
            }
        }
		
		//Internal method to check if the current 
		//query is valid for the file system
		private int ContainsPastePath(string sPath)
		{
            // Returns 1 and leaves the matching node in ndClipboard when every path segment after
            // the first two is found as a child, step by step down from the root. Returns 0 with
            // ndClipboard null when a segment is missing or the path lies elsewhere. For the root
            // path itself, nOperation decides the result.
            string[] sPaths = sPath.Split(cSlash);
            string[] sSelectedNode = this.tvFileView.Nodes[0].FullPath.Split(cSlash);
            // Compares only the first two separator-separated segments (drive and first folder)
            // with the root node's path, so any path under the root's top folder counts as "inside
            // the tree"; a root path with fewer than two segments would make sPaths[1] or
            // sSelectedNode[1] throw.
            bool bSamePath = sPaths[0] == sSelectedNode[0] && sPaths[1] == sSelectedNode[1];
            // Only paths under the root's first two segments are looked up in the tree.
            if(bSamePath)
            {
				// A path with exactly two segments is the root folder. A cut of it is refused with
				// a message and returns 2, a copy returns 1 with the root node, and anything else
				// returns 2.
				if (sPaths.Length == 2)
				{
					switch (this.nOperation)
					{
						case 1:
							MessageBox.Show("Cannot Move Root File!", "Root File Modification", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return 2;
						case 2:
							this.ndClipboard = this.tvFileView.Nodes[0];
							return 1;
						default:
							return 2;
					}
				}
				else
				{
	                this.ndClipboard = this.tvFileView.Nodes[0];
                	// For example, with root C:\Data and path C:\Data\a\b.txt: at i=2 the walk
                	// finds a, and at i=3 it finds b.txt. That is the last segment, so 1 is
                	// returned with the b.txt node.
                	int i = 2;
                	do
                	{
                		bool bFound = false;
                    	for (int k = 0; k < this.ndClipboard.Nodes.Count; k++)
                    	{
                        	if (this.ndClipboard.Nodes[k].Text == sPaths[i])
                        	{
                        		bFound = true;
                            	if (i == sPaths.Length - 1)
                            	{
                                	this.ndClipboard = this.ndClipboard.Nodes[k];
                                	return 1;
                            	}
                            	else
                            	{
                                	this.ndClipboard = this.ndClipboard.Nodes[k];
                                	i++;
                                	break;
                            	}
                        	}
                    	}
                    	// A segment with no matching child ends the walk, and the method returns
                    	// 0.
                    	if (!bFound)
                    	{
                    		break;
                    	}
               		} while (i != sPaths.Length);
                	this.ndClipboard = null;
                	return 0;
            	}
			}
			else
			{
				this.ndClipboard = null;
				return 0;
			}
		}

        //Internal method to retrieve the existing node specified by sPath
        private TreeNode FindSpecifiedNode(string sPath)
        {
            // Follows the path's segments after the first two, down from the root. A segment with
            // no matching child is skipped and the walk stays where it is, so the result is the
            // deepest node matched, or the root if none matched.
            TreeNode ndNode = this.tvFileView.Nodes[0];
            string[] sPaths = sPath.Split(cSlash);
            for (int i = 2; i < sPaths.Length; i++)
            {
                for (int j = 0; j < ndNode.Nodes.Count; j++)
                {
                    if (sPaths[i] == ndNode.Nodes[j].Text)
                    {
                        ndNode = ndNode.Nodes[j];
                        break;
                    }
                }
            }
            return ndNode;
        }
		
		//Internal method to tell whether or not a node is in the current node's
		//path
		private bool NodeContainsPastePath(TreeNode ndNode, string sPath)
		{
            // Like NodeContainsText, but takes a name: true when a direct child of ndNode has
            // exactly that text.
            for (int i = 0; i < ndNode.Nodes.Count; i++)
            {
                if (ndNode.Nodes[i].Text == sPath)
                {
                    return true;
                }
            }
            return false;
		}
		
		//Internal method to check whether or not a node is a file
		private bool IsFile(string sPath)
		{
			//Attempt to find a file extension...
			string [] sPathOne = sPath.Split(cSlash);
			// Decides by the name alone. The last path segment counts as a file when it contains a
			// dot, so b.txt gives true and maps gives false, whatever is actually on disk.
			string [] sPathTwo = sPathOne[sPathOne.Length - 1].Split(cDot);
			if(sPathTwo.Length > 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// True when every path is an existing directory. An empty array also gives true.
		/// </summary>
		private bool ValidPaths(string [] sPaths)
		{
			for(int i = 0; i < sPaths.Length; i++)
			{
				if(!Directory.Exists(sPaths[i]))
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// True when any two different positions hold equal strings, compared case-sensitively.
		/// Each pair is checked in both orders.
		/// </summary>
		private bool DuplicatePaths(string [] sPaths)
		{
			for(int i = 0; i < sPaths.Length; i++)
			{
				for(int j = 0; j < sPaths.Length; j++)
				{
					if((i != j) && sPaths[i] == sPaths[j])
					{
						return true;
					}
				}
			}
			
			return false;
		}

		//Overriddent function to listen for clipboard events
		protected override void WndProc(ref Message m)
		{
			// Keeps this window in the clipboard viewer chain. WM_DRAWCLIPBOARD refreshes the
			// clipboard paste state and is then passed to the next viewer, so the rest of the
			// chain still hears of the change.
			switch(m.Msg)
			{
				case WM_DRAWCLIPBOARD:
					this.SetClipboard();
					SendMessage(pClipboardViewer, m.Msg, m.WParam, m.LParam);
					break;
				case WM_CHANGECBCHAIN:
					// WParam is the window leaving the chain and LParam is the window after it. If
					// the leaving window is our next viewer, LParam takes its place; otherwise the
					// message is forwarded down the chain.
					if (m.WParam == pClipboardViewer)
					{
						pClipboardViewer = m.LParam;
					}
					else
					{
						SendMessage(pClipboardViewer, m.Msg, m.WParam, m.LParam);
					}
					break;
				default:
					// All other messages keep the normal control handling.
					base.WndProc(ref m);
					break;
			}
		}
		#endregion

		#region Helper Enumeration

		//Simple Enumeration to maintain
		//the current state of the TreeView
		//control
		private enum States : int
		{
			/// <summary>
			/// Idle is 0, the default. Move and Copy are set only by ManagerItemDrag, and the key
			/// handlers read them only as not Idle.
			/// </summary>
			Idle = 0,
			Move,
			Copy
		}

		#endregion
	}
}
