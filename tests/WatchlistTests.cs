/*
 * Drives the program through its own classes: the main form over a cleared gp, gpitem rows,
 * QuoteClient logging, dragging on a Canvas and the changeIcon dialog. Protected event handlers
 * are invoked through reflection in place of real mouse and click input. All tests share gp.db,
 * the log folder and the picture folder under the output folder, so each form test empties gp
 * first.
 */
namespace WeltaTec.Tests
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using StockQuotes;
    using Xunit;

    /// <summary>
    /// The program's jobs through its own classes; they share the database and the display, so
    /// they run one at a time.
    /// </summary>
    public class WatchlistTests
    {
        private static void Raise(Control control, string method, EventArgs e)
        {
            // Finds a non-public instance method taking exactly e's runtime type, such as
            // OnMouseDown(MouseEventArgs); a wrong name makes GetMethod return null, and Invoke
            // then throws.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        private static Form StartWith(params string[] codes)
        {
            // Without this, codes left by earlier tests would add rows and break the expected
            // lists.
            new GateLock().set("delete from gp");
            Form form = Program.CreateMainForm(codes);
            // Showing the form creates the handles; Visible reads false for controls on a form
            // that isn't shown.
            form.Show();
            return form;
        }

        private static gpitem[] Rows(Form form)
        {
            // Single throws if the form holds no Canvas or more than one.
            return form.Controls.OfType<Canvas>().Single().Controls.OfType<gpitem>().ToArray();
        }

        [Fact]
        public void StartShowsOneRowPerCodeOfGp()
        {
            using (Form form = StartWith("sh600000", "sz000001"))
            {
                gpitem[] rows = Rows(form);
                Assert.Equal(new[] { "sh600000", "sz000001" }, rows.Select(r => r.Controls["label2"].Text));
                // gpindex follows gp's order, so index 0 is sh600000.
                Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.gpindex));
                // Rows must not overlap, since Program places row i at i times its height.
                Assert.True(rows[1].Top >= rows[0].Bottom);
            }
        }

        [Fact]
        public void DeleteRemovesTheCodeFromGpAndTheRowFromTheCanvas()
        {
            using (Form form = StartWith("sh600000", "sz000001"))
            {
                gpitem row = Rows(form)[0];
                // Clicking label1 deletes the row: it is hidden, dropped from the canvas through
                // itemdel, and its code is removed from gp.
                Raise(row.Controls["label1"], "OnClick", EventArgs.Empty);
                Assert.False(row.Visible);
                Assert.Equal(new[] { "sz000001" }, Rows(form).Select(r => r.inpgpcode));
                Assert.Equal(new object[] { "sz000001" }, new GateLock().get("select gpcode from gp").Rows.Cast<DataRow>().Select(r => r[0]));
            }
        }

        [Fact]
        public void SetValuesShowsTheQuoteColouredByItsChange()
        {
            gpitem row = new gpitem();
            // The change sets the colour: positive red, negative green, zero black.
            row.SetValues("First", "10.50", "5.00%");
            Assert.Equal("10.50", row.Controls["label6"].Text);
            Assert.Equal("5.00%", row.Controls["label7"].Text);
            Assert.Equal(Color.Red, row.Controls["label7"].ForeColor);
            row.SetValues("Second", "9.80", "-2.00%");
            // label5 keeps the first name passed; a later call with another name leaves it.
            Assert.Equal("First", row.Controls["label5"].Text);
            Assert.Equal(Color.Green, row.Controls["label6"].ForeColor);
            row.SetValues("Second", "10.00", "0.00%");
            Assert.Equal(Color.Black, row.Controls["label7"].ForeColor);
        }

        [Fact]
        public void RefreshQuoteOnAnEmptyCodeWritesToTheLog()
        {
            // The log file is deleted first (File.Delete ignores a missing file), so the check
            // sees only this call's lines.
            string log = Path.Combine(AppPaths.StartupPath, "log", StringTable.Get(5596));
            File.Delete(log);
            // An empty code should fail inside RefreshQuote and be logged instead of thrown.
            new QuoteClient("").RefreshQuote();
            Assert.Contains(StringTable.Get(5581), File.ReadAllText(log));
        }

        [Fact]
        public void DraggingARowMovesItWithTheFrameAndDropsItInsideTheOrigin()
        {
            using (Form form = new Form())
            {
                Canvas canvas = new Canvas();
                canvas.Dock = DockStyle.Fill;
                form.Controls.Add(canvas);
                gpitem row = new gpitem();
                row.Location = new Point(20, 30);
                canvas.Controls.Add(row);
                form.Show();
                Control frame = canvas.Controls.OfType<SelectionOverlay>().Single();

                Raise(row, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                Assert.True(row.IsDesignerSelected);
                Raise(row, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 14, 8, 0));
                // Pressing at (10,5) and moving to (14,8) shifts the row by (4,3), from (20,30) to
                // (24,33).
                Assert.Equal(new Point(24, 33), row.Location);
                // The frame hides during the drag and returns on release, inflated 3 pixels per
                // side, so it contains the row without matching it.
                Assert.False(frame.Visible);
                Raise(row, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 14, 8, 0));
                Assert.True(frame.Visible);
                Assert.True(frame.Bounds.Contains(row.Bounds) && frame.Bounds != row.Bounds);

                Raise(row, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                // A move of (-50,-55) would put the row at (-26,-22); after release it ends at
                // (0,0).
                Raise(row, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, -40, -50, 0));
                Raise(row, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, -40, -50, 0));
                Assert.Equal(new Point(0, 0), row.Location);
            }
        }

        [Fact]
        public void ChangeIconKeepsTheConfirmedPictureOnly()
        {
            string folder = AppPaths.StartupPath + StringTable.Get(1078);
            // Only .png names are listed, so the notes.txt written next must not become a picture.
            string[] files = Directory.GetFiles(folder, "*.png").Select(Path.GetFileName).ToArray();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
            using (changeIcon dialog = new changeIcon())
            {
                dialog.Show();
                PictureBox[] pictures = dialog.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<PictureBox>().ToArray();
                // The folder must hold exactly three .png files.
                Assert.Equal(3, pictures.Length);
                Assert.Equal(files.Length, pictures.Length);
                // Pressing the second picture selects it; the confirming button then sets
                // selpicname to that picture's Tag, one of the listed file names.
                Raise(pictures[1], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                ((Button)dialog.Controls[StringTable.Get(663)]).PerformClick();
                Assert.Equal(pictures[1].Tag, dialog.selpicname);
                Assert.Contains(dialog.selpicname, files);
            }
            using (changeIcon dialog = new changeIcon())
            {
                dialog.Show();
                // Even after a picture was pressed, this other button leaves selpicname empty.
                Raise(dialog.Controls.OfType<FlowLayoutPanel>().Single().Controls[0], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                ((Button)dialog.Controls[StringTable.Get(683)]).PerformClick();
                Assert.Equal("", dialog.selpicname);
            }
            // Removes the extra file so later runs find the folder as before.
            File.Delete(Path.Combine(folder, "notes.txt"));
        }
    }
}
