/*
 * Shared base for the conveyor wizard pages: holds the conveyor passed at construction and the
 * wizard handed in by Activate, and switches that wizard's "Next" shortcut on or off.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
	internal class TpuWndConveyorWizardPageBase : TpuWndWizardPage 
	{
		private DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor m_Conveyor;
		/// <summary>
		/// Null until Activate runs; before that, NextButtonEnabled throws a
		/// NullReferenceException.
		/// </summary>
		private TpuWndWizard m_TpuWndWizard;		
		
		public DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor Conveyor 
		{
			get 
			{
				return m_Conveyor;
			}
		}
		
		public TpuWndWizard TpuWndWizard 
		{
			get 
			{
				return m_TpuWndWizard;
			}
		}
		
		#region Constructors

		internal TpuWndConveyorWizardPageBase(DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor conveyor) 
		{
			m_Conveyor = conveyor;
		}
		#endregion

		public override void Activate(TpuWndWizard wizard)
		{
			base.Activate(wizard);
			m_TpuWndWizard = wizard;
		}

		/// <summary>
		/// Reads false when the menu has no "Next" item, and a set is then ignored; Invalidate
		/// redraws the item after a change.
		/// </summary>
		internal bool NextButtonEnabled 
		{
			get 
			{
				TpuShortcutBar.TpuShortcut item = TpuWndWizard.Menu.GetItem("Next");
				return (item != null && item.Enabled);
			}
			set 
			{
				TpuShortcutBar.TpuShortcut item = TpuWndWizard.Menu.GetItem("Next");
				if (item != null) 
				{
					item.Enabled = value;
					item.Invalidate();
				}
			}
		}
	}
}
