/*
 * A picker form that shows every image file in a folder under the startup path as a 30×30
 * thumbnail and lets the user choose one. Hovering paints a thumbnail red, and leaving clears it
 * unless it is the selected one, so the last clicked thumbnail stays red. button2 copies the
 * selected file name into selpicname before closing, while button1 closes without changing it, so
 * callers read selpicname after the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using StockQuotes;

namespace WeltaTec
{
    public class changeIcon : CCWin.SkinMain
    {
        /// <summary>
        /// File name (without its directory) of the chosen image; it stays empty unless button2 is
        /// clicked after a selection.
        /// </summary>
        public String selpicname="";

        #region 设计器变量

        private System.ComponentModel.IContainer components;
        private Button button1;
        private Button button2;
        private FlowLayoutPanel flowLayoutPanel1;
        private PictureBox picseled;
        #endregion
        public changeIcon()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Image.FromFile keeps each file open until its image is disposed, so every
                // thumbnail's image is released here.
                foreach (PictureBox TempP in this.flowLayoutPanel1.Controls)
                {
                    TempP.Image.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();

            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(171, 172);
            this.button1.Name = StringTable.Get(683);
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = StringTable.Get(678);
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(90, 172);
            this.button2.Name = StringTable.Get(663);
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = StringTable.Get(698);
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Location = new System.Drawing.Point(4, 4);
            this.flowLayoutPanel1.Name = StringTable.Get(6489);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(242, 162);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // changeIcon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(250, 200);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = StringTable.Get(6502);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = StringTable.Get(6502);
            this.Load += new System.EventHandler(this.changeIcon_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Every file in the folder is loaded as an image; a file that is not one is skipped.
        /// </summary>
        private void changeIcon_Load(object sender, EventArgs e)
        {
            DirectoryInfo TheFolder = new DirectoryInfo(AppPaths.StartupPath + StringTable.Get(1078));
            FileInfo[] fileArray = TheFolder.GetFiles();
            // 遍历文件夹
            foreach (FileInfo NextFile in fileArray)  //遍历文件
            {
                PictureBox TempP = new PictureBox();
                try
                {
                    TempP.Image = Image.FromFile(NextFile.FullName);
                }
                catch (OutOfMemoryException)
                {
                    continue;
                }
                TempP.SizeMode = PictureBoxSizeMode.Zoom;  //可使其自动缩应或拉伸背景图片
                TempP.Width = 30;
                TempP.Height = 30;
                TempP.Cursor = Cursors.Hand;
                TempP.BorderStyle = BorderStyle.FixedSingle;
                // The Tag holds only the file name, which button2 hands back through selpicname.
                TempP.Tag = NextFile.Name;
                TempP.Margin = new Padding(3,3,3,3);

                TempP.MouseEnter += TempP_MouseEnter;
                TempP.MouseLeave += TempP_MouseLeave;
                TempP.MouseDown += TempP_MouseDown;
                this.flowLayoutPanel1.Controls.Add(TempP);
            }
        }

        /// <summary>
        /// 点击事件
        /// </summary>

        void TempP_MouseDown(object sender, MouseEventArgs e)
        {

            // Clear the previous selection's highlight; the new one keeps the red set by
            // MouseEnter because MouseLeave skips the selected box.
            if (picseled != null)
            {
                picseled.BackColor = Color.Transparent;
            }

            PictureBox SelP = sender as PictureBox;
            picseled = SelP;
        }

        void TempP_MouseLeave(object sender, EventArgs e)
        {
            PictureBox SelP = sender as PictureBox;
            if (this.picseled != SelP)
                SelP.BackColor = Color.Transparent;
        }

        void TempP_MouseEnter(object sender, EventArgs e)
        {
            PictureBox SelP = sender as PictureBox;
            SelP.BackColor = Color.Red;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (picseled != null)
            {
                selpicname = picseled.Tag.ToString();
            }
            this.Close();
        }

        #endregion
    }
}
