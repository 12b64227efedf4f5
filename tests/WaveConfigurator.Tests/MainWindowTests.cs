/*
 * Drives the real frmMain and frmEditValue on the test thread against Gauge on the link that
 * GaugeTest makes. A WindowsFormsSynchronizationContext is installed first so that async
 * continuations return to this thread. Every wait pumps messages with Application.DoEvents, since
 * nothing else runs the message loop.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WaveConfigurator.Controllers;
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
                // Polls the status label while pumping messages; WaitUntil fails the test after 30
                // seconds.
                void WaitForStatus(string status) => WaitUntil(() => { Application.DoEvents(); return Find("lblStatus").Text == status; });
                Find("cbxPort").Text = Link;

                ((Button)Find("btnTest")).PerformClick();
                // The buttons are greyed at once, inside the click, before any answer has come.
                Assert.False(Find("btnScan").Enabled || Find("btnTest").Enabled || Find("btnConnect").Enabled);
                WaitForStatus("The gauge answers at address 246");
                Assert.True(Find("btnScan").Enabled && Find("btnTest").Enabled && Find("btnConnect").Enabled);

                // Register 204 is the gauge's address, so the gauge now answers only at 200 and
                // the scan stays busy long enough to be cancelled.
                Gauge.Set(204, 200u);
                ((Button)Find("btnScan")).PerformClick();
                // While a scan runs, btnScan stays enabled because a second click on it cancels
                // the scan.
                Assert.True(Find("btnScan").Enabled);
                Assert.False(Find("btnTest").Enabled || Find("btnConnect").Enabled);
                ((Button)Find("btnScan")).PerformClick();
                WaitForStatus("Scan cancelled");
                Assert.True(Find("btnScan").Enabled && Find("btnTest").Enabled && Find("btnConnect").Enabled);
            }
        }

        [Fact]
        public void A_failed_edit_is_told_and_the_dialog_stays_open()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var controller = Connect();
            // The gauge holds no register 30000, so it refuses the write.
            using (var form = new frmEditValue(controller.AddSupportRegister(30000, DATA_TYPE.DWORD)))
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                string told = null;
                // A message box blocks, so a timer on the same message loop closes any box with
                // that title and records it.
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Unable to set value").ToList())
                    {
                        told = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                form.Show();
                form.Value = "5";
                var ok = (Button)form.Controls.Find("btnOk", true)[0];
                string okText = ok.Text;
                ok.PerformClick();
                // The wait ends when the OK button shows its original text again, which the test
                // takes as the end of the failed edit.
                WaitUntil(() => { Application.DoEvents(); return ok.Text == okText; });
                Assert.Equal("Unable to set value", told);
                // The dialog is not closed with OK, so the user can still correct the value.
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }
    }
}
