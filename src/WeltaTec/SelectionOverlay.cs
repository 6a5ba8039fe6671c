namespace WeltaTec
{
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// The selection frame of a Canvas: a filled rectangle a few pixels larger than its target,
    /// kept just behind it so that only the border around the target shows.
    /// </summary>
    public class SelectionOverlay : Control
    {
        private Control _Target;

        public SelectionOverlay()
        {
            this.BackColor = Color.RoyalBlue;
        }

        /// <summary>
        /// Marks the old target's IsDesignerSelected false and the new one's true, where a control
        /// has that property; the frame shows around a target and hides for null.
        /// </summary>
        public Control TargetControl
        {
            get
            {
                return this._Target;
            }
            set
            {
                SetDesignerSelected(this._Target, false);
                this._Target = value;
                SetDesignerSelected(this._Target, true);
                this.SetSelectionRect();
                this.Visible = this._Target != null;
            }
        }

        public void SetSelectionRect()
        {
            if ((this._Target == null) || (this.Parent == null))
            {
                return;
            }
            Rectangle bounds = this._Target.Bounds;
            bounds.Inflate(3, 3);
            this.Bounds = bounds;
            this._Target.BringToFront();
            this.Parent.Controls.SetChildIndex(this, 1);
        }

        private static void SetDesignerSelected(Control control, bool selected)
        {
            PropertyInfo property = (control == null) ? null : control.GetType().GetProperty("IsDesignerSelected");
            if (property != null)
            {
                property.SetValue(control, selected, null);
            }
        }
    }
}
