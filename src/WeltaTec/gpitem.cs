/*
 * Shows one quote row (code, name, price and change) and keeps it refreshed in the background.
 * start builds a QuoteClient for the code in label2, runs its RefreshQuote on a new thread and
 * starts timer1. The client's QuoteReceived is passed to the UI thread and into SetValues. Each
 * tick stops the timer, picks a new interval and calls start again, so every refresh schedules the
 * next. inpgpcode must be set before Load, because LoadQuote copies it into label2, which start,
 * the delete link and the page links read.
 */
namespace WeltaTec
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using StockQuotes;

    public  class gpitem : UserControl
    {
        /// <summary>
        /// Compared in SetValues with the logger's day value to decide whether price and change are
        /// blanked.
        /// </summary>
        public int gpindex;
        private IContainer components;
        private Label label2;
        private Label label5;
        private Label label6;
        private Label label7;
        private LinkLabel label1;
        private System.Windows.Forms.Timer timer1;
        public string inpgpcode = "";
        /// <summary>
        /// Address prefix for the row's link; while empty, label5_Click opens the profile address
        /// instead.
        /// </summary>
        private string page = "";
        private Logger logger = new Logger();
        private Random rand = new Random();
        private bool IscanDel1 = true;
        public string RsName = "";
        public string rsprice = "";
        public string rsrate = "";

        /// <summary>
        /// Set by the Canvas selection frame while this row is its target.
        /// </summary>
        public bool IsDesignerSelected { get; set; }

        public gpitem()
        {
            this.InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
        }

        public event itemdeleted itemdel;

        public void LoadQuote()
        {
            this.label2.Text = this.inpgpcode;
            if (this.label2.Text != "")
            {
                // A non-empty code must have at least two characters for Substring(0, 2); codes
                // starting with SH in either case get the page address.
                if ((this.label2.Text.Substring(0, 2) == "SH") || (this.label2.Text.Substring(0, 2) == "sh"))
                {
                    this.page = "http://xueqiu.com/S/";
                }
            }
        }

        public void start()
        {
            QuoteClient client = new QuoteClient(this.label2.Text);
            client.QuoteReceived += new QuoteClient.QuoteHandler(this.client_QuoteReceived);
            // Each call makes a new client and a new thread and returns at once without waiting
            // for the quote.
            new Thread(new ThreadStart(client.RefreshQuote)).Start();
            this.timer1.Start();
        }

        private void client_QuoteReceived(string g, string p, string z)
        {
            // The client raises its event off the UI thread, so Invoke runs SetValues on the
            // thread owning the labels and blocks the caller until it finishes.
            base.Invoke(new SetValuesDelegate(this.SetValues), new object[] { g, p, z });
        }

        public bool IscanDel
        {
            get
            {
                return this.IscanDel1;
            }
            set
            {
                this.IscanDel1 = value;
            }
        }
        protected override void WndProc(ref Message m)
        {
        // Every message except 0x14 reaches the base handler; that one is dropped here.
        if (m.Msg!=0x14)
        {
            base.WndProc(ref m);
        }
        }

        private void gpitem_Load(object sender, EventArgs e)
        {
            this.DoubleBuffered = true;
            this.LoadQuote();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            GateLock gateLock = new GateLock();
            // Single quotes in the code are doubled before it goes into the statement, so O'X
            // becomes 'O''X'.
            gateLock.set("delete from gp where gpcode='" + this.label2.Text.Replace("'", "''") + "'");
            base.Visible = false;
            // itemdel is raised without a null check, so a handler must be subscribed before the
            // link can be clicked.
            this.itemdel(this);
        }

        private void label2_Click(object sender, EventArgs e)
        {
            this.label5_Click(null, null);
        }

        private void label5_Click(object sender, EventArgs e)
        {
            // Codes containing "AU" or "HK" switch this row to the page address permanently; a row
            // with a page address opens it followed by the code, the others open their profile.
            if (this.label2.Text.Contains("AU") || this.label2.Text.Contains("HK"))
            {
                this.page = "http://xueqiu.com/S/";
            }
            Process.Start((this.page != "") ? (this.page + this.label2.Text) : ("http://finance.sina.com.cn/money/globalindex/globaldetail/" + this.label2.Text + "/profile.shtml"));
        }

        public void SetValues(string gpn, string p, string zfp)
        {
            // label5 starts as "%" from the designer, so the first received name replaces it and
            // later names are ignored.
            if (this.label5.Text.Length < 2)
            {
                this.label5.Text = gpn;
            }
            // When the logger's hour equals its close hour and gpindex + 1 exceeds its day value,
            // price and change are blanked in black instead of shown.
            if ((this.logger.GetHour() == this.logger.GetCloseHour()) && (this.gpindex + 1 > this.logger.GetDay()))
            {
                this.label7.ForeColor = Color.Black;
                this.label6.ForeColor = Color.Black;
                this.label6.Text = "";
                this.label7.Text = "";
            }
            else
            {
                this.label6.Text = p;
                this.label7.Text = zfp;
                Color color = Color.Black;
                if (this.label7.Text.Contains("-"))
                {
                    color = Color.Green;
                }
                else
                {
                    if (!this.label7.Text.Contains("-"))
                    {
                        color = Color.Red;
                    }
                    if (this.label7.Text.Contains("+"))
                    {
                        color = Color.Red;
                    }
                    if (Convert.ToDouble(this.label7.Text.Replace("%", "")) == 0.0)
                    {
                        color = Color.Black;
                    }
                }
                this.label7.ForeColor = color;
                this.label6.ForeColor = color;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Next's upper bound is exclusive, so the interval is 2500 to 3999 ms normally and
            // 5000 to 9999 ms from 15:00 to 08:59 and during the 12 o'clock hour; the first tick
            // uses the timer's initial interval.
            this.timer1.Interval = this.rand.Next(2500, 4000);
            if (((DateTime.Now.Hour >= 15) || (DateTime.Now.Hour < 9)) || (DateTime.Now.Hour == 12))
            {
                this.timer1.Interval = this.rand.Next(5000, 10000);
            }
            // Stopping here and restarting in start makes the new interval count from this moment.
            this.timer1.Stop();
            this.start();
        }

        private void gpitem_MouseEnter(object sender, EventArgs e)
        {
            // Every label shares these handlers, so hovering anywhere in the row highlights it.
            this.BackColor = Color.AliceBlue;
        }

        private void gpitem_MouseLeave(object sender, EventArgs e)
        {
            this.BackColor = Color.Transparent;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the labels left to right at x 5, 47, 104, 158 and 209 in a 240 by 24 row; the
        /// timer is created with components, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.label2 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label1 = new LinkLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.label2.AutoSize = true;
            this.label2.Cursor = Cursors.Hand;
            this.label2.Location = new Point(5, 5);
            this.label2.Margin = new Padding(5);
            this.label2.Name = "label2";
            this.label2.Size = new Size(41, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "label2";
            this.label2.Click += new EventHandler(this.label2_Click);
            this.label2.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.label2.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.label5.AutoSize = true;
            this.label5.Cursor = Cursors.Hand;
            this.label5.Location = new Point(47, 5);
            this.label5.Margin = new Padding(5);
            this.label5.Name = "label5";
            this.label5.Size = new Size(11, 12);
            this.label5.TabIndex = 1;
            this.label5.Text = "%";
            this.label5.Click += new EventHandler(this.label5_Click);
            this.label5.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.label5.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.label6.AutoSize = true;
            this.label6.Location = new Point(104, 5);
            this.label6.Margin = new Padding(5);
            this.label6.Name = "label6";
            this.label6.Size = new Size(11, 12);
            this.label6.TabIndex = 2;
            this.label6.Text = "%";
            this.label6.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.label6.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.label7.AutoSize = true;
            this.label7.Location = new Point(158, 5);
            this.label7.Margin = new Padding(5);
            this.label7.Name = "label7";
            this.label7.Size = new Size(11, 12);
            this.label7.TabIndex = 3;
            this.label7.Text = "%";
            this.label7.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.label7.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(209, 5);
            this.label1.Name = "label1";
            this.label1.Size = new Size(29, 12);
            this.label1.TabIndex = 4;
            this.label1.TabStop = true;
            this.label1.Text = "删除";
            this.label1.Click += new EventHandler(this.label1_Click);
            this.label1.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.label1.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Name = "gpitem";
            this.Size = new Size(240, 24);
            this.Load += new EventHandler(this.gpitem_Load);
            this.MouseEnter += new EventHandler(this.gpitem_MouseEnter);
            this.MouseLeave += new EventHandler(this.gpitem_MouseLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Matches SetValues so client_QuoteReceived can pass it to Invoke.
        /// </summary>
        private delegate void SetValuesDelegate(string gpn, string p, string zfp);

        public delegate void itemdeleted(gpitem gg);
    }
}
