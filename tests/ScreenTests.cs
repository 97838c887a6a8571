/*
 * Opens the conveyor status and configuration screens through the example program on a fresh Host
 * and checks what they show and write. The status label follows the WaitWObj and Connected
 * signals, and it stops following them once the window is hidden. The screens refuse to open when
 * the option, the active conveyor or the signal is missing. The configuration grid lists each
 * conveyor's rows, and num pad edits are written back to the encoder factor or the conveyor
 * attribute. OpenGrid is shared with the wizard tests.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.Internal;
using DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        internal static TpuGrid OpenGrid(Host host, out TpuWndConveyorConfigure window)
        {
            TpuWndConveyorConfigure opened = Example.Program.OpenConfiguration(host.Frame);
            TpuGrid grid = Host.Find<TpuGrid>(opened, "gridData");
            // The grid fills asynchronously, so the test waits for seven rows and for the window
            // to be enabled again. The six parameter rows read later start at index 1.
            Assert.True(Host.Pump(() => grid.Items.Rows.Count == 7 && opened.Enabled));
            window = opened;
            return grid;
        }

        /// <summary>Opens the num pad on the row, types the text and presses OK.</summary>
        private static void Edit(TpuGrid grid, int row, string text)
        {
            // The row is selected before the double-click so that the num pad edits that row.
            grid.Row = row;
            Host.DoubleClick(grid);
            TpuPopupNumPad pad = TpuPopupNumPad.Instance;
            // The num pad is a single shared instance shown on the grid's grandparent. After OK it
            // is detached, and the null Parent afterwards confirms that the edit closed it.
            Assert.Same(grid.Parent.Parent, pad.Parent);
            Host.Find<TextBox>(pad).Text = text;
            pad.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            Assert.Null(pad.Parent);
        }

        private static string Status(TpuWndConveyor window)
        {
            // Signal changes reach the label through window messages, so they are processed before
            // the text is read.
            Application.DoEvents();
            return Host.Find<TpuLabel>(window, "lblStatus").Text;
        }

        [Fact]
        public void StatusWindowFollowsTheConveyorSignals()
        {
            using (Host host = new Host())
            {
                Conveyor conveyor = host.Controller.PaintController.ActiveConveyor;
                TpuWndConveyor window = Example.Program.OpenStatus(host.Frame);
                TpuPictureBox picture = Host.Find<TpuPictureBox>(window, "pbStatus");
                Assert.Equal("Idle", Status(window));
                Assert.NotNull(picture.Image);
                conveyor.WaitWObj.Value = 1;
                Assert.Equal("Waiting for work object", Status(window));
                conveyor.Connected.Value = 1;
                Assert.Equal("Connected", Status(window));
                conveyor.WaitWObj.Value = 0;
                conveyor.Connected.Value = 0;
                Assert.Equal("Idle", Status(window));

                // Once hidden, the window no longer updates, so the label stays Idle even though
                // Connected is now 1.
                window.HostHide();
                conveyor.Connected.Value = 1;
                Assert.Equal("Idle", Status(window));
            }
        }

        [Fact]
        public void ScreensDoNotOpenWithoutOptionActiveConveyorOrSignal()
        {
            using (Host host = new Host())
            {
                // Removing only the WaitWObj signal stops the status screen from opening. With no
                // active conveyor, both screens refuse. With the conveyor restored but the options
                // cleared, the configuration screen refuses, and Valid already reports this on a
                // fresh window.
                host.Controller.PaintController.ActiveConveyor.WaitWObj = null;
                Assert.Null(Example.Program.OpenStatus(host.Frame));
                host.Controller.PaintController.ActiveConveyor = null;
                Assert.Null(Example.Program.OpenStatus(host.Frame));
                Assert.Null(Example.Program.OpenConfiguration(host.Frame));
                host.Controller.PaintController.ActiveConveyor = host.Controller.PaintController.Conveyors[0];
                host.Controller.Options.Clear();
                Assert.False(new TpuWndConveyorConfigure().Valid);
                Assert.Null(Example.Program.OpenConfiguration(host.Frame));
            }
        }

        [Fact]
        public void ConfigurationListsConveyorsAndShowsTheChosenOnesRows()
        {
            using (Host host = new Host())
            {
                // CNV2's factor of 0.04 mm per count is shown as 1000 / 0.04 = 25000 counts per
                // meter once it is chosen. CNV1 shows 20000, which comes from 0.05.
                host.Controller.PaintController.Conveyors[1].Tracker.Encoder.Signals[1].Value = 0.04;
                TpuWndConveyorConfigure window;
                TpuGrid grid = OpenGrid(host, out window);
                TpuListBox list = Host.Find<TpuListBox>(window, "lbConveyors");
                Assert.Equal(new[] { "CNV1", "CNV2" }, list.Items.Select(i => i.Text));
                Assert.Equal("CNV1", list.SelectedText);
                // Each entry holds the name, value and unit of rows 1 to 6. The third of these
                // rows is not checked.
                string[][] rows = Enumerable.Range(1, 6).Select(r => new[] { grid.Items[0, r].Text, grid.Items[1, r].Text, grid.Items[2, r].Text }).ToArray();
                Assert.Equal(new[] { "Counts per meter", "20000", "counts/m" }, rows[0]);
                Assert.Equal(new[] { "Sync filter", "1", "" }, rows[1]);
                Assert.Equal(new[] { "Start window width", "100", "mm" }, rows[3]);
                Assert.Equal(new[] { "Min distance", "100", "mm" }, rows[4]);
                Assert.Equal(new[] { "Max distance", "2000", "mm" }, rows[5]);

                // The second menu item activates CNV2. The grid reloads asynchronously, so the
                // test pumps until it shows CNV2's 25000.
                list.ContextMenu.MenuItems[1].PerformClick();
                Assert.True(Host.Pump(() => grid.Items.Rows.Count == 7 && grid.Items[1, 1].Text == "25000"));
                Assert.Same(host.Controller.PaintController.Conveyors[1], host.Controller.PaintController.ActiveConveyor);
                Assert.Equal("CNV2", list.SelectedText);
            }
        }

        [Fact]
        public void EditingAFactorRowStoresMillimetresPerCount()
        {
            using (Host host = new Host())
            {
                ici.ips.Signal factor = host.Controller.PaintController.Conveyors[0].Tracker.Encoder.Signals[1];
                TpuWndConveyorConfigure window;
                TpuGrid grid = OpenGrid(host, out window);
                // An entry of 25000 counts per meter is stored as 1000 / 25000 = 0.04 mm per
                // count, and the grid shows the counts again.
                Edit(grid, 1, "25000");
                Assert.Equal(0.04, (double)factor.Value, 12);
                Assert.Equal("25000", grid.Items[1, 1].Text);
                Assert.Equal("Parameter changed and activated.", window.Parent.Controls.OfType<Label>().Single().Text);

                // An entry of zero is stored as 0 rather than divided into, and the grid shows
                // "0".
                Edit(grid, 1, "0");
                Assert.Equal(0.0, (double)factor.Value);
                Assert.Equal("0", grid.Items[1, 1].Text);
            }
        }

        [Fact]
        public void EditingADistanceRowWritesAnIntegerUnderTheMasterLock()
        {
            using (Host host = new Host())
            {
                TpuWndConveyorConfigure window;
                TpuGrid grid = OpenGrid(host, out window);
                // Row 5 is Min distance. The entry 150.7 is cut to 150, not rounded to 151, and
                // written to min_dist. The master lock is released afterwards, and a warm-start
                // popup is shown.
                Edit(grid, 5, "150.7");
                Assert.Equal("150", host.Controller.PaintController.Conveyors[0].Attribute.GetValue("min_dist"));
                Assert.Equal("150", grid.Items[1, 5].Text);
                Assert.False(host.Controller.Configuration.IsMaster);
                TpuPopupMessage popup = window.Parent.Controls.OfType<TpuPopupMessage>().Single();
                Assert.Contains(popup.Controls.OfType<Label>(), l => l.Text == "The changes take effect after a warm start.");
            }
        }
    }
}
