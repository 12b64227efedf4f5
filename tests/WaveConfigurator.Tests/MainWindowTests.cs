using System.Threading;
using System.Windows.Forms;
using WaveConfigurator.Forms;
using Xunit;

namespace WaveConfigurator.Tests
{
    public class MainWindowTests : GaugeTest
    {
        /// <summary>
        /// A Test or Scan holds the port, so nothing that would open it again may start meanwhile.
        /// </summary>
        [Fact]
        public void Test_and_Scan_grey_the_buttons_that_open_the_port_until_they_end()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            using (var form = new frmMain())
            {
                form.Show();
                Control Find(string name) => form.Controls.Find(name, true)[0];
                void WaitForStatus(string status) => WaitUntil(() => { Application.DoEvents(); return Find("lblStatus").Text == status; });
                Find("cbxPort").Text = Link;

                ((Button)Find("btnTest")).PerformClick();
                Assert.False(Find("btnScan").Enabled || Find("btnTest").Enabled || Find("btnConnect").Enabled);
                WaitForStatus("The gauge answers at address 246");
                Assert.True(Find("btnScan").Enabled && Find("btnTest").Enabled && Find("btnConnect").Enabled);

                Gauge.Set(204, 200u);
                ((Button)Find("btnScan")).PerformClick();
                Assert.True(Find("btnScan").Enabled);
                Assert.False(Find("btnTest").Enabled || Find("btnConnect").Enabled);
                ((Button)Find("btnScan")).PerformClick();
                WaitForStatus("Scan cancelled");
                Assert.True(Find("btnScan").Enabled && Find("btnTest").Enabled && Find("btnConnect").Enabled);
            }
        }
    }
}
