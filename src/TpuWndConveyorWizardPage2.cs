/*
 * Records one conveyor point for the wizard. The operator jogs the robot onto a spot on the
 * conveyor and presses ModPos. The page then reads the TCP position of the jogged mechanical unit
 * in world and base coordinates (wobj0, current tool), together with the "Accu" signal of the
 * conveyor tracker's encoder, and stores all three as one reading. TpuActivate rebuilds a property
 * grid of X, Y and Z rows that show "-" until UpdatePropertyGrid fills them from the stored world
 * position. Next stays disabled while no position is stored. TransWorld, TransBase and
 * TwoPhaseEncoderAccu expose the stored reading.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using ici.ips;

using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.Convert;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.PIB;
using DRAVEVIO.Robotics.Paint.IPS.Util;

using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
    internal class TpuWndConveyorWizardPage2 : TpuWndConveyorWizardPageBase
    {
        // Fields
        private Math.Transformation _transWorld;
        private Math.Transformation _transBase;
        /// <summary>
        /// Encoder accumulator value captured with the position; 0 until a reading succeeds.
        /// </summary>
        private double              m_TwoPhaseEncoderAccu;

        // Components
        private IContainer          components = null;

        // Properties
        public Transformation TransWorld { get { return _transWorld; } }
        public Transformation TransBase { get { return _transBase; } }

        // Components Designer
        private TpuTextBox tbDescription;
        private TpuLabel lblTitle;
        private TpuButton btnModPos;
        private TpuPropertyGrid tpuPropertyGrid;

        internal TpuWndConveyorWizardPage2(DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor conveyor)
            : base(conveyor)
        {
            try
            {
                InitializeComponent();
                // The property grid should not be focusable.
                tpuPropertyGrid.SetTpuCanFocus(false);

                // Copies the label's "Point1" into the page Text, the reverse of the welcome page,
                // so the title shown comes from the label.
                this.Text = lblTitle.Text;
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        public override void Activate(TpuWndWizard wizard)
        {
            base.Activate(wizard);

            // Only ever disables Next here; once a point is stored, the Next state comes from the
            // base Activate and UpdatePropertyGrid.
            if (TransWorld == null)
            {
                NextButtonEnabled = false;
            }
            
            TpuFocusControl(btnModPos);
        }

        protected override void TpuActivate()
        {
            base.TpuActivate();

            // Clears and rebuilds the grid on each activation. UpdatePropertyGrid relies on item 0
            // having exactly three children, in the order X, Y, Z, so this must run before it is
            // called.
            tpuPropertyGrid.Items.Clear();
            tpuPropertyGrid.Items.Add(new TpuPropertyItem(GetString("TxtPosition"), "", ""));
            tpuPropertyGrid.Items[0].Expanded = true;
            tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem(GetString("X"), "-", GetString("mm")));
            tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem(GetString("Y"), "-", GetString("mm")));
            tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem(GetString("Z"), "-", GetString("mm")));

            // Shows a previously recorded point again when the operator returns to this page.
            UpdatePropertyGrid();
        }

        private void UpdatePropertyGrid()
        {
            // Fills X, Y and Z from the world translation using the "F01" format string, which as
            // a .NET numeric format gives one decimal place.
            if (TransWorld != null)
            {
                ((tpuPropertyGrid.Items[0].Children[0]) as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.X, "F01");
                ((tpuPropertyGrid.Items[0].Children[1]) as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.Y, "F01");
                ((tpuPropertyGrid.Items[0].Children[2]) as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.Z, "F01");
                tpuPropertyGrid.Invalidate();

                NextButtonEnabled = true;
            }
            else
            {
                NextButtonEnabled = false;
            }
        }

        public double TwoPhaseEncoderAccu
        {
            get
            {
                return m_TwoPhaseEncoderAccu;
            }
        }

        private void btnModPos_OnEnter(TpuButton sender, TpuKeyEventArgs value)
        {
            try
            {
                // Re-posts itself to the UI thread with the same arguments if raised on another
                // thread, because it touches grid items and shows popups.
                if (InvokeRequired) { BeginInvoke(new EventHandler<TpuButton, TpuKeyEventArgs>(btnModPos_OnEnter), sender, value); return; }

                // Uses the mechanical unit currently selected for jogging. If that unit is not
                // found, the local copies keep the previously stored positions, and a successful
                // read below stores them again with the new accumulator value.
                MechanicalUnit mechanicalUnit = TPU.Controller.GetController().Motion.GetMechanicalUnit(TPU.Controller.GetController().Motion.Jogging.MechanicalUnit);
                Transformation transWorld = _transWorld, transBase = _transBase;
                if (mechanicalUnit != null)
                {
                    // Both frames are read with wobj0 and the unit's active tool, so the world and
                    // base positions describe the same TCP point.
                    transWorld = mechanicalUnit.GetPosition(CoordinateSystem.World, "wobj0", mechanicalUnit.Tool);
                    transBase = mechanicalUnit.GetPosition(CoordinateSystem.Base, "wobj0", mechanicalUnit.Tool);
                }

                // Resolve Accumulator
                ConveyorTracker tracker = Conveyor.Tracker;
                // Each missing link (tracker, encoder device, "Accu" signal) shows a popup and
                // keeps the previous position and accumulator value.
                if (tracker != null)
                {
                    Device device = tracker.Encoder;
                    if (device != null)
                    {
                        // Looks up the signal named "Accu" among the encoder device's signals; a
                        // null result leads to the EncoderNotFound popup.
                        Signal sig = Util.FindSignal(device.Signals, "Accu");
                        if (sig != null)
                        {
                            m_TwoPhaseEncoderAccu = (double)sig.Value;
                            _transWorld = transWorld;
                            _transBase = transBase;
                            // The position, the grid and Next are updated only here, together
                            // with the accumulator reading.
                            UpdatePropertyGrid();
                        }
                        else
                        {
                            // Each popup formats its message with the name of the last object that
                            // was found: the device here, then the tracker, then the conveyor.
                            TpuWndWizard.TpuShowPopup(new TpuPopupMessage(string.Format(GetString("EncoderNotFound"), device.Name), Buttons.Ok | Buttons.Cancel, Buttons.Ok)); 
                        }
                    }
                    else
                    {
                        TpuWndWizard.TpuShowPopup(new TpuPopupMessage(string.Format(GetString("SensorNotFound"), tracker.Name), Buttons.Ok | Buttons.Cancel, Buttons.Ok)); 
                    }
                }
                else
                {
                    TpuWndWizard.TpuShowPopup(new TpuPopupMessage(string.Format(GetString("TrackerNotFound"), Conveyor.Name), Buttons.Ok | Buttons.Cancel, Buttons.Ok));
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        #region Component Designer generated code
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
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.tbDescription = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuTextBox();
            this.lblTitle = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.btnModPos = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton();
            this.tpuPropertyGrid = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPropertyGrid();
            this.SuspendLayout();
            // 
            // tbDescription
            // 
            this.tbDescription.Alignment = System.Drawing.StringAlignment.Near;
            this.tbDescription.BackColor = System.Drawing.Color.White;
            this.tbDescription.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
            this.tbDescription.DoubleBuffered = false;
            this.tbDescription.LineAlignment = System.Drawing.StringAlignment.Near;
            this.tbDescription.Location = new System.Drawing.Point(9, 30);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = DRAVEVIO.Robotics.Paint.TPU.Controls.TpuScrollableControlBase.enumScrollBars.None;
            this.tbDescription.Size = new System.Drawing.Size(212, 51);
            this.tbDescription.TabIndex = 1;
            this.tbDescription.Text = "Move the robot and point the TCP to a specific position on the conveyor.";
            this.tbDescription.Transparent = true;
            // 
            // lblTitle
            // 
            this.lblTitle.Alignment = System.Drawing.StringAlignment.Center;
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
            this.lblTitle.DoubleBuffered = true;
            this.lblTitle.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblTitle.Location = new System.Drawing.Point(4, 4);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(223, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Point1";
            this.lblTitle.Transparent = true;
            // 
            // btnModPos
            // 
            this.btnModPos.Alignment = System.Drawing.StringAlignment.Center;
            this.btnModPos.DoubleBuffered = true;
            this.btnModPos.LineAlignment = System.Drawing.StringAlignment.Center;
            this.btnModPos.Location = new System.Drawing.Point(78, 166);
            this.btnModPos.Name = "btnModPos";
            this.btnModPos.Size = new System.Drawing.Size(75, 24);
            this.btnModPos.TabIndex = 3;
            this.btnModPos.Text = "ModPos";
            this.btnModPos.Transparent = false;
            this.btnModPos.OnEnter += new DRAVEVIO.Robotics.Paint.TPU.EventHandler<DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton, DRAVEVIO.Robotics.Paint.TPU.TpuKeyEventArgs>(this.btnModPos_OnEnter);
            // 
            // tpuPropertyGrid
            // 
            this.tpuPropertyGrid.AlwaysShowCursor = false;
            this.tpuPropertyGrid.Border = true;
            this.tpuPropertyGrid.DoubleBuffered = false;
            this.tpuPropertyGrid.Location = new System.Drawing.Point(9, 83);
            this.tpuPropertyGrid.Name = "tpuPropertyGrid";
            this.tpuPropertyGrid.ReadOnly = false;
            this.tpuPropertyGrid.ShowTypeColumn = true;
            this.tpuPropertyGrid.Size = new System.Drawing.Size(212, 81);
            this.tpuPropertyGrid.TabIndex = 2;
            this.tpuPropertyGrid.Text = "";
            this.tpuPropertyGrid.Transparent = false;
            this.tpuPropertyGrid.WidthName = 50;
            this.tpuPropertyGrid.WidthType = 50;
            // 
            // TpuWndConveyorWizardPage2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tpuPropertyGrid);
            this.Controls.Add(this.btnModPos);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.tbDescription);
            this.Name = "TpuWndConveyorWizardPage2";
            this.Size = new System.Drawing.Size(230, 192);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
