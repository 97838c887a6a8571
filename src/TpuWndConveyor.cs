/*
 * Shows the active conveyor's state in a TPU window as a text label and a 24x24 icon.
 * TpuInitialize takes the Position, Connected and WaitWObj IO signals from the paint controller's
 * active conveyor and fails if any of them is missing. TpuInitializeData subscribes to each
 * signal's ValueChanged event and draws the first state. Every change then re-runs
 * UpdateConveyorState, which moves to the UI thread and picks Connected over Waiting over Idle.
 * TpuDeinitializeData removes the handlers, and Dispose releases the image list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Xml;

using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;

using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Paint.Base;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
    public class TpuWndConveyor : TpuWindowBasePaint
    {
        // Variables
        private IOSignal                 m_ioC1Position;
        private IOSignal                 m_ioC1Connected;
        private IOSignal                 m_ioC1WaitWObj;
        /// <summary>
        /// Holds three icons whose positions are fixed by the order of the Add calls in the
        /// constructor: 0 idle, 1 waiting, 2 connected.
        /// </summary>
        private ImageList                m_ImageList;

        // Components
        private IContainer               components;

        // TPU components
        private TpuRectangle             tpuRectangle;
        private TpuPictureBox            pbStatus;
        private TpuLabel                 lblStatus;


        /// <summary>
        /// A missing or unreadable bitmap is logged, not thrown, so the window is still built; the
        /// list then holds fewer than three images and UpdateConveyorState leaves the status
        /// unchanged.
        /// </summary>
        public TpuWndConveyor()
        {
            // Required designer variable for TPU components
            InitializeComponent();
            try
            {
                m_ImageList = new ImageList();
                m_ImageList.ImageSize = new Size(24, 24);
                // The Add order sets the indexes that UpdateConveyorState uses, so reordering
                // these lines changes which icon goes with which state.
                m_ImageList.Images.Add(new Bitmap(ResourceFolder + "Gears24.gif"));
                m_ImageList.Images.Add(new Bitmap(ResourceFolder + "GearsHourglass24.gif"));
                m_ImageList.Images.Add(new Bitmap(ResourceFolder + "GearsRun24.gif"));
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        /// <summary>
        /// Returns false if the base setup fails, if any of the three signals is null, or if an
        /// exception occurs; fields assigned before the failing lookup stay set.
        /// </summary>
        protected override bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
        {
            if (!base.TpuInitialize(iTpuApplication, xmlConfiguration))
                return false;
            try
            {
                #region Connect to the system outputs
                m_ioC1Position = PaintController.ActiveConveyor.Position;
                if (m_ioC1Position == null)
                    return false;

                m_ioC1Connected = PaintController.ActiveConveyor.Connected;
                if (m_ioC1Connected == null)
                    return false;

                m_ioC1WaitWObj = PaintController.ActiveConveyor.WaitWObj;
                if (m_ioC1WaitWObj == null)
                    return false;
                #endregion
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each subscription is guarded by a null check, so a window whose TpuInitialize stopped
        /// early still reaches the first UpdateConveyorState call.
        /// </summary>
        protected override object TpuInitializeData()
        {
            base.TpuInitializeData();
            try
            {
                #region Add system signal event handlers
                if (m_ioC1WaitWObj != null)
                {
                    m_ioC1WaitWObj.ValueChanged += new Handler<IOSignal, double>(m_ioC1WaitWObj_ValueChanged);
                }
                if (m_ioC1Connected != null)
                {
                    m_ioC1Connected.ValueChanged += new Handler<IOSignal, double>(m_ioC1Connected_ValueChanged);
                }
                if (m_ioC1Position != null)
                {
                    m_ioC1Position.ValueChanged += new Handler<IOSignal, double>(m_ioC1Position_ValueChanged);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
            // Draws the current state right away instead of waiting for the first signal change.
            UpdateConveyorState();
            return null;
        }
        private void m_ioC1Connected_ValueChanged(IOSignal sender, double value)
        {
            UpdateConveyorState();
        }

        private void m_ioC1WaitWObj_ValueChanged(IOSignal sender, double value)
        {
            UpdateConveyorState();
        }
       
        private void m_ioC1Position_ValueChanged(IOSignal sender, double value)
        {
            UpdateConveyorState();
        }

        /// <summary>
        /// Gives Connected precedence over WaitWObj: Connected=1 with WaitWObj=1 shows
        /// "State.Connected" with image 2, Connected=0 with WaitWObj=1 shows "State.Waiting" with
        /// image 1, and both 0 shows "State.Idle" with image 0.
        /// </summary>
        private void UpdateConveyorState()
        {
            try
            {
                // When called off the control's thread, for example from a signal event, this
                // re-posts itself asynchronously to the UI thread and returns, so the labels are
                // only touched on their own thread.
                if (InvokeRequired) { BeginInvoke(new Handler(UpdateConveyorState)); return; }
                if (m_ImageList == null)
                {
                    return;
                }

                // With fewer than three images, indexes 0 to 2 would be out of range, so the
                // display is left unchanged.
                if (m_ImageList.Images.Count < 3)
                {
                    return;
                }
                // Any nonzero signal value counts as set, not just 1.
                if (m_ioC1Connected.Value != 0)
                {
                    lblStatus.Text = GetString("State.Connected");
                    pbStatus.Image = m_ImageList.Images[2];
                }
                else if (m_ioC1WaitWObj.Value != 0)
                {
                    lblStatus.Text = GetString("State.Waiting");
                    pbStatus.Image = m_ImageList.Images[1];
                }
                else
                {
                    lblStatus.Text = GetString("State.Idle");
                    pbStatus.Image = m_ImageList.Images[0];
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        /// <summary>
        /// Mirrors TpuInitializeData so the handlers stop firing after deinitialisation. A freshly
        /// created delegate removes the earlier subscription because delegate equality compares the
        /// target and the method.
        /// </summary>
        protected override void TpuDeinitializeData()
        {
            base.TpuDeinitializeData();
            if (m_ioC1WaitWObj != null)
            {
                m_ioC1WaitWObj.ValueChanged -= new Handler<IOSignal, double>(m_ioC1WaitWObj_ValueChanged);
            }
            if (m_ioC1Connected != null)
            {
                m_ioC1Connected.ValueChanged -= new Handler<IOSignal, double>(m_ioC1Connected_ValueChanged);
            }

            if (m_ioC1Position != null)
            {
                m_ioC1Position.ValueChanged -= new Handler<IOSignal, double>(m_ioC1Position_ValueChanged);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The image list is created in the constructor rather than added to components, so it
            // needs its own Dispose here.
            if (disposing && (m_ImageList != null))
            {
                m_ImageList.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tpuRectangle = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRectangle();
            this.pbStatus = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.lblStatus = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.SuspendLayout();
            // 
            // tpuRectangle
            // 
            this.tpuRectangle.Color = System.Drawing.Color.Black;
            this.tpuRectangle.DoubleBuffered = true;
            this.tpuRectangle.Location = new System.Drawing.Point(3, 3);
            this.tpuRectangle.Name = "tpuRectangle";
            this.tpuRectangle.Size = new System.Drawing.Size(314, 45);
            this.tpuRectangle.Style = DRAVEVIO.Robotics.Paint.TPU.Controls.RectangleStyle.Round;
            this.tpuRectangle.TabIndex = 0;
            this.tpuRectangle.Text = "";
            this.tpuRectangle.Transparent = true;
            // 
            // pbStatus
            // 
            this.pbStatus.BackColor = System.Drawing.Color.White;
            this.pbStatus.DoubleBuffered = true;
            this.pbStatus.Image = null;
            this.pbStatus.Location = new System.Drawing.Point(12, 12);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(24, 24);
            this.pbStatus.TabIndex = 1;
            this.pbStatus.Text = "";
            this.pbStatus.Transparent = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Alignment = System.Drawing.StringAlignment.Near;
            this.lblStatus.BackColor = System.Drawing.Color.White;
            this.lblStatus.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
            this.lblStatus.DoubleBuffered = true;
            this.lblStatus.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblStatus.Location = new System.Drawing.Point(51, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(254, 24);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "";
            this.lblStatus.Transparent = false;
            // 
            // TpuWndConveyor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pbStatus);
            this.Controls.Add(this.tpuRectangle);
            this.Name = "TpuWndConveyor";
            this.Size = new System.Drawing.Size(320, 192);
            this.ResumeLayout(false);
        }

        #endregion

    }

}
