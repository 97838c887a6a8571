/*
 * Builds the example controller, connects the pendant's static Controller to it and shows a
 * TpuFrame, so tests can drive the Windows Forms screens on the test thread. Pump processes queued
 * window messages until a condition holds. Find, Click and DoubleClick locate controls and raise
 * their events. Test parallelization is turned off, so each test's Connect call and message loop
 * run one at a time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU;
using IRC5Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The example's controller and a shown pendant frame, as the host sets them up.</summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this controller already exists
        /// when Connect is called.
        /// </summary>
        public readonly IRC5Controller Controller = Example.Program.CreateController();
        public readonly TpuFrame Frame = new TpuFrame();

        public Host()
        {
            DRAVEVIO.Robotics.Paint.TPU.Controller.Connect(Controller);
            Frame.Show();
        }

        public void Dispose()
        {
            // The condition is never true, so this always spins for about 200 ms and lets pending
            // messages run before the frame is disposed.
            Pump(() => false, 200);
            Frame.Dispose();
        }

        /// <summary>Pumps the message loop until the condition holds; false after the timeout.</summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is checked before the deadline, so a condition that already holds
            // returns true even with a zero timeout.
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                // DoEvents runs queued window messages on this thread, and the short sleep keeps
                // the loop from spinning flat out.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // The search is recursive. Single throws on zero or several matches, and the cast
            // throws if the match has another type.
            return (T)root.Controls.Find(name, true).Single();
        }

        public static T Find<T>(Control root) where T : Control
        {
            // Only direct children are searched here, unlike the named overload.
            return root.Controls.OfType<T>().Single();
        }

        /// <summary>A mouse click as the user makes it.</summary>
        public static void Click(Control control)
        {
            // OnClick is protected, so it is reached through reflection. Invoke dispatches
            // virtually, so the control's own override runs and its Click handlers fire.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void DoubleClick(Control control)
        {
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
