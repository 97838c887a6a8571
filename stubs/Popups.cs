// Stand-in for the teach pendant's popups: a message with its buttons and the num pad. They show
// over the window that asked for them, and the owner's TpuPopupFinished runs when the user accepts.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.MessageBox
{
    [Flags]
    public enum Buttons { TNT_OK = 1, TNT_CANCEL = 2 }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    [Flags]
    public enum Buttons { Ok = 1, OK = Ok, Cancel = 2, IconWarning = 4, IconError = 8 }

    public class TpuPopupBase : UserControl
    {
        public TpuPopupBase()
        {
            Size = new Size(280, 130);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.WhiteSmoke;
        }

        /// <summary>The window that showed the popup.</summary>
        internal TpuWindowBase HostOwner { get; set; }

        protected void AddButton(string text, int index, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(Width - 86 * (index + 1), Height - 34, 80, 26);
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>Takes the popup away; finished tells that the user accepted it.</summary>
        protected void ClosePopup(bool finished)
        {
            TpuView view = Parent as TpuView;
            if (view != null)
                view.ClosePopup(this, finished);
        }
    }

    public class TpuPopupMessage : TpuPopupBase
    {
        public TpuPopupMessage(string message, Buttons buttons, Buttons defaultButton)
        {
            Label title = new Label();
            title.SetBounds(0, 0, Width, 22);
            title.Text = (buttons & Buttons.IconError) != 0 ? "Error" : (buttons & Buttons.IconWarning) != 0 ? "Warning" : "Message";
            title.BackColor = (buttons & Buttons.IconError) != 0 ? Color.IndianRed : (buttons & Buttons.IconWarning) != 0 ? Color.Orange : Color.LightSteelBlue;
            Label text = new Label();
            text.SetBounds(6, 26, Width - 12, Height - 64);
            text.Text = message;
            Controls.Add(title);
            Controls.Add(text);
            int index = 0;
            if ((buttons & Buttons.Cancel) != 0)
                AddButton("Cancel", index++, delegate { ClosePopup(true); });
            if ((buttons & Buttons.Ok) != 0 || index == 0)
                AddButton("OK", index, delegate { ClosePopup(true); });
        }

        public TpuPopupMessage(string message, Screens.MessageBox.Buttons buttons, Screens.MessageBox.Buttons defaultButton)
            : this(message, (Buttons)(int)buttons, (Buttons)(int)defaultButton)
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls.Internal
{
    /// <summary>Shows a caption and a value to edit; OK takes the typed number, Cancel drops it.</summary>
    public class TpuPopupNumPad : TpuPopupBase
    {
        private static TpuPopupNumPad s_Instance;
        private readonly Label m_Caption = new Label();
        private readonly TextBox m_Field = new TextBox();

        public TpuPopupNumPad()
        {
            m_Caption.SetBounds(6, 6, Width - 12, 20);
            m_Field.SetBounds(6, 30, Width - 12, 24);
            m_Field.KeyDown += delegate (object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) Accept(); };
            Controls.Add(m_Caption);
            Controls.Add(m_Field);
            AddButton("Cancel", 0, delegate { ClosePopup(false); });
            AddButton("OK", 1, delegate { Accept(); });
        }

        public static TpuPopupNumPad Instance
        {
            get { return s_Instance ?? (s_Instance = new TpuPopupNumPad()); }
        }

        public double Value { get; private set; }

        public TpuPopupNumPad Set(double value, string caption, object tag)
        {
            Value = value;
            m_Caption.Text = caption;
            m_Field.Text = value.ToString(CultureInfo.InvariantCulture);
            Tag = tag;
            return this;
        }

        /// <summary>A field that is not a number keeps the pad open.</summary>
        private void Accept()
        {
            double value;
            if (!double.TryParse(m_Field.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return;
            Value = value;
            ClosePopup(true);
        }
    }
}
