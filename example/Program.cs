// The pendant host's part: creates the stand-in controller with two conveyors, opens the conveyor
// configuration screen (with its Measure command) and the status window in the pendant frame, and
// shows the controller panel.
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.PIB;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor;
using ici.ips;
using IRC5Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;
using CfgAttribute = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            IRC5Controller controller = CreateController();
            DRAVEVIO.Robotics.Paint.TPU.Controller.Connect(controller);
            TpuFrame frame = new TpuFrame();
            frame.Show();
            OpenConfiguration(frame);
            OpenStatus(frame);
            ControllerPanel panel = new ControllerPanel(controller);
            panel.StartPosition = FormStartPosition.Manual;
            panel.Location = new System.Drawing.Point(frame.Right + 10, frame.Top);
            panel.Show();
            Application.Run(frame);
        }

        public static IRC5Controller CreateController()
        {
            IRC5Controller controller = new IRC5Controller();
            controller.Options.Add("Conveyor Tracking on PIB");
            CfgAttribute robot = controller.Configuration.Instance("MOC", "ROBOT", "ROB_1");
            SetBaseFrame(robot);
            robot.Set("base_frame_coordinated", "");
            controller.Motion.Units.Add(new MechanicalUnit("ROB_1", "tool0", new Vector(0, 0, 0)));
            controller.Motion.Jogging.MechanicalUnit = "ROB_1";
            for (int i = 1; i <= 2; i++)
            {
                Conveyor conveyor = new Conveyor("CNV" + i);
                conveyor.Attribute = controller.Configuration.Instance("MOC", "SINGLE", conveyor.Name);
                SetBaseFrame(conveyor.Attribute);
                conveyor.Attribute.Set("min_dist", "100");
                conveyor.Attribute.Set("max_dist", "2000");
                Device encoder = new Device("Encoder" + i);
                encoder.Signals.Add(new Signal("Accu", 0.0, "counts"));
                conveyor.Tracker = new ConveyorTracker("Tracker" + i, encoder);
                encoder.AddParameters(conveyor.Tracker, new Signal("Factor", 0.05, "counts/m"), new Signal("SyncFilter", 1.0, ""),
                    new Signal("SyncOffset", 0.0, "mm"), new Signal("StWndWidth", 100.0, "mm"));
                controller.PIB.Parameters.Add(encoder);
                controller.PaintController.Conveyors.Add(conveyor);
            }
            controller.PaintController.ActiveConveyor = controller.PaintController.Conveyors[0];
            return controller;
        }

        private static void SetBaseFrame(CfgAttribute instance)
        {
            foreach (string axis in new[] { "x", "y", "z" })
                instance.Set("base_frame_pos_" + axis, "0");
            for (int u = 0; u < 4; u++)
                instance.Set("base_frame_orient_u" + u, u == 0 ? "1" : "0");
        }

        public static TpuWndConveyorConfigure OpenConfiguration(TpuFrame frame)
        {
            TpuWndConveyorConfigure window = new TpuWndConveyorConfigure();
            window.Menu.Add("Measure", "Measure");
            return frame.Open(window, null) ? window : null;
        }

        public static TpuWndConveyor OpenStatus(TpuFrame frame)
        {
            TpuWndConveyor window = new TpuWndConveyor();
            return frame.Open(window, null) ? window : null;
        }
    }
}
