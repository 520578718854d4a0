// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Marmat.Forms
{
    /// <summary>
    /// Search box: Text follows every keystroke (TextChanged); Value is the searched text,
    /// committed by Enter (ValueChanged).
    /// </summary>
    public class SearchTextBox : UserControl
    {
        private readonly TextBox textBox = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
        private string searched = string.Empty;

        public SearchTextBox()
        {
            this.BackColor = Color.White;
            this.Padding = new Padding(8, 8, 8, 4);
            this.Controls.Add(this.textBox);
            this.textBox.TextChanged += (s, e) => this.OnTextChanged(e);
            this.textBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    this.Value = this.textBox.Text;
                }
            };
        }

        public override string Text
        {
            get => this.textBox.Text;
            set => this.textBox.Text = value;
        }

        /// <summary>
        /// The text searched for; set by Enter or by code.
        /// </summary>
        public string Value
        {
            get => this.searched;
            set
            {
                value = value ?? string.Empty;
                if (this.searched == value)
                    return;
                this.searched = value;
                this.textBox.Text = value;
                this.ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var rect = new Rectangle(2, 2, this.Width - 5, this.Height - 5);
            e.Graphics.DrawRectangle(Pens.LightGray, rect);
        }
    }
}
