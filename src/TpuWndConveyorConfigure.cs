/*
 * Shows a teach pendant screen that lists conveyors and lets the operator view and edit the
 * tracking parameters of the selected one. Choosing a conveyor queues CollectParameters, which
 * makes it the active conveyor, gathers the PIB parameter sets of its tracker and its min/max
 * distance attribute, and posts grid rows back to the UI thread. Tapping a row opens a numeric
 * pad, and its result flows through TpuPopupFinished into Activate, which saves the value. The
 * Measure command opens a five-page wizard; when it closes, UpdateConveyorWizardValues computes a
 * curve factor and writes base frame values to the controller configuration. Grid cell tags are
 * the shared state: column 0 holds the owning EditParameters or Attribute, and column 1 holds the
 * EditParameter or the attribute key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.Convert;
using DRAVEVIO.Robotics.Paint.PIB;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.Internal;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Paint.Base;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;
using DRAVEVIO.Robotics.Paint.Math;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
	using Conveyor = DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor;
	using Attribute = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute;
	using Convert = DRAVEVIO.Robotics.Paint.Convert.Convert;
	using Device = ici.ips.Device;

	public class TpuWndConveyorConfigure : TpuWindowBasePaint
	{
		/// <summary>
		/// Name of the curve factor parameter. It is matched case-insensitively by the unit
		/// conversions and also serves as the string key for its label.
		/// </summary>
		private const string _strCurveFactor = "Factor";
		/// <summary>
		/// Controller option that must be present for Valid to report this screen as usable.
		/// </summary>
		private const string _optionName = "Conveyor Tracking on PIB";
		
		private System.ComponentModel.IContainer components;

		private TpuGrid gridData;
		private TpuListBox lbConveyors;
		private TpuLabel lblTxtConveyor;

		public TpuWndConveyorConfigure() : base() 
		{
			InitializeComponent();
		}

		#region TPU overrides

		/// <summary>
		/// Fails when the base fails or when no active conveyor exists. Exceptions are logged and
		/// also reported as false.
		/// </summary>
		protected override bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration) 
		{
			try
			{
				if (!base.TpuInitialize(iTpuApplication, xmlConfiguration))
					return false;

				return PaintController.ActiveConveyor != null;
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
				return false;
			}
		}

		/// <summary>
		/// Row 0 is the header row (RowsHeader is 1), so SetSize(3,1) leaves only the header; data
		/// rows are appended later by AddParametersToGrid and AddAttributeToGrid.
		/// </summary>
		protected override void TpuActivate() 
		{
			try
			{
				base.TpuActivate();

				// configure grid
				gridData.SetSize(3,1);
				gridData.Items.GetColumnInfo(0).Width = 152;
				gridData.Items.GetColumnInfo(1).Width = 80;
				gridData.Items.GetColumnInfo(2).Width = 80;
				gridData.Items[0,0].Text = GetString("Parameter");
				gridData.Items[1,0].Text = GetString("Value");
				gridData.Items[2,0].Text = GetString("Unit");
				gridData.Items.GetColumnInfo(0).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Left;
				gridData.Items.GetColumnInfo(1).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Right;
				gridData.Items.GetColumnInfo(2).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Left;
				gridData.TpuInvalidate();
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// The view stays disabled until TpuInitializeDataFinished enables it. Both calls are
		/// posted to the UI thread in this order, so InitCursor runs after the list has been
		/// filled. The method returns null, so no data object is passed on.
		/// </summary>
		protected override object TpuInitializeData() 
		{
			try
			{
				base.TpuInitializeData();

				base.EnableView(false);

				this.BeginInvoke(new Handler<IList<Conveyor>>(FillConveyors), new object[]{PaintController.Conveyors});
				this.BeginInvoke(new Handler(InitCursor));
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}

			return null;
		}
		protected override void TpuInitializeDataFinished(object data) 
		{
			try
			{
				base.TpuInitializeDataFinished(data);

				base.EnableView(true);
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// Clearing both controls lets the next activation refill them from scratch.
		/// </summary>
		protected override void TpuDeactivate() 
		{
			try
			{
				base.TpuDeactivate();   // Always call base first
				gridData.Items.Clear();
				lbConveyors.Items.Clear();
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// Only "Measure" is handled here. Each wizard page receives the current active conveyor,
		/// and the results are read back in TpuFinishedChildWindow once the wizard closes.
		/// </summary>
		public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender) 
		{
			base.OnTpuCommand(sender);	

			try
			{
				switch (sender.ID) 
				{
					case "Measure":
						try
						{
							TpuWndWizard wndWizard = new TpuWndWizard();
							wndWizard.SetTitle(GetString("Wizard"));
							wndWizard.SetIcon(new System.Drawing.Bitmap(ResourceFolder+"MagicWand32.gif"));
							wndWizard.AddPage(new TpuWndConveyorWizardPage1(PaintController.ActiveConveyor));
							wndWizard.AddPage(new TpuWndConveyorWizardPage2(PaintController.ActiveConveyor));
							wndWizard.AddPage(new TpuWndConveyorWizardPage3(PaintController.ActiveConveyor));
							wndWizard.AddPage(new TpuWndConveyorWizardPage4(PaintController.ActiveConveyor));
							wndWizard.AddPage(new TpuWndConveyorWizardPage5(PaintController.ActiveConveyor));
							TpuShowWindow(wndWizard);
						}
						catch (Exception ex)
						{
							Logging.Log.Exception(ex);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		#endregion

		/// <summary>
		/// Selects the active conveyor's entry by its name after the list is filled.
		/// </summary>
		private void FillConveyors(IList<Conveyor> lstConveyors)
		{
			try
			{
				lbConveyors.AddFrom(lstConveyors);

				if (PaintController.ActiveConveyor != null)
					lbConveyors.SelectedText = PaintController.ActiveConveyor.Name;
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// When raised off the UI thread, the handler re-posts itself and returns. The pad starts
		/// from the value column and is labelled with the parameter column. The row index is stored
		/// as the pad's tag so TpuPopupFinished can find the row again.
		/// </summary>
		private void gridData_OnEnter()
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new TpuGrid.TpuGrid_OnEnter(gridData_OnEnter));
					return;
				}

				TpuShowPopup(TpuPopupNumPad.Instance.Set(Convert.ToDouble(gridData.Items[1,gridData.Row].Text), 
					gridData.Items[0,gridData.Row].Text + ":",
					gridData.Row));
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// Calls the cursor handler directly with the current cursor, so the active conveyor's
		/// parameters load when the screen opens.
		/// </summary>
		private void InitCursor()
		{
			try
			{
				if (PaintController.ActiveConveyor != null)
				{
					lbConveyors.SelectedText = PaintController.ActiveConveyor.Name;
					lbConveyors_OnCursorChanged(lbConveyors.Cursor);
				}
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// The tag in column 0 chooses the path: an EditParameters set saves and activates a PIB
		/// parameter, and an Attribute writes configuration. A row with neither tag changes
		/// nothing.
		/// </summary>
		private void Activate(int row, double value)
		{
			try
			{
				EditParameters parameters = gridData.Items[0,row].Tag as EditParameters;
				if (parameters != null)
				{
					EditParameter editParameter = gridData.Items[1,row].Tag as EditParameter;
					// The typed value is converted to controller units before saving; the cell is
					// then redrawn from the stored value, so it shows what was actually kept. A
					// failed save puts the stored value back and says so.
					object stored = editParameter.Value;
					// For Factor, typing 2000 (counts per metre) stores 1/(2000/1000) = 0.5. Other
					// parameters are stored as typed.
					editParameter.Value = ToMmPerCount(editParameter, value);
					if (parameters.Save())
					{
						// Activation runs only after a successful save. If activation fails, the
						// saved value stays in place.
						if (parameters.Activate())
							TpuShowMessage(GetString("ParameterChangedAndActivated"), enumIndicatorType.Ok);
						else
							TpuShowMessage(GetString("ErrorActivatingParameters"), enumIndicatorType.Error);
					}
					else
					{
						editParameter.Value = stored;
						TpuShowMessage(GetString("ErrorActivatingParameters"), enumIndicatorType.Error);
					}

					// The redraw uses the default Convert.ToString overload, unlike the
					// six-decimal form used when the rows are first added.
					gridData.Items[1,row].Text = Convert.ToString(ToCountsPerMeter(editParameter));
					gridData.InvalidateCell(1,row);
				}
				else
				{
					Attribute attribute = gridData.Items[0,row].Tag as Attribute;
					if (attribute != null)
					{
						// The write happens only if master access is granted; otherwise nothing
						// changes and no message is shown. The value is truncated to an int first,
						// so 12.7 is written as "12". Master access is released straight after
						// Set.
						if (Controller.Configuration.RequestMaster())
						{
							string tag = gridData.Items[1,row].Tag as string;
							attribute.Set(tag, ((int)value).ToString());
							Controller.Configuration.ReleaseMaster();

							gridData.Items[1,row].Text = attribute.GetValue(tag);
							gridData.InvalidateCell(1,row);
							TpuShowPopup(new TpuPopupMessage(GetString("WarmStartRequired"), Buttons.OK | Buttons.IconWarning, Buttons.OK));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		protected override void TpuPopupFinished(TpuPopupBase tpuPopup)
		{
			try
			{
				base.TpuPopupFinished(tpuPopup);

				TpuPopupNumPad popupNumPad = tpuPopup as TpuPopupNumPad;

				if (popupNumPad != null)
				{
					// Stays -1 when the pad carries no row tag; Activate then reads cell tags at
					// row -1 inside its own try block.
					int iRow = -1;
					if (popupNumPad.Tag != null)
						iRow = (int)popupNumPad.Tag;

					Activate(iRow, popupNumPad.Value);
				}

			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		protected override void TpuFinishedChildWindow(TpuWindowBase child)
		{
			try
			{
				base.TpuFinishedChildWindow(child);

				// Runs for every child window that finishes. UpdateConveyorWizardValues drops
				// anything that is not a completed wizard.
				QueueJob(new WorkHandler(UpdateConveyorWizardValues), child);
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// UI work goes through Invoke and BeginInvoke, because this runs as a queued job. Every
		/// early exit hides the busy message first. bDone chains the writes, so after the first
		/// failed step all later steps are skipped and an error is shown at the end.
		/// </summary>
		private void UpdateConveyorWizardValues(object obj)
		{
			TpuWndWizard tpuWndWizard       = obj as TpuWndWizard;
			TpuWndConveyorWizardPage5 page5 = null;
			Conveyor activeConveyor         = PaintController.ActiveConveyor;
			bool bDone                      = true;

			double factor                   = 0;

			this.Invoke(new Handler<enumIndicatorText>(TpuShowWaitingMessage), new object[]{enumIndicatorText.Busy});

			if (tpuWndWizard == null)
			{
				// lost pointer to the wizard
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"tpuWndWizard == null" );
				this.Invoke(new Handler(TpuHideMessage));
				return;
			}
			if (tpuWndWizard.Result != DialogResult.OK)
			{
				// cancelled
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"tpuWndWizard.Result != OK" );
				this.Invoke(new Handler(TpuHideMessage));
				return;
			}
			if (activeConveyor == null) 
			{
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"activeConveyor == null" );
				this.Invoke(new Handler(TpuHideMessage));
				return;
			}
			if (tpuWndWizard.Pages.Count > 4)
				page5 = tpuWndWizard.Pages[4] as TpuWndConveyorWizardPage5;

			if (page5 == null)
			{
				// lost pointer to page 5
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"tpuWndConveyorWizardPage5 == null" );
				this.Invoke(new Handler(TpuHideMessage));
				return;
			}

			// A. set curve factor
			factor = WizardHelper.CalculateCurveFactor(page5.MeasuredDistance, page5.MeasuredCount);
			// The helper signals a zero divisor with -1; nothing is written in that case.
			if (factor == -1)
			{
				// division by zero
				this.Invoke(new Handler(TpuHideMessage));
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"WizardHelper.CalculateCurveFactor(...) returned -1, DivisionByZero" );
				this.BeginInvoke(new Handler<string>(ShowPopupError), new object[]{GetString("DivisionByZero")});
				return;
			}

			// apply new curvefactor
			if (bDone)
				bDone = WizardHelper.ApplyCurveFactor(factor, GetTrackerParameterSets(activeConveyor));

			// The MOC domain with its ROBOT and SINGLE types must all exist before any base frame
			// is written.
			DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Domain domain = WizardHelper.GetConfigurationDomain(Controller.Configuration,"MOC");
			DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Type   typeRobot  = WizardHelper.GetConfigurationType(domain, "ROBOT");
			DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Type   typeSingle = WizardHelper.GetConfigurationType(domain, "SINGLE");
			
			if (domain == null || typeRobot == null || typeSingle == null)
			{
				this.Invoke(new Handler(TpuHideMessage));
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"domain == null || typeRobot == null || typeSingle == null" );
				this.BeginInvoke(new Handler<string>(ShowPopupError), new object[]{GetString("ErrorActivatingParameters")});
				return;
			}
			

			DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributeRob = WizardHelper.GetConfigurationAttribute(typeRobot, "ROB_1");
			// The conveyor's SINGLE entry is looked up by the conveyor's name.
			DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributeCnv = WizardHelper.GetConfigurationAttribute(typeSingle, activeConveyor.Name);
			if (attributeRob == null || attributeCnv == null)
			{
				this.Invoke(new Handler(TpuHideMessage));
				Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"attributeRob == null || attributeCnv == null" );
				this.BeginInvoke(new Handler<string>(ShowPopupError), new object[]{GetString("ErrorActivatingParameters")});
				return;
			}
			
			// Translation and rotation can each be chosen separately; the master lock is requested
			// before writing and released once at the end, whichever branches ran, or before an
			// early return.
			if (page5.SetTranslation)
			{
				if (!Controller.Configuration.IsMaster)
					Controller.Configuration.RequestMaster();
				// When ROB_1's base frame is coordinated by an external axis, the robot-side
				// translation goes to that axis's SINGLE entry instead of to ROB_1. The lock is
				// released on this branch's early return.
				if (WizardHelper.IsBaseFrameCoordinatedByExternalAxis(attributeRob))
				{
					DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributeAx7 = WizardHelper.GetConfigurationAttribute(typeSingle, WizardHelper.GetBaseFrameCoordinatedBy(attributeRob));
					if (attributeAx7 == null)
					{
						if (Controller.Configuration.IsMaster)
							Controller.Configuration.ReleaseMaster();
						this.Invoke(new Handler(TpuHideMessage));
						Logging.Log.Msg(Logging.Log.Severity.Warning, this.GetType().ToString()+"attributeAx7 == null" );
						this.BeginInvoke(new Handler<string>(ShowPopupError), new object[]{GetString("ErrorActivatingParameters")});
						return;
					}
					// The base frame is coordinated by and external axis
					if (page5.RobotBase)
					{
						// set robot values
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, page5.Transformation.Translation, attributeAx7);
						// After the measured offset is written on the robot side, the conveyor's
						// base frame position is set to zero, so the offset is held in one place
						// only.
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, new Vector(0,0,0), attributeCnv);
					}
					else
					{
						// set conveyor values
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, page5.Transformation.Translation, attributeCnv);
					}
				}
				else
				{
					if (page5.RobotBase)
					{
						// set robot values
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, page5.Transformation.Translation, attributeRob);
						// Same pairing as above: ROB_1 takes the measured translation and the
						// conveyor is zeroed.
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, new Vector(0,0,0), attributeCnv);
					}
					else
					{
						// set conveyor values
						if (bDone)
							bDone = WizardHelper.SetBaseFramePos(Controller.Configuration, page5.Transformation.Translation, attributeCnv);
					}
				}
	
			}

			// Rotation is never routed through the external-axis check; it always goes to ROB_1 or
			// to the conveyor. When ROB_1 takes it, the conveyor's orientation is reset to
			// Rotation(1,0,0,0).
			if (page5.SetRotation)
			{
				if (!Controller.Configuration.IsMaster)
					Controller.Configuration.RequestMaster();
				if (page5.RobotBase)
				{
					// set robot values
					if (bDone)
						bDone = WizardHelper.SetBaseFrameOrient(Controller.Configuration, page5.Transformation.Rotation, attributeRob);
					if (bDone)
						bDone = WizardHelper.SetBaseFrameOrient(Controller.Configuration, new Rotation(1,0,0,0), attributeCnv);
				}
				else
				{
					// set conveyor values
					if (bDone)
						bDone = WizardHelper.SetBaseFrameOrient(Controller.Configuration, page5.Transformation.Rotation, attributeCnv);
				}
			}

			// release master
			if (Controller.Configuration.IsMaster)
				Controller. Configuration.ReleaseMaster();
		
			// The busy message is hidden before the result popup is posted.
			this.Invoke(new Handler(TpuHideMessage));

			if (!bDone)
			{
				this.BeginInvoke(new Handler<string>(ShowPopupError), new object[]{GetString("ErrorActivatingParameters")});
				return;
			}
			
			this.BeginInvoke(new Handler<string>(ShowPopupWarmstart), new object[]{GetString("WarmStartRequired")});
			Logging.Log.Msg(Logging.Log.Severity.Information, this.GetType().ToString()+"Activated, WarmStartRequired" );
		}

		private void ShowPopupWarmstart(string message)
		{
			TpuShowPopup(new TpuPopupMessage(message, Buttons.OK | Buttons.IconWarning, Buttons.OK));
		}

		private void ShowPopupError(string message)
		{
			TpuShowPopup(new TpuPopupMessage(message, Buttons.OK | Buttons.IconError, Buttons.OK));
		}

		/// <summary>
		/// TruncRows(1) keeps only the header row, so stale rows disappear even if no new data
		/// arrives. A cursor past the last item is ignored, and the item's tag is handed to the
		/// background job.
		/// </summary>
		private void lbConveyors_OnCursorChanged(int cursor)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new TpuListBox.TpuListBox_OnCursorChanged(lbConveyors_OnCursorChanged), new object[]{cursor});
					return;
				}

				gridData.Items.TruncRows(1);

				if (lbConveyors == null) return;
				if (cursor > lbConveyors.Items.Count-1) return;

				TpuListBox.TpuListBoxItem item = lbConveyors.Items[cursor];
				if (item != null)
					QueueJob(new WorkHandler(CollectParameters), item.Tag);
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// Besides filling the grid, this sets the active conveyor, which the Measure wizard and
		/// the initial selection depend on. Rows are posted to the UI thread in order: parameter
		/// sets first, attribute rows last.
		/// </summary>
		private void CollectParameters(object obj) 
		{
			try
			{
				this.Invoke(new Handler<enumIndicatorText>(TpuShowWaitingMessage), new object[]{enumIndicatorText.Busy});

				Conveyor conveyor = obj as Conveyor;

				if (conveyor == null)
					return;

				PaintController.ActiveConveyor = conveyor;

				List<DRAVEVIO.Robotics.Paint.PIB.EditParameters> listValues = GetTrackerParameterSets(conveyor);

				foreach (DRAVEVIO.Robotics.Paint.PIB.EditParameters value in listValues)
				{
					this.BeginInvoke(new Handler<DRAVEVIO.Robotics.Paint.PIB.EditParameters>(AddParametersToGrid), new object[]{value});
				}

				Attribute attribute = conveyor.Attribute;
				this.BeginInvoke(new Handler<Attribute>(AddAttributeToGrid), new object[]{attribute});

				this.Invoke(new Handler(TpuHideMessage));

			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}
		/// <summary>
		/// Walks the PIB devices and stops at the first one that has any parameter owned by the
		/// conveyor's tracker, comparing names case-insensitively. The result is empty when there
		/// is no conveyor, no tracker, no matching device, or an exception.
		/// </summary>
		private List<EditParameters> GetTrackerParameterSets(Conveyor conveyor)
		{
			try
			{
				List<EditParameters> list = new List<EditParameters>();

				if (conveyor == null || conveyor.Tracker == null)
					return list;

				Device[] aDevices = TpuWindowBasePaint.PIB.Parameters.GetDevices();

				foreach (Device device in aDevices)
				{
					IList<EditParameters> lstEditParameters = device.GetParameters();
					bool bFound = false;
					foreach (EditParameters editParameters in lstEditParameters)
					{
						foreach (EditParameter parameter in editParameters)
						{
							if (parameter.Parameter != null && parameter.Parameter.Owner != null && parameter.Parameter.Owner.Name.Equals(conveyor.Tracker.Name, StringComparison.OrdinalIgnoreCase) )
							{
								bFound = true;
								// All sets of the device are added, not only the matching one.
								list.AddRange(lstEditParameters);
								break;
							}
						}
						if (bFound)
							break;
					}
					if (bFound)
						break;
				}
				return list;
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}

			return new List<EditParameters>();
		}

		/// <summary>
		/// Adds one row per parameter. Column 0 holds the whole set so Activate can call Save and
		/// Activate on it, and column 1 holds the single parameter whose value is changed. The unit
		/// cell stays empty when the signal has no unit.
		/// </summary>
		private void AddParametersToGrid(EditParameters parameters)
		{
			try
			{
				int iRow;

				foreach (EditParameter e in parameters.List)
				{
					iRow = gridData.Items.AddRow()-1;
					gridData.Items[0,iRow].Tag = parameters;
					gridData.Items[0,iRow].Text = TranslateParameterName(e.Name);
					gridData.Items[1,iRow].Text = Convert.ToString(ToCountsPerMeter(e), 6);        // Why 6, because the old dialog box was made whit 6 decimals!
					gridData.Items[1,iRow].Tag = e;  
					if (e.Signal.Unit != null)
						gridData.Items[2,iRow].Text = e.Signal.Unit;  
				}

				gridData.TpuInvalidate();
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}
		/// <summary>
		/// A row is added only for a non-empty value. Column 1 carries the key, so Activate writes
		/// back under the same name.
		/// </summary>
		private void AddAttributeToGrid(Attribute attribute)
		{
			try
			{
				if (attribute == null)
					return;

				int iRow;
				string strMin = attribute.GetValue("min_dist");
				string strMax = attribute.GetValue("max_dist");

				if (strMin.Length > 0)
				{
					iRow = gridData.Items.AddRow()-1;
					gridData.Items[0,iRow].Tag = attribute;
					gridData.Items[0,iRow].Text = TranslateParameterName("min_dist");
					gridData.Items[1,iRow].Tag = "min_dist";
					gridData.Items[1,iRow].Text = strMin;  
					gridData.Items[2,iRow].Text = "mm"; 
				}

				if (strMax.Length > 0)
				{
					iRow = gridData.Items.AddRow()-1;
					gridData.Items[0,iRow].Tag = attribute;
					gridData.Items[0,iRow].Text = TranslateParameterName("max_dist");
					gridData.Items[1,iRow].Tag = "max_dist";
					gridData.Items[1,iRow].Text = strMax;  
					gridData.Items[2,iRow].Text = "mm"; 
				}

				gridData.TpuInvalidate();
			}
			catch (Exception ex)
			{
				Logging.Log.Exception(ex);
			}
		}

		/// <summary>
		/// Matching ignores case; names without a translation are shown unchanged.
		/// </summary>
		private string TranslateParameterName(string name)
		{

			switch (name.ToLower()) 
			{
				case "min_dist":
					return GetString("min_dist");
				case "max_dist":
					return GetString("max_dist");
				case "factor":
					return GetString(_strCurveFactor);
				case "syncfilter":
					return GetString("SyncFilter");
				case "syncoffset":
					return GetString("SyncOffset");
				case "stwndwidth":
					return GetString("StWndWidth");
				default:
					return name;
			}
		}

		/// <summary>
		/// Factor is kept in millimetres per count but shown as counts per metre; for example, 0.5
		/// becomes 1/0.5*1000 = 2000. Zero maps to 0 to avoid dividing by zero. Value must hold a
		/// boxed double, because unboxing to double throws for any other type.
		/// </summary>
		private double ToCountsPerMeter(EditParameter parameter)
		{
			if (parameter.Name.Equals(_strCurveFactor, StringComparison.OrdinalIgnoreCase))
			{
				if ((double)parameter.Value == 0)
					return 0;
				else
					return 1/(double)parameter.Value*1000;
			}

			else
				return (double)parameter.Value;
		}
		/// <summary>
		/// This is the inverse of ToCountsPerMeter: 2000 becomes 1/(2000/1000) = 0.5, and zero
		/// stays zero, so a value survives the round trip.
		/// </summary>
		private double ToMmPerCount( EditParameter parameter, double value)
		{
			if (parameter.Name.Equals(_strCurveFactor, StringComparison.OrdinalIgnoreCase))
			{
				if (value == 0)
					return 0;
				else
					return 1/(value/1000);
			}

			else
				return value;
		}

		/// <summary>
		/// Disposes the designer container along with the base control.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The screen counts as valid only when the base is valid and the controller lists the
		/// conveyor tracking option.
		/// </summary>
		public override bool Valid
		{
			get
			{
				if (!base.Valid)
					return false;

				return DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller.HasOption(base.Controller.Options, _optionName);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gridData = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuGrid();
			this.lbConveyors = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuListBox();
			this.lblTxtConveyor = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
			this.SuspendLayout();
			// 
			// gridData
			// 
			this.gridData.BackColor = System.Drawing.Color.White;
			this.gridData.Background = System.Drawing.Color.White;
			this.gridData.Column = 0;
			this.gridData.ColumnsHeader = 0;
			this.gridData.DoubleBuffered = true;
			this.gridData.Location = new System.Drawing.Point(6, 30);
			this.gridData.Name = "gridData";
			this.gridData.Row = 0;
			this.gridData.RowsHeader = 1;
			this.gridData.ScrollBars = DRAVEVIO.Robotics.Paint.TPU.Controls.TpuScrollableControlBase.enumScrollBars.None;
			this.gridData.Size = new System.Drawing.Size(308, 162);
			this.gridData.TabIndex = 2;
			this.gridData.Transparent = false;
			this.gridData.WholeLineSelection = true;
			this.gridData.OnEnter += new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuGrid.TpuGrid_OnEnter(this.gridData_OnEnter);
			// 
			// lbConveyors
			// 
			this.lbConveyors.DoubleBuffered = false;
			this.lbConveyors.Location = new System.Drawing.Point(100, 6);
			this.lbConveyors.Name = "lbConveyors";
			this.lbConveyors.SelectedText = "";
			this.lbConveyors.Size = new System.Drawing.Size(214, 18);
			this.lbConveyors.TabIndex = 1;
			this.lbConveyors.Text = "";
			this.lbConveyors.Transparent = false;
			this.lbConveyors.OnCursorChanged += new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuListBox.TpuListBox_OnCursorChanged(this.lbConveyors_OnCursorChanged);
			// 
			// lblTxtConveyor
			// 
			this.lblTxtConveyor.Alignment = System.Drawing.StringAlignment.Near;
			this.lblTxtConveyor.BackColor = System.Drawing.Color.White;
			this.lblTxtConveyor.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
			this.lblTxtConveyor.DoubleBuffered = false;
			this.lblTxtConveyor.LineAlignment = System.Drawing.StringAlignment.Center;
			this.lblTxtConveyor.Location = new System.Drawing.Point(6, 6);
			this.lblTxtConveyor.Name = "lblTxtConveyor";
			this.lblTxtConveyor.Size = new System.Drawing.Size(94, 18);
			this.lblTxtConveyor.TabIndex = 0;
			this.lblTxtConveyor.Text = "Conveyor:";
			this.lblTxtConveyor.Transparent = true;
			// 
			// TpuWndConveyorConfigure
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblTxtConveyor);
			this.Controls.Add(this.lbConveyors);
			this.Controls.Add(this.gridData);
			this.Name = "TpuWndConveyorConfigure";
			this.Size = new System.Drawing.Size(320, 192);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
