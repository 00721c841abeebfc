/*
 * Opens Form1 on a small C:\Test and checks the startup view: a single expanded root labeled with
 * the path, folders listed before files, and image indices that differ by folder and file type.
 */
using System.Linq;
using Xunit;

namespace FileManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void Form1ShowsTheFoldersBeforeTheFilesWithTheirIcons()
        {
            using (var tree = new TestTree("Pictures/Inner/deep.txt", "Pictures/photo.png", "notes.txt", "README", "model.obj"))
            {
                var root = tree.Tree.Nodes.Cast<System.Windows.Forms.TreeNode>().Single();
                Assert.Equal("C:\\Test", root.Text);
                Assert.True(root.IsExpanded);
                Assert.Equal("Pictures", root.Nodes[0].Text);
                // Skip(1) drops Pictures, the only folder, and the remaining files are sorted
                // first because their order among themselves is not checked.
                Assert.Equal(new[] { "README", "model.obj", "notes.txt" }, TestTree.Texts(root).Skip(1).OrderBy(text => text, System.StringComparer.Ordinal));
                Assert.Equal(new[] { "Inner", "photo.png" }, TestTree.Texts(tree.Node("Pictures")));
                Assert.Equal(new[] { "deep.txt" }, TestTree.Texts(tree.Node("Pictures/Inner")));
                Assert.Equal(0, tree.Node("Pictures").ImageIndex);
                Assert.Equal(0, tree.Node("Pictures/Inner").ImageIndex);
                Assert.Equal(8, tree.Node("Pictures/photo.png").ImageIndex);
                Assert.Equal(17, tree.Node("notes.txt").SelectedImageIndex);
                Assert.Equal(16, tree.Node("README").ImageIndex);
                Assert.Equal(16, tree.Node("model.obj").ImageIndex);
            }
        }
    }
}
