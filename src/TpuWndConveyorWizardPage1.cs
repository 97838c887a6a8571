/*
 * Shows the first, welcome page of the conveyor wizard: a fixed description and a title. The
 * constructor copies the form's Text, set to "Welcome" by InitializeComponent, into the title
 * label. The page asks for no input, so Activate enables Next every time the page is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;

using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
    internal class TpuWndConveyorWizardPage1 : TpuWndConveyorWizardPageBase
    {
        // Components
        private IContainer                  components;

        // Components Designer
        private TpuTextBox                  tbDescription;
        private TpuLabel lblTitle;

        internal TpuWndConveyorWizardPage1(DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor conveyor)
            : base(conveyor)
        {
            try
            {
                InitializeComponent();
                // Text is only assigned inside InitializeComponent, so this copy must come after
                // that call.
                lblTitle.Text = Text;
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        public override void Activate(TpuWndWizard wizard)
        {
            base.Activate(wizard);
            // Set on every activation, overriding whatever the base Activate left, because this
            // page has nothing to fill in.
            NextButtonEnabled = true;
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
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tbDescription = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuTextBox();
            this.lblTitle = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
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
            this.tbDescription.Size = new System.Drawing.Size(212, 162);
            this.tbDescription.TabIndex = 10;
            this.tbDescription.Text = "Welcome to the conveyor wizard.\nThe wizard will guide you to record two points o" +
    "n a conveyor and calculate the counts per meter using the robot as a measurement" +
    " tool.";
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
            this.lblTitle.Size = new System.Drawing.Size(230, 24);
            this.lblTitle.TabIndex = 11;
            this.lblTitle.Transparent = true;
            // 
            // TpuWndConveyorWizardPage1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.tbDescription);
            this.Name = "TpuWndConveyorWizardPage1";
            this.Text = "Welcome";
            this.Size = new System.Drawing.Size(230, 192);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
