// Stand-in for the teach pendant's frame (the host program): it opens screens, shows each one with
// its shortcut bar and a status line, swaps in child windows and shows popups over them.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Paint.TPU.Controls;

namespace DRAVEVIO.Robotics.Paint.TPU
{
    public class TpuFrame : Form, ITpuApplication
    {
        private readonly FlowLayoutPanel m_Views = new FlowLayoutPanel();

        public TpuFrame()
        {
            Text = "Teach pendant (stand-in)";
            m_Views.Dock = DockStyle.Fill;
            Controls.Add(m_Views);
            ClientSize = new Size(2 * (TpuView.ViewSize.Width + 6), TpuView.ViewSize.Height + 6);
        }

        /// <summary>Opens the screen in a view of its own; a screen that is not Valid or does not
        /// initialize is not opened.</summary>
        public bool Open(TpuWindowBase window, XmlNode configuration)
        {
            if (!window.HostInitialize(this, configuration))
                return false;
            TpuView view = new TpuView();
            m_Views.Controls.Add(view);
            view.ShowWindow(window);
            return true;
        }
    }

    /// <summary>One screen's place in the frame: its window stack, shortcut bar, status line and popups.</summary>
    internal class TpuView : Panel
    {
        internal static readonly Size ViewSize = new Size(324, 292);
        private const int AreaHeight = 240;
        private readonly Stack<TpuWindowBase> m_Windows = new Stack<TpuWindowBase>();
        private readonly Label m_Status = new Label();

        public TpuView()
        {
            Size = ViewSize;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;
            m_Status.SetBounds(0, AreaHeight + 28, ViewSize.Width, 20);
            m_Status.BackColor = Color.LightGray;
            Controls.Add(m_Status);
        }

        internal void ShowWindow(TpuWindowBase window)
        {
            if (m_Windows.Count > 0)
                Hide(m_Windows.Peek());
            m_Windows.Push(window);
            Show(window);
        }

        internal void CloseWindow(TpuWindowBase window)
        {
            if (m_Windows.Count < 2 || m_Windows.Peek() != window)
                return;
            Hide(m_Windows.Pop());
            TpuWindowBase parent = m_Windows.Peek();
            parent.HostFinishedChild(window);
            Show(parent);
        }

        private void Show(TpuWindowBase window)
        {
            window.HostView = this;
            window.Location = Point.Empty;
            window.Menu.SetBounds(0, AreaHeight, ViewSize.Width, 28);
            Controls.Add(window);
            Controls.Add(window.Menu);
            window.HostShow();
        }

        private void Hide(TpuWindowBase window)
        {
            window.HostHide();
            Controls.Remove(window);
            Controls.Remove(window.Menu);
        }

        internal void ShowPopup(TpuWindowBase owner, TpuPopupBase popup)
        {
            popup.HostOwner = owner;
            popup.Location = new Point((ViewSize.Width - popup.Width) / 2, (AreaHeight - popup.Height) / 2);
            Controls.Add(popup);
            popup.BringToFront();
            popup.SelectNextControl(null, true, true, true, true);
        }

        /// <summary>Removes the popup; the owner's TpuPopupFinished runs when the user accepted it.</summary>
        internal void ClosePopup(TpuPopupBase popup, bool finished)
        {
            Controls.Remove(popup);
            if (finished)
                popup.HostOwner.HostPopupFinished(popup);
        }

        internal void SetStatus(string text, Color color)
        {
            m_Status.Text = text;
            m_Status.ForeColor = color;
        }
    }
}
