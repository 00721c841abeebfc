using System;
using System.Windows.Forms;
using System.IO;
using System.Resources;
namespace FileBrowserDLL
{
	/// <summary>
	/// A FileBrowser class' instance will build a TreeView control with all directories and files.
	/// </summary>
	public class FileBrowser
	{
		public FileBrowser( string sRoot )
		{
			sRootDirectory = sRoot;
		}

		/// <summary>
		/// Enumerate TreeRoot Directory
		/// This function call only once.
		/// </summary>
		/// <param name="treeView">The root will build on the given TreeView control.</param>
		public bool CreateTreeRoot( TreeView treeView )
		{
			bool bResult = false;
			try
			{
				//Create Root Directory
				TreeNode rootNode		= new TreeNode();
				rootNode.Text			= sRootDirectory;
				rootNode.Tag			= "Root Directory";
				rootNode.ImageIndex		= 0;
				rootNode.SelectedImageIndex = 0;
				treeView.Nodes.Add( rootNode );
				bResult					= true;
			}
			catch (System.Exception)
			{
				bResult					= false;
			}
			return bResult;
		}
		/// <summary>
		/// Fills parentNode with its subfolders first, then its files, recursing into each
		/// subfolder that holds any entry. The node's FullPath is used as the disk path, so the
		/// root node's text must be a real directory path.
		/// </summary>
		public void EnumerateDirectory( TreeNode parentNode )
		{
			try
			{
				// FullPath joins node texts with the tree's PathSeparator, so this only works
				// while that separator is a backslash.
				DirectoryInfo diParent	= new DirectoryInfo( parentNode.FullPath + "\\");
				foreach( DirectoryInfo diChild in diParent.GetDirectories() )
				{
					TreeNode node		= new TreeNode();
					node.Text		= diChild.Name;
					node.ImageIndex = 0;
					node.SelectedImageIndex = 0;
					parentNode.Nodes.Add( node );
					// Both checks are made on the new node, which has already been added to the
					// parent, so its FullPath includes the parent's path; adding it after these
					// calls would give a path without the parent.
					if( HasSubDirectory( node ) || HasFiles( node ) )
					{
						EnumerateDirectory( node );
					}
				}
				// Files come after all folders, so within any node the folders always appear
				// before the files.
				foreach( FileInfo fileChild in diParent.GetFiles() )
				{
					TreeNode node		= new TreeNode();
					node.Text			= fileChild.Name;
					node.ImageIndex		= IconHelper.GetImageIndex( fileChild.Extension );
					node.SelectedImageIndex = node.ImageIndex;
					parentNode.Nodes.Add( node );
				}

			}
			catch (System.Exception e)
			{
				//just ignore all, the file/folders with Hidden file/folder, 
				//because access is denied for DirectoryInfo.
			}
		}
		/// <summary>
		/// Returns false, rather than throwing, when the folder cannot be listed.
		/// </summary>
		protected bool HasSubDirectory( TreeNode node )
		{
			try
			{
				string[] dirs			= Directory.GetDirectories( node.FullPath );
				if( dirs.Length > 0 )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch( System.Exception e )
			{
				return false;
			}
		}
		/// <summary>
		/// Returns true if the folder directly holds at least one file; it also returns false on
		/// any listing error.
		/// </summary>
		protected bool HasFiles( TreeNode node )
		{
			try
			{
				string[] files			= Directory.GetFiles( node.FullPath );
				if( files.Length > 0 )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch( System.Exception e )
			{
				return false;
			}
		}
		private string	sRootDirectory;
	}
}
