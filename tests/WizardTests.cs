/*
 * Runs the conveyor measuring wizard end to end from the configuration screen's Measure command.
 * xUnit creates the class anew for each test, so each test gets its own Host and disposes it.
 * Press drives the menu. Teach sets the robot TCP and the encoder count and then clicks ModPos.
 * RunToResult teaches three points and stops on the Result page. The tests check the result
 * values, the warning and error popups, and what Finish writes to the encoder factor and to the
 * robot, conveyor or track base frames. Finish also releases the master lock and shows the
 * warm-start popup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Wizard;
using Xunit;
using CfgAttribute = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute;

namespace Tests
{
    public class WizardTests : IDisposable
    {
        private readonly Host m_Host = new Host();
        private Control m_View;
        private TpuGrid m_Grid;
        private TpuWndWizard m_Wizard;

        private CfgAttribute Robot { get { return m_Host.Controller.Configuration.Instance("MOC", "ROBOT", "ROB_1"); } }
        private CfgAttribute Cnv1 { get { return m_Host.Controller.PaintController.Conveyors[0].Attribute; } }
        /// <summary>
        /// Single fails unless the wizard holds exactly one page control, the page being shown.
        /// </summary>
        private TpuWndWizardPage Page { get { return m_Wizard.Controls.OfType<TpuWndWizardPage>().Single(); } }

        public void Dispose()
        {
            m_Host.Dispose();
        }

        /// <summary>Opens the configuration screen and runs its Measure command.</summary>
        private void Measure()
        {
            TpuWndConveyorConfigure window;
            m_Grid = ScreenTests.OpenGrid(m_Host, out window);
            m_View = window.Parent;
            // The Measure command adds the wizard to the same parent view as the configuration
            // window, which is where it is looked up.
            window.OnTpuCommand(window.Menu.GetItem("Measure"));
            m_Wizard = m_View.Controls.OfType<TpuWndWizard>().Single();
        }

        private void Press(string id)
        {
            m_Wizard.OnTpuCommand(m_Wizard.Menu.GetItem(id));
        }

        /// <summary>Moves the TCP and the conveyor's encoder, then presses ModPos on the page shown.</summary>
        private void Teach(double x, double y, double z, double count)
        {
            m_Host.Controller.Motion.GetMechanicalUnit("ROB_1").Tcp.SetFrom(new Vector(x, y, z));
            // Signal 0 is the encoder count that ModPos reads. Signal 1 is the factor that Finish
            // writes.
            m_Host.Controller.PaintController.ActiveConveyor.Tracker.Encoder.Signals[0].Value = count;
            Host.Click(Host.Find<TpuButton>(Page, "btnModPos"));
        }

        /// <summary>Welcome, then Point1 to Point3 taught, ending on the Result page.</summary>
        private TpuPropertyGrid RunToResult(double y2, double count2)
        {
            // Point1 is taught at y 200 with count 0. Point2 is taught at y2 with count2, and
            // Point3 at x -400 with the same count2. This makes the conveyor distance y2 - 200
            // over count2 counts.
            Measure();
            Press("Next");
            Teach(100, 200, 300, 0);
            Press("Next");
            Teach(100, y2, 300, count2);
            Press("Next");
            Teach(-400, 200, 300, count2);
            Press("Next");
            return Host.Find<TpuPropertyGrid>(Page, "tpuPropertyGrid");
        }

        private string Popup()
        {
            // Pump waits up to five seconds for a popup. When none appears, null is returned after
            // that wait.
            Host.Pump(() => m_View.Controls.OfType<TpuPopupMessage>().Any());
            TpuPopupMessage popup = m_View.Controls.OfType<TpuPopupMessage>().SingleOrDefault();
            // The message text is taken from the popup's last label.
            return popup == null ? null : popup.Controls.OfType<Label>().Last().Text;
        }

        private void AnswerOk()
        {
            Host.Click(m_View.Controls.OfType<TpuPopupMessage>().Single().Controls.OfType<Button>().Single(b => b.Text == "OK"));
        }

        private void Finish()
        {
            Press("Next");
            Assert.Equal(DialogResult.OK, m_Wizard.Result);
            Assert.Equal("The changes take effect after a warm start.", Popup());
            Assert.False(m_Host.Controller.Configuration.IsMaster);
        }

        private static string[] Values(CfgAttribute instance, string prefix, int count)
        {
            // A count of 3 reads the x, y and z suffixes, and any other count reads u0 upward. For
            // example, base_frame_orient_ with 4 reads u0 to u3.
            return Enumerable.Range(0, count).Select(i => instance.GetValue(prefix + (count == 3 ? "xyz"[i].ToString() : "u" + i))).ToArray();
        }

        private static double Value(CfgAttribute instance, string name)
        {
            return double.Parse(instance.GetValue(name), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void WizardTeachesThreePointsAndShowsTheResult()
        {
            Measure();
            Press("Next");
            // Next stays disabled on a point page until a point has been taught there.
            Assert.False(m_Wizard.Menu.GetItem("Next").Enabled);
            Teach(100, 200, 300, 1000);
            Assert.True(m_Wizard.Menu.GetItem("Next").Enabled);
            Press("Next");
            Teach(100, 450, 300, 6000);
            // Going back shows Point1's taught TCP again, formatted with one decimal.
            Press("Back");
            TpuPropertyGrid point1 = Host.Find<TpuPropertyGrid>(Page, "tpuPropertyGrid");
            Assert.Single(point1.Items);
            Assert.Equal(new[] { "100.0", "200.0", "300.0" }, point1.Items[0].Children.Select(c => c.Value));
            // Two Nexts pass Point2, which is already taught, and reach Point3.
            Press("Next");
            Press("Next");
            Teach(-400, 200, 300, 6000);
            Press("Next");

            TpuPropertyGrid result = Host.Find<TpuPropertyGrid>(Page, "tpuPropertyGrid");
            // 250 mm over 6000 - 1000 = 5000 counts gives 20000 counts per meter. Point3 toward -X
            // gives the 90 degree turn about Z.
            Assert.Equal("20000", result.Items[0].Value);
            Assert.Equal(new[] { "0.0°", "0.0°", "90.0°" }, result.Items[1].Children.Select(c => c.Value));
            Assert.Equal("Finish", m_Wizard.Menu.GetItem("Next").Text);
            Assert.True(m_Wizard.Menu.GetItem("Next").Enabled);
            Assert.Null(Popup());
        }

        [Fact]
        public void FinishWritesFactorAndRobotBaseFrame()
        {
            // The robot base is at (1000,0,0). The conveyor's base frame is preset to non-identity
            // values to show that Finish resets it.
            m_Host.Controller.Motion.GetMechanicalUnit("ROB_1").BaseFrame.SetFrom(new Vector(1000, 0, 0));
            Cnv1.Set("base_frame_pos_x", "9");
            Cnv1.Set("base_frame_orient_u0", "0");
            // 250 mm over 10000 counts gives 0.025 mm per count, shown in the reloaded grid as
            // 40000 counts per meter.
            RunToResult(450, 10000);
            Finish();
            Assert.Equal(0.025, (double)m_Host.Controller.PaintController.Conveyors[0].Tracker.Encoder.Signals[1].Value, 12);
            // This is the robot base (1000,0,0) minus Point1 (100,200,300), giving (900,-200,-300)
            // mm stored in metres.
            Assert.Equal(new[] { "0.9", "-0.2", "-0.3" }, Values(Robot, "base_frame_pos_", 3));
            Assert.Equal(0.7071, Value(Robot, "base_frame_orient_u0"), 4);
            Assert.Equal(0.7071, Value(Robot, "base_frame_orient_u3"), 4);
            // With the robot base chosen, the conveyor's base frame is reset to identity.
            Assert.Equal(new[] { "0", "0", "0" }, Values(Cnv1, "base_frame_pos_", 3));
            Assert.Equal(new[] { "1", "0", "0", "0" }, Values(Cnv1, "base_frame_orient_", 4));
            Assert.True(Host.Pump(() => m_Grid.Items.Rows.Count == 7 && m_Grid.Items[1, 1].Text == "40000"));
        }

        [Fact]
        public void ConveyorBaseFrameTakesWorldCoordinates()
        {
            m_Host.Controller.Motion.GetMechanicalUnit("ROB_1").BaseFrame.SetFrom(new Vector(1000, 0, 0));
            RunToResult(450, 10000);
            // With the conveyor base chosen, the conveyor takes Point1 (100,200,300) as metres
            // without the robot's offset, and the robot keeps identity.
            Host.Click(Host.Find<TpuRadioButton>(Page, "_rbConveyorBase"));
            Finish();
            Assert.Equal(new[] { "0.1", "0.2", "0.3" }, Values(Cnv1, "base_frame_pos_", 3));
            Assert.Equal(0.7071, Value(Cnv1, "base_frame_orient_u3"), 4);
            Assert.Equal(new[] { "0", "0", "0" }, Values(Robot, "base_frame_pos_", 3));
            Assert.Equal(new[] { "1", "0", "0", "0" }, Values(Robot, "base_frame_orient_", 4));
        }

        [Fact]
        public void RobotTranslationGoesToTheCoordinatingAxis()
        {
            // With the robot coordinated by TRACK, the first Finish shows an activation error and
            // still releases the master lock.
            Robot.Set("base_frame_coordinated", "TRACK");
            RunToResult(450, 10000);
            Press("Next");
            Assert.Equal("Error activating the parameters.", Popup());
            Assert.False(m_Host.Controller.Configuration.IsMaster);
            AnswerOk();

            CfgAttribute track = m_Host.Controller.Configuration.Instance("MOC", "SINGLE", "TRACK");
            RunToResult(450, 10000);
            Finish();
            // On the second run the negated Point1 goes to TRACK's position, while the robot keeps
            // position 0 and takes the orientation.
            Assert.Equal(new[] { "-0.1", "-0.2", "-0.3" }, Values(track, "base_frame_pos_", 3));
            Assert.Equal(new[] { "0", "0", "0" }, Values(Robot, "base_frame_pos_", 3));
            Assert.Equal(0.7071, Value(Robot, "base_frame_orient_u3"), 4);
        }

        [Fact]
        public void UntickedTranslationIsNotWritten()
        {
            Cnv1.Set("base_frame_pos_x", "9");
            RunToResult(450, 10000);
            // With translation unticked, the orientation is still written to the robot, and
            // neither position is written, so the conveyor's x stays "9".
            Host.Click(Host.Find<TpuCheckbox>(Page, "cbTranslation"));
            Finish();
            Assert.Equal(new[] { "0", "0", "0" }, Values(Robot, "base_frame_pos_", 3));
            Assert.Equal("9", Cnv1.GetValue("base_frame_pos_x"));
            Assert.Equal(0.7071, Value(Robot, "base_frame_orient_u3"), 4);
            Assert.Equal("1", Cnv1.GetValue("base_frame_orient_u0"));
        }

        [Fact]
        public void ResultWarnsWhenConveyorOrRobotMovedTooLittle()
        {
            // A count of 0 between Point1 and Point2 triggers the conveyor warning, and Next stays
            // disabled.
            RunToResult(450, 0);
            Assert.Equal("The conveyor moved too little. Run it further between Point1 and Point2.", Popup());
            Assert.False(m_Wizard.Menu.GetItem("Next").Enabled);
            // Cancel closes this wizard so that RunToResult can open a fresh one.
            Press("Cancel");

            // y2 of 200 equals Point1's y, so the distance is 0 and the robot warning appears.
            RunToResult(200, 10000);
            Assert.Equal("The robot moved too little. Point the TCP farther apart on Point1 and Point2.", Popup());
            Assert.False(m_Wizard.Menu.GetItem("Next").Enabled);
        }

        [Fact]
        public void CancelWritesNothing()
        {
            Measure();
            Press("Next");
            Teach(100, 200, 300, 0);
            Press("Next");
            // Cancelling after Point1 leaves the factor at 0.05 and the robot base x at "0", and
            // no popup appears.
            Press("Cancel");
            Assert.Equal(DialogResult.Cancel, m_Wizard.Result);
            Assert.True(Host.Pump(() => m_Grid.Items.Rows.Count == 7));
            Assert.Null(Popup());
            Assert.Equal(0.05, (double)m_Host.Controller.PaintController.Conveyors[0].Tracker.Encoder.Signals[1].Value);
            Assert.Equal("0", Robot.GetValue("base_frame_pos_x"));
        }

        /// <summary>Takes the tracker away, moves the TCP and presses ModPos; answers the popup with OK.</summary>
        private string ModPosWithoutTracker(double y)
        {
            DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint.Conveyor conveyor = m_Host.Controller.PaintController.ActiveConveyor;
            DRAVEVIO.Robotics.Paint.PIB.ConveyorTracker tracker = conveyor.Tracker;
            // With the tracker removed, ModPos cannot read the encoder. The tracker is restored
            // after the popup is answered.
            conveyor.Tracker = null;
            m_Host.Controller.Motion.GetMechanicalUnit("ROB_1").Tcp.SetFrom(new Vector(100, y, 300));
            Host.Click(Host.Find<TpuButton>(Page, "btnModPos"));
            string text = Popup();
            AnswerOk();
            conveyor.Tracker = tracker;
            return text;
        }

        [Fact]
        public void ModPosWithoutTrackerShowsItsPopupAndKeepsTheTaughtPoint()
        {
            Measure();
            Press("Next");
            // No point was taught on this page, so the failed ModPos leaves Next disabled after
            // Back and Next.
            Assert.Equal("Tracker of conveyor CNV1 not found.", ModPosWithoutTracker(200));
            Press("Back");
            Press("Next");
            Assert.False(m_Wizard.Menu.GetItem("Next").Enabled);

            Teach(100, 200, 300, 0);
            // The failed ModPos at y 100 keeps Point1 at y 200. The failed one at y 700 keeps
            // Point2 at 450. The result of 250 mm over 10000 counts = 40000 proves that both
            // points were kept.
            ModPosWithoutTracker(100);
            Press("Next");
            Teach(100, 450, 300, 10000);
            Assert.Equal("Tracker of conveyor CNV1 not found.", ModPosWithoutTracker(700));
            Press("Next");
            Teach(-400, 200, 300, 10000);
            Press("Next");
            Assert.Equal("40000", Host.Find<TpuPropertyGrid>(Page, "tpuPropertyGrid").Items[0].Value);
        }
    }
}
