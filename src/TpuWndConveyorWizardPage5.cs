/*
 * Shows the result page of the conveyor calibration wizard. When its data arrives, and again
 * whenever the frame choice changes, it reads the positions and encoder values taught on the three
 * earlier pages. From these, WizardHelper derives a travel distance, an encoder count, a curve
 * factor and a frame transformation, and the page writes counts per metre and Euler angles into a
 * property grid. The include flags, the frame choice and the computed values are only stored here
 * and exposed through read-only properties. Failures during construction or calculation are caught
 * and logged rather than thrown.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
    using DRAVEVIO.Robotics.Paint;
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
    using DRAVEVIO.Robotics.Paint.Convert;
    using DRAVEVIO.Robotics.Paint.Logging;
    using DRAVEVIO.Robotics.Paint.Math;
    using DRAVEVIO.Robotics.Paint.TPU;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class TpuWndConveyorWizardPage5 : TpuWndConveyorWizardPageBase
    {
        /// <summary>
        /// Set by the translation checkbox and read through SetTranslation; it starts true to match
        /// the checkbox's initial Checked state, and CalculateResult does not read it.
        /// </summary>
        private bool bTranslationInclude = true;

        private bool bRotationInclude = true;
        /// <summary>
        /// True makes CalculateTransformation use the taught base-frame positions, false the world
        /// positions; it starts true because rbRobotBase is checked initially.
        /// </summary>
        private bool bRobotBase = true;
        private Transformation _transformation;
        private double _measuredCount;
        private double _measuredDistance;
        /// <summary>
        /// Holds 1.0 until CalculateResult runs; afterwards it is -1.0 whenever the measured count
        /// is below 1.
        /// </summary>
        private double _curveFactor = 1.0;
        private IContainer components;
        private TpuCheckbox cbTranslation;
        private TpuCheckbox cbRotation;
        private TpuPropertyGrid tpuPropertyGrid;
        private TpuRadioButton rbRobotBase;
        private TpuRadioButton rbConveyorBase;

        public Transformation Transformation
        {
            get
            {
                return this._transformation;
            }
        }
        public bool SetRotation
        {
            get
            {
                return this.bRotationInclude;
            }
        }
        public bool SetTranslation
        {
            get
            {
                return this.bTranslationInclude;
            }
        }
        public bool RobotBase
        {
            get
            {
                return this.bRobotBase;
            }
        }

        internal TpuWndConveyorWizardPage5(Conveyor conveyor)
            : base(conveyor)
        {
            try
            {
                InitializeComponent();
                if (conveyor != null)
                {
                    // Focus wraps: moving up from the first checkbox goes to the last radio
                    // button, and moving down from that radio button returns to the checkbox.
                    cbTranslation.TpuNavigateUp           = rbConveyorBase.TabIndex;
                    rbConveyorBase.TpuNavigateDown        = cbTranslation.TabIndex;
                    TpuFocusControl(cbTranslation);
                    // CalculateResult writes by position, with Items[0] for counts per metre and
                    // Items[1].Children[0..2] for Rx, Ry, Rz, so this order must be kept. If
                    // conveyor is null the grid stays empty, and those writes throw inside
                    // CalculateResult's catch.
                    tpuPropertyGrid.Items.Add(new TpuPropertyItem(this.GetString("CountsPerMeter"), "?", ""));
                    tpuPropertyGrid.Items[0].Expanded = false;
                    tpuPropertyGrid.Items.Add(new TpuPropertyItem("", "", ""));
                    tpuPropertyGrid.Items[1].Expanded = true;
                    tpuPropertyGrid.Items[1].Children.Add(new TpuPropertyItem(this.GetString("Rx"), "?", "deg"));
                    tpuPropertyGrid.Items[1].Children.Add(new TpuPropertyItem(this.GetString("Ry"), "?", "deg"));
                    tpuPropertyGrid.Items[1].Children.Add(new TpuPropertyItem(this.GetString("Rz"), "?", "deg"));
                    tpuPropertyGrid.Invalidate();
                }
                this.Text = this.GetString("Result");
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        protected override void TpuInitializeDataFinished(object data)
        {
            try
            {
                base.TpuInitializeDataFinished(data);
                // Runs after the base has taken the data, so the earlier pages are read only once
                // they hold their values.
                CalculateResult();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void cbRotation_CheckChanged(TpuCheckbox sender, bool value)
        {
            this.bRotationInclude = value;
        }

        private void cbTranslation_CheckChanged(TpuCheckbox sender, bool value)
        {
            this.bTranslationInclude = value;
        }

        public double MeasuredCount
        {
            get
            {
                return this._measuredCount;
            }
        }

        public double MeasuredDistance
        {
            get
            {
                return this._measuredDistance;
            }
        }

        public double CurveFactor
        {
            get
            {
                return this._curveFactor;
            }
        }

        /// <summary>
        /// Each radio handler sets the flag from which button raised the event, not from its
        /// Checked state, then recalculates so the shown angles follow the chosen frame.
        /// </summary>
        private void rbRobotBase_CheckedChanged(object sender, EventArgs e)
        {
            this.bRobotBase = true;
            this.CalculateResult();
        }

        private void rbConveyorBase_CheckedChanged(object sender, EventArgs e)
        {
            this.bRobotBase = false;
            this.CalculateResult();
        }

        /// <summary>
        /// Pages[1], Pages[2] and Pages[3] are taken as pages 2, 3 and 4. A page of another type
        /// casts to null, and the next member access throws into the catch.
        /// </summary>
        private void CalculateResult()
        {
            try
            {
                TpuWndConveyorWizardPage2 tpuWndConveyorWizardPage2 = TpuWndWizard.Pages[1] as TpuWndConveyorWizardPage2;
                TpuWndConveyorWizardPage3 tpuWndConveyorWizardPage3 = TpuWndWizard.Pages[2] as TpuWndConveyorWizardPage3;
                TpuWndConveyorWizardPage4 tpuWndConveyorWizardPage4 = TpuWndWizard.Pages[3] as TpuWndConveyorWizardPage4;
                this._measuredDistance = WizardHelper.CalculateMeasuredDistance(tpuWndConveyorWizardPage2.TransWorld, tpuWndConveyorWizardPage3.TransWorld);
                // The count is the difference of the two encoder readings, e.g. 1000 then 6000
                // gives 5000.
                this._measuredCount = WizardHelper.CalculateMeasuredCount(tpuWndConveyorWizardPage2.TwoPhaseEncoderAccu, tpuWndConveyorWizardPage3.TwoPhaseEncoderAccu);
                this._transformation = WizardHelper.CalculateTransformation(tpuWndConveyorWizardPage2.TransWorld.Translation, tpuWndConveyorWizardPage2.TransBase.Translation, tpuWndConveyorWizardPage3.TransWorld.Translation, tpuWndConveyorWizardPage3.TransBase.Translation, tpuWndConveyorWizardPage4.TransWorld.Translation, tpuWndConveyorWizardPage4.TransBase.Translation, this.bRobotBase);
                double rx;
                double ry;
                // Only rz is pre-set; rx and ry are assigned only by ToEulerAngles inside the null
                // check, so the angles show only when a transformation exists.
                double rz = 0.0;
                if (this._transformation != null)
                {
                    // Angles come back in radians and are shown in degrees with one decimal and a
                    // degree sign.
                    this._transformation.Rotation.ToEulerAngles(out rx, out ry, out rz);
                    (tpuPropertyGrid.Items[1].Children[0] as TpuPropertyItem).Value = DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(DRAVEVIO.Robotics.Paint.Math.Math.RadToDeg(rx), "F01") + "°";
                    (tpuPropertyGrid.Items[1].Children[1] as TpuPropertyItem).Value = DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(DRAVEVIO.Robotics.Paint.Math.Math.RadToDeg(ry), "F01") + "°";
                    (tpuPropertyGrid.Items[1].Children[2] as TpuPropertyItem).Value = DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(DRAVEVIO.Robotics.Paint.Math.Math.RadToDeg(rz), "F01") + "°";
                    tpuPropertyGrid.Invalidate();
                }
                // Counts per metre treats the distance as millimetres: 5000 counts over 500 mm
                // give 5000 / 0.5 = 10000, formatted without decimals.
                this._curveFactor = WizardHelper.CalculateCurveFactor(this._measuredDistance, this._measuredCount);
                (tpuPropertyGrid.Items[0] as TpuPropertyItem).Value = DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(WizardHelper.CalculateCountsPerMeter(this._measuredCount, this._measuredDistance), "F0");
                // The count is checked first, so a too-short conveyor move is reported even if the
                // robot distance is also too small. A negative count from moving the conveyor
                // backwards fails this test too, and either failure disables Next.
                if (this._measuredCount < 1.0)
                {
                    TpuWndWizard.TpuShowPopup(new TpuPopupMessage(this.GetString("ConveyorDistanceTooSmall"), Buttons.Ok | Buttons.IconWarning, Buttons.Ok));
                    this.NextButtonEnabled = false;
                }
                else if (this._measuredDistance < 1.0)
                {
                    TpuWndWizard.TpuShowPopup(new TpuPopupMessage(this.GetString("RobotDistanceTooSmall"), Buttons.Ok | Buttons.IconWarning, Buttons.Ok));
                    this.NextButtonEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls stack down the page at y 4, 110, 130, 150 and 170 with tab indexes 0 to 4. Each
        /// checkbox and radio button gets its Checked value before its handler is attached, so
        /// building the page triggers no handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbRotation = new TpuCheckbox();
            this.cbTranslation = new TpuCheckbox();
            this.tpuPropertyGrid = new TpuPropertyGrid();
            this.rbRobotBase = new TpuRadioButton();
            this.rbConveyorBase = new TpuRadioButton();
            base.SuspendLayout();
            this.tpuPropertyGrid.AlwaysShowCursor = false;
            this.tpuPropertyGrid.Border = true;
            this.tpuPropertyGrid.DoubleBuffered = false;
            this.tpuPropertyGrid.Location = new Point(4, 4);
            this.tpuPropertyGrid.Name = "tpuPropertyGrid";
            this.tpuPropertyGrid.ReadOnly = false;
            this.tpuPropertyGrid.ShowTypeColumn = false;
            this.tpuPropertyGrid.Size = new Size(222, 105);
            this.tpuPropertyGrid.TabIndex = 0;
            this.tpuPropertyGrid.Text = "";
            this.tpuPropertyGrid.Transparent = false;
            this.tpuPropertyGrid.WidthName = 140;
            this.cbTranslation.BackColor = Color.White;
            this.cbTranslation.BorderFrame = BorderFrame.Rectangle;
            this.cbTranslation.Checked = true;
            this.cbTranslation.DoubleBuffered = true;
            this.cbTranslation.Location = new Point(4, 110);
            this.cbTranslation.Name = "cbTranslation";
            this.cbTranslation.Size = new Size(222, 20);
            this.cbTranslation.TabIndex = 1;
            this.cbTranslation.Text = "Include translation (Tx, Ty, Tz)";
            this.cbTranslation.TextAlign = TpuCheckbox.TextAlignment.middleLeft;
            this.cbTranslation.Transparent = true;
            this.cbTranslation.CheckChanged += cbTranslation_CheckChanged;
            this.cbRotation.BackColor = Color.White;
            this.cbRotation.BorderFrame = BorderFrame.Rectangle;
            this.cbRotation.Checked = true;
            this.cbRotation.DoubleBuffered = true;
            this.cbRotation.Location = new Point(4, 130);
            this.cbRotation.Name = "cbRotation";
            this.cbRotation.Size = new Size(222, 20);
            this.cbRotation.TabIndex = 2;
            this.cbRotation.Text = "Include rotation (Rx, Ry, Rz)";
            this.cbRotation.TextAlign = TpuCheckbox.TextAlignment.middleLeft;
            this.cbRotation.Transparent = true;
            this.cbRotation.CheckChanged += cbRotation_CheckChanged;
            this.rbRobotBase.BorderFrame = BorderFrame.Rectangle;
            this.rbRobotBase.Checked = true;
            this.rbRobotBase.CheckedChanged += rbRobotBase_CheckedChanged;
            this.rbRobotBase.DoubleBuffered = true;
            this.rbRobotBase.Location = new Point(4, 150);
            this.rbRobotBase.Name = "_rbRobotBase";
            this.rbRobotBase.Size = new Size(222, 20);
            this.rbRobotBase.TabIndex = 3;
            this.rbRobotBase.Text = "Apply on Robot Base Frame";
            this.rbRobotBase.LineAlignment = StringAlignment.Center;
            this.rbRobotBase.Alignment = StringAlignment.Near;
            this.rbRobotBase.Transparent = false;
            this.rbConveyorBase.BorderFrame = BorderFrame.Rectangle;
            this.rbConveyorBase.Checked = false;
            this.rbConveyorBase.CheckedChanged += rbConveyorBase_CheckedChanged;
            this.rbConveyorBase.DoubleBuffered = true;
            this.rbConveyorBase.Location = new Point(4, 170);
            this.rbConveyorBase.Name = "_rbConveyorBase";
            this.rbConveyorBase.Size = new Size(222, 20);
            this.rbConveyorBase.TabIndex = 4;
            this.rbConveyorBase.Text = "Apply on Conveyor Base Frame";
            this.rbConveyorBase.LineAlignment = StringAlignment.Center;
            this.rbConveyorBase.Alignment = StringAlignment.Near;
            this.rbConveyorBase.Transparent = false;
            base.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            base.Controls.Add(this.tpuPropertyGrid);
            base.Controls.Add(this.cbTranslation);
            base.Controls.Add(this.cbRotation);
            base.Controls.Add(this.rbRobotBase);
            base.Controls.Add(this.rbConveyorBase);
            base.Name = "TpuWndConveyorWizardPage5";
            base.ResumeLayout(false);
        }
    }
}
