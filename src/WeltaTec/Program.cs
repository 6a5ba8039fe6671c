/*
 * Starts the program. The codes passed on the command line are added to table gp, and the main
 * form is built with a picture box docked on top and a Canvas below it, holding one gpitem per
 * code in gp. CreateMainForm builds the form without running it, which lets the tests create and
 * inspect the same form. It writes the new codes before reading gp back, so they appear in the
 * same start.
 */
namespace WeltaTec
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using StockQuotes;

    /// <summary>
    /// Adds the codes given on the command line to table gp, then shows one row per code of gp on
    /// a Canvas, under a picture box that opens the icon chooser.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(CreateMainForm(args));
        }

        internal static Form CreateMainForm(string[] codes)
        {
            GateLock gateLock = new GateLock();
            foreach (string code in codes)
            {
                // Because gpcode is gp's primary key, insert or ignore skips codes already stored,
                // so a code repeated on the command line or across starts adds no second row.
                gateLock.set("insert or ignore into gp (gpcode) values (@p0)", code);
            }
            Form form = new Form();
            Canvas canvas = new Canvas();
            canvas.Dock = DockStyle.Fill;
            form.Controls.Add(canvas);
            PictureBox icon = new PictureBox();
            icon.Dock = DockStyle.Top;
            icon.Height = 32;
            icon.SizeMode = PictureBoxSizeMode.Zoom;
            icon.Cursor = Cursors.Hand;
            icon.Click += delegate
            {
                using (changeIcon dialog = new changeIcon())
                {
                    dialog.ShowDialog(form);
                    // An empty selpicname leaves the current icon as it is; the tests see that
                    // value after the dialog is left without confirming.
                    if (dialog.selpicname != "")
                    {
                        // The old image is disposed before the new one replaces it, so repeated
                        // choices don't keep earlier images and their files open.
                        if (icon.Image != null)
                        {
                            icon.Image.Dispose();
                        }
                        icon.Image = Image.FromFile(Path.Combine(AppPaths.StartupPath + StringTable.Get(1078), dialog.selpicname));
                    }
                }
            };
            form.Controls.Add(icon);
            // Ordering by rowid keeps insertion order, so rows show codes in the order they were
            // first added. With Height 40, for example, row 2 sits at Top 80.
            DataTable gp = gateLock.get("select gpcode from gp order by rowid");
            for (int i = 0; i < gp.Rows.Count; i++)
            {
                gpitem item = new gpitem();
                item.inpgpcode = gp.Rows[i]["gpcode"].ToString();
                item.gpindex = i;
                item.Top = i * item.Height;
                // This handler only takes the row off the canvas; the code's removal from gp does
                // not happen here.
                item.itemdel += delegate(gpitem gg) { canvas.Controls.Remove(gg); };
                canvas.Controls.Add(item);
                item.LoadQuote();
                item.start();
            }
            return form;
        }
    }
}
