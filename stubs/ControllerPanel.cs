// Stand-in for the robot controller's own panel (part of the controller stand-in): the user sets the
// TCP, the active conveyor's encoder count and its three signals here.
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.IPS.Util;
using IRC5Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
    public class ControllerPanel : Form
    {
        private static readonly string[] Names = { "TCP X (mm)", "TCP Y (mm)", "TCP Z (mm)", "Encoder count", "Position", "Connected", "WaitWObj" };
        private readonly IRC5Controller m_Controller;

        public ControllerPanel(IRC5Controller controller)
        {
            m_Controller = controller;
            Text = "Controller (stand-in)";
            ClientSize = new Size(260, Names.Length * 30 + 10);
            for (int i = 0; i < Names.Length; i++)
            {
                Label label = new Label();
                label.SetBounds(10, 10 + i * 30, 110, 24);
                label.Text = Names[i];
                TextBox field = new TextBox();
                field.SetBounds(120, 10 + i * 30, 130, 24);
                field.Text = Read(i).ToString(CultureInfo.InvariantCulture);
                int index = i;
                field.TextChanged += delegate
                {
                    double value;
                    if (double.TryParse(field.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        Write(index, value);
                };
                Controls.Add(label);
                Controls.Add(field);
            }
        }

        private MechanicalUnit Unit
        {
            get { return m_Controller.Motion.GetMechanicalUnit(m_Controller.Motion.Jogging.MechanicalUnit); }
        }

        private ici.ips.Signal Accu
        {
            get
            {
                Conveyor conveyor = m_Controller.PaintController.ActiveConveyor;
                if (conveyor == null || conveyor.Tracker == null || conveyor.Tracker.Encoder == null)
                    return null;
                return Util.FindSignal(conveyor.Tracker.Encoder.Signals, "Accu");
            }
        }

        private IOSystem.IOSignal Signal(int index)
        {
            Conveyor conveyor = m_Controller.PaintController.ActiveConveyor;
            if (conveyor == null)
                return null;
            return index == 4 ? conveyor.Position : index == 5 ? conveyor.Connected : conveyor.WaitWObj;
        }

        private double Read(int index)
        {
            if (index < 3)
                return Unit == null ? 0 : index == 0 ? Unit.Tcp.X : index == 1 ? Unit.Tcp.Y : Unit.Tcp.Z;
            if (index == 3)
                return Accu == null ? 0 : (double)Accu.Value;
            return Signal(index) == null ? 0 : Signal(index).Value;
        }

        private void Write(int index, double value)
        {
            if (index < 3 && Unit != null)
            {
                if (index == 0) Unit.Tcp.X = value;
                else if (index == 1) Unit.Tcp.Y = value;
                else Unit.Tcp.Z = value;
            }
            else if (index == 3 && Accu != null)
                Accu.Value = value;
            else if (index > 3 && Signal(index) != null)
                Signal(index).Value = value;
        }
    }
}
