// Stand-in for the teach pendant's screen framework: the window base classes and the services that
// the pendant gives a screen (strings, resources, popups, child windows, status line, jobs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using IRC5Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

namespace DRAVEVIO.Robotics.Paint.TPU
{
    public delegate void EventHandler<TSender, TArgs>(TSender sender, TArgs args);
    public delegate void WorkHandler(object arg);
    public enum enumIndicatorType { Ok, Error }
    public enum enumIndicatorText { Busy }

    public class TpuKeyEventArgs : EventArgs { }

    public interface ITpuApplication { }

    /// <summary>The controller the pendant is connected to.</summary>
    public static class Controller
    {
        private static IRC5Controller s_Controller;

        public static IRC5Controller GetController()
        {
            return s_Controller;
        }

        public static void Connect(IRC5Controller controller)
        {
            s_Controller = controller;
        }
    }

    public class TpuWindowBase : UserControl
    {
        private static readonly BlockingCollection<KeyValuePair<WorkHandler, object>> s_Jobs = new BlockingCollection<KeyValuePair<WorkHandler, object>>();
        private readonly TpuShortcutBar m_Menu;

        static TpuWindowBase()
        {
            Thread worker = new Thread(RunJobs);
            worker.IsBackground = true;
            worker.Start();
        }

        public TpuWindowBase()
        {
            m_Menu = new TpuShortcutBar(this);
        }

        /// <summary>The view of the frame that shows this window, set by the frame.</summary>
        internal TpuView HostView { get; set; }

        public TpuShortcutBar Menu { get { return m_Menu; } }

        public virtual bool Valid { get { return true; } }

        protected virtual bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration) { return true; }
        protected virtual void TpuActivate() { }
        protected virtual object TpuInitializeData() { return null; }
        protected virtual void TpuInitializeDataFinished(object data) { }
        protected virtual void TpuDeactivate() { }
        protected virtual void TpuDeinitializeData() { }
        protected virtual void TpuPopupFinished(TpuPopupBase tpuPopup) { }
        protected virtual void TpuFinishedChildWindow(TpuWindowBase child) { }
        public virtual void OnTpuCommand(TpuShortcutBar.TpuShortcut sender) { }

        internal bool HostInitialize(ITpuApplication application, XmlNode configuration)
        {
            return Valid && TpuInitialize(application, configuration);
        }

        internal void HostShow()
        {
            TpuActivate();
            TpuInitializeDataFinished(TpuInitializeData());
        }

        internal void HostHide()
        {
            TpuDeactivate();
            TpuDeinitializeData();
        }

        internal void HostFinishedChild(TpuWindowBase child) { TpuFinishedChildWindow(child); }
        internal void HostPopupFinished(TpuPopupBase popup) { TpuPopupFinished(popup); }

        /// <summary>Closes this child window and returns to the window that showed it.</summary>
        internal void HostClose()
        {
            if (HostView != null)
                HostView.CloseWindow(this);
        }

        /// <summary>The text from the string table of this screen's own assembly; the key when missing.</summary>
        protected string GetString(string key)
        {
            Assembly assembly = GetType().Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith(".resources"))
                    return new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(key) ?? key;
            }
            return key;
        }

        /// <summary>The Resources folder beside this screen's assembly, ending in a separator.</summary>
        protected string ResourceFolder
        {
            get
            {
                string folder = Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath);
                return Path.Combine(folder, "Resources") + Path.DirectorySeparatorChar;
            }
        }

        protected void TpuFocusControl(Control control)
        {
            control.Focus();
        }

        public void TpuShowPopup(TpuPopupBase popup)
        {
            HostView.ShowPopup(this, popup);
        }

        protected void TpuShowWindow(TpuWindowBase child)
        {
            HostView.ShowWindow(child);
        }

        protected void TpuShowMessage(string message, enumIndicatorType type)
        {
            HostView.SetStatus(message, type == enumIndicatorType.Error ? System.Drawing.Color.Red : System.Drawing.Color.DarkGreen);
        }

        protected void TpuShowWaitingMessage(enumIndicatorText text)
        {
            HostView.SetStatus(text + "...", System.Drawing.Color.Black);
        }

        protected void TpuHideMessage()
        {
            HostView.SetStatus("", System.Drawing.Color.Black);
        }

        protected void EnableView(bool enable)
        {
            Enabled = enable;
        }

        /// <summary>Runs the job on the one background thread, after the jobs queued before it.</summary>
        protected void QueueJob(WorkHandler job, object arg)
        {
            s_Jobs.Add(new KeyValuePair<WorkHandler, object>(job, arg));
        }

        private static void RunJobs()
        {
            foreach (KeyValuePair<WorkHandler, object> job in s_Jobs.GetConsumingEnumerable())
            {
                try
                {
                    job.Key(job.Value);
                }
                catch (Exception ex)
                {
                    Logging.Log.Exception(ex);
                }
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Paint.Base
{
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
    using DRAVEVIO.Robotics.Paint.PIB;

    /// <summary>A window of the paint screens: it reaches the connected controller.</summary>
    public class TpuWindowBasePaint : TpuWindowBase
    {
        public IRC5Controller Controller
        {
            get { return DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(); }
        }

        public PaintController PaintController
        {
            get { return Controller.PaintController; }
        }

        public static PaintInterfaceBoard PIB
        {
            get { return DRAVEVIO.Robotics.Paint.TPU.Controller.GetController().PIB; }
        }
    }
}
