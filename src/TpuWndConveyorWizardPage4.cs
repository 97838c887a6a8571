/*
 * Wizard page that, when ModPos is pressed, reads the pose of the mechanical unit being jogged in
 * work-object and base coordinates and shows the work-object X, Y and Z in a property grid. It
 * follows the same flow as the encoder-based page but reads no signal, so each capture with a
 * found unit replaces the stored pose. Next is enabled only once a pose exists. Activate must run
 * first so the base class can reach the wizard's menu.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Convert;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;
using System;
using System.Drawing;
using System.Windows.Forms;
using TpuController = DRAVEVIO.Robotics.Paint.TPU.Controller;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
	internal class TpuWndConveyorWizardPage4 : TpuWndConveyorWizardPageBase 
	{
		private Transformation _transWorld;
		private Transformation _transBase;
		private System.ComponentModel.IContainer components = null;
		private TpuTextBox tbDescription;
		private TpuLabel lblTitle;
		private TpuButton btnModPos;
		private TpuPropertyGrid tpuPropertyGrid;
		
		/// <summary>
		/// Null until the first capture; Next stays disabled while it is null.
		/// </summary>
		public Transformation TransWorld 
		{
			get 
			{
				return _transWorld;
			}
		}
		
		public Transformation TransBase 
		{
			get 
			{
				return _transBase;
			}
		}
		
		#region Constructors
		internal TpuWndConveyorWizardPage4(DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor conveyor) : base(conveyor) {
			try 
			{
				InitializeComponent();
				tpuPropertyGrid.SetTpuCanFocus(false);
				this.Text = lblTitle.Text;
			}
			catch (Exception e) 
			{
				Log.Exception(e);
			}
		}
		#endregion
		
		public override void Activate(TpuWndWizard wizard) 
		{
			// Storing the wizard in the base class comes first, since NextButtonEnabled uses its
			// menu.
			base.Activate(wizard);
			if (TransWorld == null) 
			{
				NextButtonEnabled = false;
			}
			TpuFocusControl(btnModPos);
		}
		
		protected override void TpuActivate() 
		{
			base.TpuActivate();
			
			// The three rows built here are the ones UpdatePropertyGrid writes by index.
			tpuPropertyGrid.Items.Clear();
			tpuPropertyGrid.Items.Add(new TpuPropertyItem(this.GetString("TxtPosition"), "", ""));
			tpuPropertyGrid.Items[0].Expanded = true;
			tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem("X", "-", "mm"));
			tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem("Y", "-", "mm"));
			tpuPropertyGrid.Items[0].Children.Add(new TpuPropertyItem("Z", "-", "mm"));
			
			UpdatePropertyGrid();
		}
		
		/// <summary>
		/// Writes the work-object translation into the rows and enables Next, or disables Next when
		/// no pose has been taken.
		/// </summary>
		private void UpdatePropertyGrid() 
		{
			if (TransWorld != null) 
			{
				(tpuPropertyGrid.Items[0].Children[0] as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.X, "F01");
				(tpuPropertyGrid.Items[0].Children[1] as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.Y, "F01");
				(tpuPropertyGrid.Items[0].Children[2] as TpuPropertyItem).Value = Convert.Convert.ToString(TransWorld.Translation.Z, "F01");
				tpuPropertyGrid.Invalidate();
				NextButtonEnabled = true;
			}
			else
			{
				NextButtonEnabled = false;
			}
		}

		private void btnModPos_OnEnter(TpuButton sender, TpuKeyEventArgs value) 
		{
			try
			{
				if (InvokeRequired)
				{
					// Re-posts to the UI thread so the fields and grid are changed only there.
					BeginInvoke(new EventHandler<TpuButton, TpuKeyEventArgs>(btnModPos_OnEnter), new object[] { sender, value });
					return;
				}
				MechanicalUnit mu = TpuController.GetController().Motion.GetMechanicalUnit(TpuController.GetController().Motion.Jogging.MechanicalUnit);
				// Without a jogged unit the old pose stays, and the grid is still refreshed from
				// it.
				if (mu != null)
				{
					_transWorld = mu.GetPosition(CoordinateSystem.Wobj, "wobj0", mu.Tool);
					_transBase = mu.GetPosition(CoordinateSystem.Base, "wobj0", mu.Tool);
				}
				UpdatePropertyGrid();
			}
			catch (Exception e)
			{
				// Errors from the controller or the grid are logged, not raised.
				Log.Exception(e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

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
			this.tbDescription.Alignment = StringAlignment.Near;
			this.tbDescription.BackColor = System.Drawing.Color.White;
			this.tbDescription.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
			this.tbDescription.DoubleBuffered = false;
			this.tbDescription.LineAlignment = StringAlignment.Near;
			this.tbDescription.Location = new System.Drawing.Point(9, 30);
			this.tbDescription.Name = "tbDescription";
			this.tbDescription.ScrollBars = DRAVEVIO.Robotics.Paint.TPU.Controls.TpuScrollableControlBase.enumScrollBars.None;
			this.tbDescription.Size = new System.Drawing.Size(212, 51);
			this.tbDescription.TabIndex = 1;
			this.tbDescription.Text = "Move the robot and point the TCP in positive Y direction (left).";
			this.tbDescription.Transparent = true;
			// 
			// lblTitle
			// 
			this.lblTitle.Alignment = StringAlignment.Center;
			this.lblTitle.BackColor = System.Drawing.Color.White;
			this.lblTitle.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
			this.lblTitle.DoubleBuffered = true;
			this.lblTitle.LineAlignment = StringAlignment.Center;
			this.lblTitle.Location = new System.Drawing.Point(4, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(223, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Point3";
			this.lblTitle.Transparent = true;
			// 
			// btnModPos
			// 
			this.btnModPos.Alignment = StringAlignment.Center;
			this.btnModPos.DoubleBuffered = true;
			this.btnModPos.LineAlignment = StringAlignment.Center;
			this.btnModPos.Location = new System.Drawing.Point(78, 166);
			this.btnModPos.Name = "btnModPos";
			this.btnModPos.Size = new System.Drawing.Size(75, 24);
			this.btnModPos.TabIndex = 3;
			this.btnModPos.Text = "ModPos";
			this.btnModPos.Transparent = false;
			this.btnModPos.OnEnter += new EventHandler<TpuButton,TpuKeyEventArgs>(this.btnModPos_OnEnter);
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
			// TpuWndConveyorWizardPage4
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tpuPropertyGrid);
			this.Controls.Add(this.btnModPos);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.tbDescription);
			this.Name = "TpuWndConveyorWizardPage4";
			this.Size = new System.Drawing.Size(230, 192);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
