/*
 * Calls WizardHelper's static calculations and configuration writers directly, without the wizard
 * screens. The tests check the distance and count between two taught points, the curve factor and
 * counts per meter derived from them, and the frame rotation and translation from three point
 * pairs. They also check that base-frame writes need the master lock and that ApplyCurveFactor
 * writes only the first factor it meets. Controllers come from the example program, and parameter
 * sets are built by hand.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.PIB;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor;
using ici.ips;
using Xunit;
using CfgAttribute = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute;
using IRC5Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

namespace Tests
{
    public class WizardHelperTests
    {
        private static Transformation At(double x, double y, double z)
        {
            // The result is a pure translation with the default rotation, which is all
            // CalculateMeasuredDistance needs here.
            Transformation t = new Transformation();
            t.Translation.SetFrom(new Vector(x, y, z));
            return t;
        }

        private static void AssertRotation(Rotation r, double qw, double qx, double qy, double qz)
        {
            // Four decimals are compared because 0.7071 is sqrt(0.5) rounded, the quaternion part
            // for a 90 degree turn.
            Assert.Equal(qw, r.qw, 4);
            Assert.Equal(qx, r.qx, 4);
            Assert.Equal(qy, r.qy, 4);
            Assert.Equal(qz, r.qz, 4);
        }

        [Fact]
        public void MeasuredPointsGiveFactorCountsPerMeterAndFrame()
        {
            // The distance from (0,0,0) to (0,250,0) is 250 and the count is 6000 - 1000 = 5000.
            // This gives a factor of 250 / 5000 = 0.05 per count and 5000 / 250 * 1000 = 20000
            // counts per meter.
            double distance = WizardHelper.CalculateMeasuredDistance(At(0, 0, 0), At(0, 250, 0));
            double count = WizardHelper.CalculateMeasuredCount(1000, 6000);
            Assert.Equal(250, distance, 6);
            Assert.Equal(5000, count);
            Assert.Equal(0.05, WizardHelper.CalculateCurveFactor(distance, count), 9);
            Assert.Equal(20000, WizardHelper.CalculateCountsPerMeter(count, distance), 6);

            // p2 lies along +Y from p1 and p3 along -X, which gives a 90 degree turn about Z with
            // quaternion (0.7071, 0, 0, 0.7071). The same points are passed for both members of
            // each pair.
            Vector p1 = new Vector(0, 0, 0), p2 = new Vector(0, 1000, 0), p3 = new Vector(-500, 0, 0);
            Transformation frame = WizardHelper.CalculateTransformation(p1, p1, p2, p2, p3, p3, false);
            AssertRotation(frame.Rotation, 0.7071, 0, 0, 0.7071);
            double rx, ry, rz;
            frame.Rotation.ToEulerAngles(out rx, out ry, out rz);
            Assert.Equal(90, DRAVEVIO.Robotics.Paint.Math.Math.RadToDeg(rz), 6);

            IRC5Controller controller = Example.Program.CreateController();
            CfgAttribute robot = WizardHelper.GetConfigurationAttribute(WizardHelper.GetConfigurationType(WizardHelper.GetConfigurationDomain(controller.Configuration, "MOC"), "ROBOT"), "ROB_1");
            Assert.False(WizardHelper.IsBaseFrameCoordinatedByExternalAxis(robot));
            // The writers return false without the master lock, as the lock test below shows, so
            // the lock is requested first.
            controller.Configuration.RequestMaster();
            Assert.True(WizardHelper.SetBaseFramePos(controller.Configuration, new Vector(1500, -250, 0), robot));
            Assert.True(WizardHelper.SetBaseFrameOrient(controller.Configuration, frame.Rotation, robot));
            // Millimetres are stored as metres: 1500 becomes "1.5" and -250 becomes "-0.25".
            Assert.Equal("1.5", robot.GetValue("base_frame_pos_x"));
            Assert.Equal("-0.25", robot.GetValue("base_frame_pos_y"));
            Assert.Equal("0", robot.GetValue("base_frame_pos_z"));
            Assert.Equal(0.7071, double.Parse(robot.GetValue("base_frame_orient_u0"), System.Globalization.CultureInfo.InvariantCulture), 4);
            Assert.Equal("0", robot.GetValue("base_frame_orient_u1"));
            Assert.Equal(0.7071, double.Parse(robot.GetValue("base_frame_orient_u3"), System.Globalization.CultureInfo.InvariantCulture), 4);
        }

        [Fact]
        public void TransformationOfRotatedFrameInWorldAndRobotBase()
        {
            // The robot base sits at (1000, 0, 0) in world; the frame is turned 90 degrees about X.
            Vector w1 = new Vector(1200, 100, 50), w2 = new Vector(2200, 100, 50), w3 = new Vector(1200, 100, 550);
            Vector b1 = w1 - new Vector(1000, 0, 0), b2 = w2 - new Vector(1000, 0, 0), b3 = w3 - new Vector(1000, 0, 0);

            // w2 - w1 = (1000,0,0) keeps X, and w3 - w1 = (0,0,500) lies along Z, so the rotation
            // is 90 degrees about X with quaternion (0.7071, 0.7071, 0, 0). With false, the
            // translation is w1 itself.
            Transformation world = WizardHelper.CalculateTransformation(w1, b1, w2, b2, w3, b3, false);
            AssertRotation(world.Rotation, 0.7071, 0.7071, 0, 0);
            Assert.Equal(new[] { 1200.0, 100, 50 }, new[] { world.Translation.X, world.Translation.Y, world.Translation.Z });

            // With true, the translation (-200,-100,-50) is the negation of b1 = w1 - (1000,0,0) =
            // (200,100,50), and the rotation is unchanged.
            Transformation robotBase = WizardHelper.CalculateTransformation(w1, b1, w2, b2, w3, b3, true);
            AssertRotation(robotBase.Rotation, 0.7071, 0.7071, 0, 0);
            Assert.Equal(new[] { -200.0, -100, -50 }, new[] { robotBase.Translation.X, robotBase.Translation.Y, robotBase.Translation.Z });
            double rx, ry, rz;
            robotBase.Rotation.ToEulerAngles(out rx, out ry, out rz);
            Assert.Equal(90, DRAVEVIO.Robotics.Paint.Math.Math.RadToDeg(rx), 6);
        }

        [Fact]
        public void CurveFactorBelowOneCountAndZeroDistance()
        {
            // A count of 0.5 and a negative count both give -1. A zero distance gives 0 counts per
            // meter instead of a division by zero.
            Assert.Equal(-1.0, WizardHelper.CalculateCurveFactor(250, 0.5));
            Assert.Equal(-1.0, WizardHelper.CalculateCurveFactor(250, -5000));
            Assert.Equal(0.0, WizardHelper.CalculateCountsPerMeter(5000, 0));
        }

        [Fact]
        public void BaseFrameWritersRefuseWithoutMasterLock()
        {
            IRC5Controller controller = Example.Program.CreateController();
            CfgAttribute conveyor = controller.PaintController.Conveyors[0].Attribute;
            Assert.False(controller.Configuration.IsMaster);
            // Without RequestMaster both writers return false, and the conveyor keeps its identity
            // values: position 0 and orientation u0 of 1.
            Assert.False(WizardHelper.SetBaseFramePos(controller.Configuration, new Vector(1500, 0, 0), conveyor));
            Assert.False(WizardHelper.SetBaseFrameOrient(controller.Configuration, new Rotation(0, 1, 0, 0), conveyor));
            Assert.Equal("0", conveyor.GetValue("base_frame_pos_x"));
            Assert.Equal("1", conveyor.GetValue("base_frame_orient_u0"));
        }

        [Fact]
        public void ApplyCurveFactorWritesTheFirstFactorOnly()
        {
            Device device = new Device("Encoder");
            ConveyorTracker tracker = new ConveyorTracker("Tracker", device);
            // The first set holds SyncFilter at index 0 and factor at index 1. The second set
            // holds Factor at index 2.
            device.AddParameters(tracker, new Signal("SyncFilter", 1.0, ""), new Signal("factor", 0.05, ""));
            device.AddParameters(tracker, new Signal("Factor", 0.05, ""));
            List<EditParameters> sets = new List<EditParameters>(device.GetParameters());

            Assert.True(WizardHelper.ApplyCurveFactor(0.025, sets));
            // Only index 1 changes. The second set's Factor keeps 0.05 and SyncFilter keeps 1.
            Assert.Equal(0.025, (double)device.Signals[1].Value);
            Assert.Equal(0.05, (double)device.Signals[2].Value);
            Assert.Equal(1.0, (double)device.Signals[0].Value);

            Device other = new Device("Other");
            other.AddParameters(tracker, new Signal("SyncFilter", 1.0, ""));
            // A list whose only set has no factor signal makes ApplyCurveFactor return false.
            Assert.False(WizardHelper.ApplyCurveFactor(0.025, new List<EditParameters>(other.GetParameters())));
        }
    }
}
