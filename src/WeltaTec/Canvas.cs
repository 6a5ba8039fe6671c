/*
 * Lets the user drag any child control around a scrolling white panel, and keeps a
 * SelectionOverlay on the control last pressed. OnControlAdded hooks every child except the
 * overlay. The mouse handlers then share one drag flag and one grab point, so only one drag runs
 * at a time. The overlay is hidden while its target moves and shown again on release. It is
 * redrawn through SetSelectionRect when the target moves or resizes, and it loses its target when
 * that control is removed or its handle is destroyed.
 */
namespace WeltaTec
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using StockQuotes;

    public class Canvas : Panel
    {
        /// <summary>
        /// True from a left button press until the next release on any child; Control_MouseMove
        /// moves the pressed control only while this is set.
        /// </summary>
        private bool _Moved;
        private readonly SelectionOverlay _Designer;
        private IContainer components = null;
        /// <summary>
        /// Grab point in the pressed control's own client coordinates, not the panel's.
        /// </summary>
        private Point _MoveStart = new Point(0, 0);
        /// <summary>
        /// One slot shared by all children: the cursor of the last control entered, put back when
        /// the pointer leaves it.
        /// </summary>
        private Cursor _SavedCursor = Cursors.Default;

        public Canvas()
        {
            this.AutoScroll = true;
            this.BackColor = Color.White;
            this._Designer = new SelectionOverlay();
            this._Designer.Visible = false;
            // The overlay is a real child but stays hidden until a control is selected;
            // OnControlAdded skips it, so it never gets the drag handlers.
            base.Controls.Add(this._Designer);
        }

        private void Control_HandleDestroyed(object sender, EventArgs e)
        {
            if (sender == this._Designer.TargetControl)
            {
                this._Designer.TargetControl = null;
            }
        }

        private void Control_LocationChanged(object sender, EventArgs e)
        {
            if (this._Designer != null)
            {
                this._Designer.SetSelectionRect();
            }
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this._Moved = true;
                this._MoveStart = e.Location;
                Control control = (Control)sender;
                // Only controls exposing a bool IsDesignerSelected property can become the
                // overlay's target, and only while it reads false; other controls still drag but
                // are never selected.
                PropertyInfo property = control.GetType().GetProperty("IsDesignerSelected");
                if ((property != null) && !((bool)property.GetValue(control, null)))
                {
                    this._Designer.TargetControl = control;
                }
            }
        }

        private void Control_MouseEnter(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            this._SavedCursor = control.Cursor;
            control.Cursor = Cursors.SizeAll;
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            control.Cursor = this._SavedCursor;
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            if (this._Moved)
            {
                if (this._Designer.TargetControl == control)
                {
                    this._Designer.Visible = false;
                }
                // e.Location is relative to the control, so after each move the pointer sits near
                // the grab point again and only the new offset is added: grabbed at (10, 5) and
                // moved to (14, 5), Left grows by 4.
                control.Left += e.Location.X - this._MoveStart.X;
                control.Top += e.Location.Y - this._MoveStart.Y;
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            this._Moved = false;
            Control control = (Control)sender;
            if (this._Designer.TargetControl == control)
            {
                this._Designer.Visible = true;
                // Release pulls only the selected control back to non-negative Top and Left, so a
                // target dropped at Left -7 ends at 0; other controls keep negative positions.
                if (control.Top < 0)
                {
                    control.Top = 0;
                }
                if (control.Left < 0)
                {
                    control.Left = 0;
                }
            }
        }

        private void Control_SizeChanged(object sender, EventArgs e)
        {
            if (this._Designer != null)
            {
                this._Designer.SetSelectionRect();
            }
        }

        private void Control_VisibleChanged(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (this._Designer.TargetControl == control)
            {
                // The overlay mirrors its target's visibility, so hiding the selected control
                // hides its frame too.
                this._Designer.Visible = control.Visible;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Excluding the overlay keeps it from being dragged or having its cursor swapped.
            if (!(e.Control is SelectionOverlay))
            {
                e.Control.MouseEnter += new EventHandler(this.Control_MouseEnter);
                e.Control.MouseLeave += new EventHandler(this.Control_MouseLeave);
                e.Control.MouseDown += new MouseEventHandler(this.Control_MouseDown);
                e.Control.MouseMove += new MouseEventHandler(this.Control_MouseMove);
                e.Control.MouseUp += new MouseEventHandler(this.Control_MouseUp);
                e.Control.VisibleChanged += new EventHandler(this.Control_VisibleChanged);
                e.Control.SizeChanged += new EventHandler(this.Control_SizeChanged);
                e.Control.LocationChanged += new EventHandler(this.Control_LocationChanged);
                e.Control.HandleDestroyed += new EventHandler(this.Control_HandleDestroyed);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // Clearing the target stops the overlay from tracking a control that is no longer on
            // the canvas.
            if (e.Control == this._Designer.TargetControl)
            {
                this._Designer.TargetControl = null;
            }
        }
    }
}
