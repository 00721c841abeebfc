/*
 * Drives Form1's file browser through TestTree, which builds a fresh C:\Test on disk for each
 * test. TestTree clicks context-menu items, presses keys, edits labels, drags and drops, and
 * answers message boxes from a queue that Answer fills. Each test then checks both sides: the disk
 * through Disk paths, and the tree through Node lookups that return null for a missing node.
 * TestTree writes each file's own entry path as its text, so reading a file back shows which
 * original it came from. Messages records the boxes shown, so counting them shows when the control
 * asks and when it stays silent.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FileManager.Tests
{
    public class FileBrowserControlTests
    {
        [Fact]
        public void CreateFolderNumbersEachNewFolder()
        {
            using (var tree = new TestTree("Docs/"))
            {
                // Three creations in the same folder show the naming rule: the first new folder
                // has no number, and each later one takes the next number in parentheses.
                tree.Click(tree.Node("Docs"), "Folder");
                tree.Click(tree.Node("Docs"), "Folder");
                tree.Click(tree.Node("Docs"), "Folder");
                Assert.Equal(new[] { "NewFolder", "NewFolder(1)", "NewFolder(2)" }, TestTree.Texts(tree.Node("Docs")));
                Assert.True(Directory.Exists(tree.Disk("Docs/NewFolder(2)")));
                // Index 0 is also what StartTests expects for folders read from disk, so a created
                // folder looks like any other folder.
                Assert.Equal(0, tree.Node("Docs/NewFolder(1)").ImageIndex);
            }
        }

        [Fact]
        public void DeleteAsksThenRemovesFromDiskAndTree()
        {
            using (var tree = new TestTree("Docs/a.txt", "Docs/Inner/b.txt", "Music/Sub/d.txt", "keep.txt"))
            {
                // The answer is queued before the click because the confirmation box opens during
                // the click, and TestTree's timer answers it while it is open.
                tree.Answer(DialogResult.OK);
                tree.Click(tree.Node("Docs/a.txt"), "Delete");
                Assert.False(File.Exists(tree.Disk("Docs/a.txt")));
                Assert.Null(tree.Node("Docs/a.txt"));

                tree.Answer(DialogResult.Cancel);
                tree.Tree.SelectedNode = tree.Node("keep.txt");
                // Here Delete arrives as a key press on the selected node instead of through the
                // menu; the Cancel answer must leave both the file and the node alone.
                tree.Key(Keys.Delete);
                Assert.True(File.Exists(tree.Disk("keep.txt")));
                Assert.NotNull(tree.Node("keep.txt"));

                tree.Answer(DialogResult.OK);
                tree.Tree.SelectedNode = tree.Node("Docs");
                // Deleting a folder removes everything below it, including Inner/b.txt.
                tree.Key(Keys.Delete);
                Assert.False(Directory.Exists(tree.Disk("Docs")));
                Assert.Null(tree.Node("Docs"));
                // Three boxes so far, one per deletion: a.txt (OK), keep.txt (Cancel) and Docs
                // (OK). Only the first box's text is checked word for word.
                Assert.Equal(new[] { "Delete: Are You Sure You Want To Delete The Selected Item?" }, tree.Messages.GetRange(0, 1).ToArray());
                Assert.Equal(3, tree.Messages.Count);

                tree.Answer(DialogResult.OK);
                // Music is cut before it is deleted. Afterwards the root no longer offers Paste
                // (index 3 of Offers), so the deleted cut cannot be pasted.
                tree.Click(tree.Node("Music"), "Cut");
                tree.Tree.SelectedNode = tree.Node("Music");
                tree.Key(Keys.Delete);
                Assert.False(Directory.Exists(tree.Disk("Music")));
                Assert.Null(tree.Node("Music"));
                Assert.Equal(4, tree.Messages.Count);
                Assert.False(tree.Offers(tree.Tree.Nodes[0])[3]);

                // Deleting the root shows no box, since the count stays at 4, and C:\Test stays on
                // disk.
                tree.Tree.SelectedNode = tree.Tree.Nodes[0];
                tree.Key(Keys.Delete);
                Assert.Equal(4, tree.Messages.Count);
                Assert.True(Directory.Exists(tree.Root));
            }
        }

        [Fact]
        public void RenameKeepsTheExtensionAndAsksForANewOne()
        {
            using (var tree = new TestTree("Docs/a.txt", "Photos/"))
            {
                tree.Rename(tree.Node("Docs/a.txt"), "b");
                Assert.True(File.Exists(tree.Disk("Docs/b.txt")));
                Assert.False(File.Exists(tree.Disk("Docs/a.txt")));
                Assert.Equal(new[] { "b.txt" }, TestTree.Texts(tree.Node("Docs")));

                tree.Answer(DialogResult.OK);
                // Changing the extension triggers a question. The queued OK lets the rename
                // proceed, and the node takes index 8, the same index photo.png has in StartTests.
                tree.Rename(tree.Node("Docs/b.txt"), "c.png");
                Assert.Equal(new[] { "File Type Change: Are You Sure You Want To Change The File Type?" }, tree.Messages.ToArray());
                Assert.True(File.Exists(tree.Disk("Docs/c.png")));
                Assert.Equal(8, tree.Node("Docs/c.png").ImageIndex);
                // Here the extension stays png, so no second box appears.
                tree.Rename(tree.Node("Docs/c.png"), "d.png");
                Assert.True(File.Exists(tree.Disk("Docs/d.png")));
                Assert.Equal(new[] { "d.png" }, TestTree.Texts(tree.Node("Docs")));

                tree.Rename(tree.Node("Photos"), "Pictures");
                Assert.True(Directory.Exists(tree.Disk("Pictures")));
                Assert.NotNull(tree.Node("Pictures"));
                Assert.Null(tree.Node("Photos"));
            }
        }

        [Fact]
        public void RenameRefusesBadNamesAndAsksBeforeOverwriting()
        {
            using (var tree = new TestTree("a.txt", "c.txt", "Docs/"))
            {
                // No answers are queued, so TestTree cancels each box. All three names are
                // refused, and both entries stay on disk under their old names.
                tree.Rename(tree.Node("a.txt"), "");
                tree.Rename(tree.Node("a.txt"), "a?b.txt");
                tree.Rename(tree.Node("Docs"), "Docs.");
                Assert.Equal(new[] { "Invalid File Name: File Name Cannot Be Blank", "Invalid File Name: Name Can Not Contain / \\ * ? \" < > |", "Invalid Folder Name: Last Character Of Folder Name Cannot Be '.' " }, tree.Messages.ToArray());
                Assert.True(File.Exists(tree.Disk("a.txt")) && Directory.Exists(tree.Disk("Docs")));

                tree.Messages.Clear();
                tree.Answer(DialogResult.OK);
                // Renaming onto c.txt asks whether to overwrite. With OK, c.txt now holds the text
                // "a.txt", a.txt is gone, and the root shows Docs before c.txt.
                tree.Rename(tree.Node("a.txt"), "c.txt");
                Assert.Equal(new[] { "File Already Exists: A File With That Name Already Exists. Do You Want To Overwrite That File With This?" }, tree.Messages.ToArray());
                Assert.False(File.Exists(tree.Disk("a.txt")));
                Assert.Equal("a.txt", File.ReadAllText(tree.Disk("c.txt")));
                Assert.Equal(new[] { "Docs", "c.txt" }, TestTree.Texts(tree.Tree.Nodes[0]));
            }
        }

        [Fact]
        public void RenameOntoAnExistingFileWithAnotherOrNoExtension()
        {
            using (var tree = new TestTree("a.txt", "b.txt", "c.png", "Docs/e.txt"))
            {
                // "b" keeps the .txt extension, so it collides with b.txt, and the Cancel answer
                // refuses the overwrite.
                tree.Answer(DialogResult.Cancel);
                tree.Rename(tree.Node("a.txt"), "b");
                // The label edit is ended by hand as cancelled, and Pump lets the control settle,
                // so a.txt remains both a file and a node.
                tree.Node("a.txt").EndEdit(true);
                TestTree.Pump();
                Assert.True(File.Exists(tree.Disk("a.txt")));
                // The root's children are sorted before comparing because their order is not what
                // this step checks.
                Assert.Equal(new[] { "Docs", "a.txt", "b.txt", "c.png" }, TestTree.Texts(tree.Tree.Nodes[0]).OrderBy(text => text, System.StringComparer.Ordinal));

                tree.Answer(DialogResult.OK);
                tree.Rename(tree.Node("a.txt"), "b");
                // Two answers are needed for one rename: one covers the type change from .txt to
                // .png, the other the overwrite of c.png.
                tree.Answer(DialogResult.OK, DialogResult.OK);
                tree.Rename(tree.Node("b.txt"), "c.png");
                // Trace: the cancelled rename, the accepted rename onto b.txt, and this rename
                // each raise an overwrite box, giving three; the type-change box makes four in
                // total.
                Assert.Equal(3, tree.Messages.Count(message => message.StartsWith("File Already Exists")));
                Assert.Equal(4, tree.Messages.Count);
                // c.png ends up holding the text first written to a.txt, because that file went
                // from a.txt to b.txt to c.png.
                Assert.Equal("a.txt", File.ReadAllText(tree.Disk("c.png")));
                Assert.Equal(new[] { "Docs", "c.png" }, TestTree.Texts(tree.Tree.Nodes[0]));
                Assert.Equal(8, tree.Node("c.png").ImageIndex);

                // Another program has written Docs/f.png since the tree was filled.
                File.WriteAllText(tree.Disk("Docs/f.png"), "f");
                tree.Answer(DialogResult.OK, DialogResult.OK);
                tree.Rename(tree.Node("Docs/e.txt"), "f.png");
                // f.png now holds e.txt's text, so the rename replaced a file that the tree never
                // listed.
                Assert.Equal("Docs/e.txt", File.ReadAllText(tree.Disk("Docs/f.png")));
                Assert.Equal(new[] { "Docs", "c.png" }, TestTree.Texts(tree.Tree.Nodes[0]));
            }
        }

        [Fact]
        public void CutThenPasteMovesAndMarksOnlyTheLastCut()
        {
            using (var tree = new TestTree("a.txt", "Docs/Inner/b.txt", "Target/"))
            {
                // A cut file takes index 34 immediately.
                tree.Click(tree.Node("a.txt"), "Cut");
                Assert.Equal(34, tree.Node("a.txt").ImageIndex);
                // Cutting Docs returns a.txt to 17 (the index notes.txt shows in StartTests) and
                // gives Docs 18, so only the latest cut keeps the changed image.
                tree.Click(tree.Node("Docs"), "Cut");
                Assert.Equal(17, tree.Node("a.txt").ImageIndex);
                Assert.Equal(18, tree.Node("Docs").ImageIndex);
                // Paste moves the folder with everything under it, and the moved folder shows the
                // ordinary folder index 0 again.
                tree.Click(tree.Node("Target"), "Paste");
                Assert.True(File.Exists(tree.Disk("Target/Docs/Inner/b.txt")));
                Assert.False(Directory.Exists(tree.Disk("Docs")));
                Assert.Null(tree.Node("Docs"));
                Assert.Equal(0, tree.Node("Target/Docs").ImageIndex);
                Assert.NotNull(tree.Node("Target/Docs/Inner/b.txt"));

                tree.Click(tree.Node("a.txt"), "Cut");
                tree.Click(tree.Node("Target"), "Paste");
                Assert.True(File.Exists(tree.Disk("Target/a.txt")));
                Assert.False(File.Exists(tree.Disk("a.txt")));
                // A file moved by Paste also returns to 17, and moving onto free names shows no
                // box at all.
                Assert.Equal(17, tree.Node("Target/a.txt").ImageIndex);
                Assert.Equal(new[] { "Target" }, TestTree.Texts(tree.Tree.Nodes[0]));
                Assert.Empty(tree.Messages);

                // Pasting Target into its own child Docs must leave everything in place; the file
                // and its node under Target/Docs are still there.
                tree.Click(tree.Node("Target"), "Cut");
                tree.Click(tree.Node("Target/Docs"), "Paste");
                Assert.True(File.Exists(tree.Disk("Target/Docs/Inner/b.txt")));
                Assert.NotNull(tree.Node("Target/Docs/Inner/b.txt"));
            }
        }

        [Fact]
        public void PasteOfACutOntoTheSameNameAsksForAFileAndMergesAFolder()
        {
            using (var tree = new TestTree("a.txt", "Target/a.txt", "Docs/Inner/b.txt", "Docs/c.txt", "Target/Docs/old.txt", "More/Pics/x.png", "More/Pics/Sub/s.txt", "More/To/Pics/x.png"))
            {
                // Cancelling the overwrite leaves both files as they were: Target/a.txt keeps its
                // own text, and the a.txt node stays in the root.
                tree.Answer(DialogResult.Cancel);
                tree.Click(tree.Node("a.txt"), "Cut");
                tree.Click(tree.Node("Target"), "Paste");
                Assert.Equal("Target/a.txt", File.ReadAllText(tree.Disk("Target/a.txt")));
                Assert.NotNull(tree.Node("a.txt"));

                // The same paste is repeated with OK. Messages reaches 2, one box per attempt, and
                // a.txt's text replaces Target/a.txt's text.
                tree.Answer(DialogResult.OK);
                tree.Click(tree.Node("a.txt"), "Cut");
                tree.Click(tree.Node("Target"), "Paste");
                Assert.Equal(2, tree.Messages.Count);
                Assert.Equal("a.txt", File.ReadAllText(tree.Disk("Target/a.txt")));
                Assert.False(File.Exists(tree.Disk("a.txt")));
                Assert.Null(tree.Node("a.txt"));

                // Pasting a cut folder onto a folder of the same name merges the two without a
                // box, as the count staying at 2 shows; old.txt survives beside the moved files.
                tree.Click(tree.Node("Docs"), "Cut");
                tree.Click(tree.Node("Target"), "Paste");
                Assert.True(File.Exists(tree.Disk("Target/Docs/Inner/b.txt")) && File.Exists(tree.Disk("Target/Docs/c.txt")) && File.Exists(tree.Disk("Target/Docs/old.txt")));
                Assert.False(Directory.Exists(tree.Disk("Docs")));
                Assert.Equal(new[] { "More", "Target" }, TestTree.Texts(tree.Tree.Nodes[0]).OrderBy(text => text, System.StringComparer.Ordinal));
                Assert.Equal(new[] { "Docs", "a.txt" }, TestTree.Texts(tree.Node("Target")));
                Assert.Equal(new[] { "Inner", "c.txt", "old.txt" }, TestTree.Texts(tree.Node("Target/Docs")).OrderBy(text => text, System.StringComparer.Ordinal));
                Assert.NotNull(tree.Node("Target/Docs/Inner/b.txt"));
                Assert.Equal(2, tree.Messages.Count);

                // A file that is not overwritten, or cannot be, stays in the source folder.
                tree.Answer(DialogResult.Cancel);
                // x.png clashes and its overwrite is cancelled, so it stays in More/Pics with its
                // first text. Sub has no clash and moves under More/To/Pics.
                tree.Click(tree.Node("More/Pics"), "Cut");
                tree.Click(tree.Node("More/To"), "Paste");
                Assert.Equal("More/Pics/x.png", File.ReadAllText(tree.Disk("More/Pics/x.png")));
                Assert.True(File.Exists(tree.Disk("More/To/Pics/Sub/s.txt")));
                Assert.Equal(new[] { "x.png" }, TestTree.Texts(tree.Node("More/Pics")));
                Assert.NotNull(tree.Node("More/To/Pics/Sub/s.txt"));

                tree.Answer(DialogResult.OK);
                // The target x.png is held open with FileShare.None, so even with OK the overwrite
                // cannot happen. The source keeps its text, and the last box reports the
                // inaccessible file.
                using (new FileStream(tree.Disk("More/To/Pics/x.png"), FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    tree.Click(tree.Node("More/Pics"), "Cut");
                    tree.Click(tree.Node("More/To"), "Paste");
                }
                Assert.Equal("More/Pics/x.png", File.ReadAllText(tree.Disk("More/Pics/x.png")));
                Assert.StartsWith("Can't Access File: ", tree.Messages.Last());
            }
        }

        [Fact]
        public void CopyThenPasteCopiesAndMergesFolders()
        {
            using (var tree = new TestTree("a.txt", "Docs/Inner/b.txt", "Docs/c.txt", "Target/Docs/old.txt"))
            {
                // Copy leaves the sources in place, and pasting Docs onto Target's Docs merges the
                // two folders just as a cut does, without any box.
                tree.Click(tree.Node("a.txt"), "Copy");
                tree.Click(tree.Node("Target"), "Paste");
                tree.Click(tree.Node("Docs"), "Copy");
                tree.Click(tree.Node("Target"), "Paste");
                Assert.True(File.Exists(tree.Disk("a.txt")) && File.Exists(tree.Disk("Docs/Inner/b.txt")));
                Assert.Equal("a.txt", File.ReadAllText(tree.Disk("Target/a.txt")));
                Assert.True(File.Exists(tree.Disk("Target/Docs/Inner/b.txt")));
                Assert.True(File.Exists(tree.Disk("Target/Docs/c.txt")));
                Assert.True(File.Exists(tree.Disk("Target/Docs/old.txt")));
                Assert.Equal(new[] { "Docs", "a.txt" }, TestTree.Texts(tree.Node("Target")));
                Assert.Equal(new[] { "Inner", "c.txt", "old.txt" }, TestTree.Texts(tree.Node("Target/Docs")).OrderBy(text => text, System.StringComparer.Ordinal));
                Assert.NotNull(tree.Node("Target/Docs/Inner/b.txt"));
                Assert.Empty(tree.Messages);

                // Pasting a copy of a.txt into the folder that already holds it shows no box, so
                // the queued OK is never used and the file keeps its text.
                tree.Answer(DialogResult.OK);
                tree.Click(tree.Node("a.txt"), "Copy");
                tree.Click(tree.Tree.Nodes[0], "Paste");
                Assert.Equal("a.txt", File.ReadAllText(tree.Disk("a.txt")));
                Assert.Empty(tree.Messages);
            }
        }

        [Fact]
        public void DragMovesAndWithCtrlHeldCopies()
        {
            using (var tree = new TestTree("a.txt", "Docs/Inner/b.txt", "Target/"))
            {
                // Without Ctrl, a drag moves. Drag offers the control's CurrentEffect as the
                // allowed effect, and the sources disappear from disk and from the root.
                tree.Drag(tree.Node("a.txt"), tree.Node("Target"));
                tree.Drag(tree.Node("Docs"), tree.Node("Target"));
                Assert.True(File.Exists(tree.Disk("Target/a.txt")) && File.Exists(tree.Disk("Target/Docs/Inner/b.txt")));
                Assert.False(File.Exists(tree.Disk("a.txt")) || Directory.Exists(tree.Disk("Docs")));
                Assert.Equal(new[] { "Target" }, TestTree.Texts(tree.Tree.Nodes[0]));
                Assert.NotNull(tree.Node("Target/Docs/Inner/b.txt"));

                // HoldCtrl holds the real Ctrl key through xdotool until it is disposed. With Ctrl
                // held, these drags back to the root copy, so both copies exist afterwards.
                using (TestTree.HoldCtrl())
                {
                    tree.Drag(tree.Node("Target/a.txt"), tree.Tree.Nodes[0]);
                    tree.Drag(tree.Node("Target/Docs"), tree.Tree.Nodes[0]);
                }
                Assert.True(File.Exists(tree.Disk("Target/a.txt")) && File.Exists(tree.Disk("a.txt")));
                Assert.True(File.Exists(tree.Disk("Target/Docs/Inner/b.txt")) && File.Exists(tree.Disk("Docs/Inner/b.txt")));
                Assert.NotNull(tree.Node("Docs/Inner/b.txt"));
                Assert.NotNull(tree.Node("a.txt"));
            }
        }

        [Fact]
        public void DropFromAnotherProgramCopiesFilesAndFolders()
        {
            using (var tree = new TestTree("Target/"))
            {
                // Outside sits beside C:\Test, not below it, so its files play the part of another
                // program's files.
                string outside = Path.Combine(tree.Folder, "Outside");
                Directory.CreateDirectory(Path.Combine(outside, "Pack", "Inner"));
                File.WriteAllText(Path.Combine(outside, "pic.png"), "png");
                File.WriteAllText(Path.Combine(outside, "Pack", "Inner", "deep.txt"), "deep");
                var data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(outside, "pic.png"), Path.Combine(outside, "Pack") });
                tree.Drop(data, tree.Node("Target"));
                // A drop from outside copies, so the source file is still there.
                Assert.True(File.Exists(Path.Combine(outside, "pic.png")));
                Assert.Equal("png", File.ReadAllText(tree.Disk("Target/pic.png")));
                Assert.Equal("deep", File.ReadAllText(tree.Disk("Target/Pack/Inner/deep.txt")));
                Assert.Equal(8, tree.Node("Target/pic.png").ImageIndex);
                Assert.NotNull(tree.Node("Target/Pack/Inner/deep.txt"));
                // The new nodes follow the order of the dropped paths, with the file before the
                // folder, instead of folders first.
                Assert.Equal(new[] { "pic.png", "Pack" }, TestTree.Texts(tree.Node("Target")));

                // This is the tree's bottom-left client pixel, converted to screen coordinates as
                // DragEventArgs expects. The test expects no node there, so this drop must change
                // nothing.
                System.Drawing.Point empty = tree.Tree.PointToScreen(new System.Drawing.Point(1, tree.Tree.ClientSize.Height - 1));
                tree.Raise("OnDragDrop", new DragEventArgs(data, 0, empty.X, empty.Y, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(new[] { "Target" }, TestTree.Texts(tree.Tree.Nodes[0]));
            }
        }

        [Fact]
        public void PasteOfWhatAnotherProgramCutOrCopied()
        {
            using (var tree = new TestTree("Target/", "Copies/"))
            {
                string outside = Path.Combine(tree.Folder, "Outside");
                Directory.CreateDirectory(Path.Combine(outside, "Pack", "Inner"));
                File.WriteAllText(Path.Combine(outside, "notes.txt"), "notes");
                File.WriteAllText(Path.Combine(outside, "Pack", "Inner", "deep.txt"), "deep");
                string[] files = { Path.Combine(outside, "notes.txt"), Path.Combine(outside, "Pack") };

                // Effect 5 plays a copy from another program, so the sources stay after the paste.
                tree.ClipboardChanged(files, 5);
                tree.Click(tree.Node("Copies"), "Paste");
                Assert.True(File.Exists(files[0]) && Directory.Exists(files[1]));
                Assert.Equal("deep", File.ReadAllText(tree.Disk("Copies/Pack/Inner/deep.txt")));
                Assert.NotNull(tree.Node("Copies/Pack/Inner/deep.txt"));
                Assert.NotNull(tree.Node("Copies/notes.txt"));

                // Mono's tree lays its rows out wrongly once a node of a closed folder is replaced,
                // so Copies is open, as it is for a user who looks at what it holds.
                tree.Answer(DialogResult.Cancel, DialogResult.Cancel);
                tree.Node("Copies").Expand();
                // Effect 2 plays a cut. notes.txt and Pack/Inner/deep.txt both clash with what the
                // copy made, so two overwrite boxes appear, and both Cancel answers leave the
                // sources in place.
                tree.ClipboardChanged(files, 2);
                tree.Click(tree.Node("Copies"), "Paste");
                Assert.True(File.Exists(files[0]) && File.Exists(Path.Combine(files[1], "Inner", "deep.txt")));
                Assert.Equal(2, tree.Messages.Count);
                tree.Messages.Clear();

                // The same cut pasted into the empty Target moves everything, so nothing is left
                // in Outside.
                tree.ClipboardChanged(files, 2);
                tree.Click(tree.Node("Target"), "Paste");
                Assert.False(File.Exists(files[0]) || Directory.Exists(files[1]));
                Assert.Equal("notes", File.ReadAllText(tree.Disk("Target/notes.txt")));
                Assert.Equal("deep", File.ReadAllText(tree.Disk("Target/Pack/Inner/deep.txt")));
                Assert.Equal(new[] { "notes.txt", "Pack" }, TestTree.Texts(tree.Node("Target")));
                Assert.NotNull(tree.Node("Target/Pack/Inner/deep.txt"));
                // After another program's cut has been pasted, Paste (menu index 4) is disabled.
                Assert.False(tree.RightClick(tree.Node("Target")).Items[4].Enabled);
                Assert.Empty(tree.Messages);
            }
        }

        [Fact]
        public void TheMenuOffersOnlyWhatFits()
        {
            using (var tree = new TestTree("a.txt", "Docs/"))
            {
                // Offers lists Create, Cut, Copy, Paste, Delete, Rename in that order. The root
                // offers only Create, and a folder offers everything except Paste while nothing is
                // cut or copied.
                Assert.Equal(new[] { true, false, false, false, false, false }, tree.Offers(tree.Tree.Nodes[0]));
                Assert.Equal(new[] { false, true, true, false, true, true }, tree.Offers(tree.Node("a.txt")));
                Assert.Equal(new[] { true, true, true, false, true, true }, tree.Offers(tree.Node("Docs")));
                // After a copy, Paste is enabled for folders and the root, but a file still never
                // offers Create or Paste.
                tree.Click(tree.Node("a.txt"), "Copy");
                Assert.Equal(new[] { true, true, true, true, true, true }, tree.Offers(tree.Node("Docs")));
                Assert.Equal(new[] { true, false, false, true, false, false }, tree.Offers(tree.Tree.Nodes[0]));
                Assert.Equal(new[] { false, true, true, false, true, true }, tree.Offers(tree.Node("a.txt")));
            }
        }
    }
}
