// Stand-in for the teach pendant's wizard window: a title, an icon and one page at a time, moved
// through with the Back, Next (Finish on the last page) and Cancel commands.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard
{
    public class TpuWndWizardPage : TpuWindowBase
    {
        public virtual void Activate(TpuWndWizard wizard) { }
    }

    public class TpuWndWizard : TpuWindowBase
    {
        private readonly List<TpuWndWizardPage> m_Pages = new List<TpuWndWizardPage>();
        private readonly TpuLabel m_Title = new TpuLabel();
        private readonly TpuPictureBox m_Icon = new TpuPictureBox();
        private TpuWndWizardPage m_Shown;
        private int m_Current;

        public TpuWndWizard()
        {
            BackColor = Color.White;
            Size = new Size(320, 230);
            m_Icon.SetBounds(4, 4, 32, 32);
            m_Title.SetBounds(40, 4, 276, 32);
            m_Title.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(m_Icon);
            Controls.Add(m_Title);
            Menu.Add("Back", "Back");
            Menu.Add("Next", "Next");
            Menu.Add("Cancel", "Cancel");
            Result = DialogResult.None;
        }

        public List<TpuWndWizardPage> Pages { get { return m_Pages; } }
        public DialogResult Result { get; private set; }

        public void SetTitle(string title) { m_Title.Text = title; }
        public void SetIcon(Image icon) { m_Icon.Image = icon; }
        public void AddPage(TpuWndWizardPage page) { m_Pages.Add(page); }

        protected override void TpuActivate()
        {
            base.TpuActivate();
            ShowPage(m_Current);
        }

        protected override void TpuDeactivate()
        {
            base.TpuDeactivate();
            HidePage();
        }

        public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
        {
            base.OnTpuCommand(sender);
            switch (sender.ID)
            {
                case "Back":
                    if (m_Current > 0)
                        ShowPage(m_Current - 1);
                    break;
                case "Next":
                    if (m_Current < m_Pages.Count - 1)
                        ShowPage(m_Current + 1);
                    else
                        Close(DialogResult.OK);
                    break;
                case "Cancel":
                    Close(DialogResult.Cancel);
                    break;
            }
        }

        private void Close(DialogResult result)
        {
            Result = result;
            HostClose();
        }

        private void HidePage()
        {
            if (m_Shown == null)
                return;
            m_Shown.HostHide();
            Controls.Remove(m_Shown);
            m_Shown = null;
        }

        private void ShowPage(int index)
        {
            HidePage();
            m_Current = index;
            m_Shown = m_Pages[index];
            m_Shown.SetBounds(86, 38, 230, 192);
            m_Shown.HostView = HostView;
            Controls.Add(m_Shown);
            TpuShortcutBar.TpuShortcut next = Menu.GetItem("Next");
            next.Text = index == m_Pages.Count - 1 ? "Finish" : "Next";
            next.Enabled = true;
            Menu.GetItem("Back").Enabled = index > 0;
            Menu.Invalidate();
            m_Shown.Activate(this);
            m_Shown.HostShow();
        }
    }
}
