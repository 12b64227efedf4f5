using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WaveConfigurator.Controllers;
using WaveConfigurator.Controllers.Properties;
using WaveRadar;

namespace WaveConfigurator.Forms
{
    /// <summary>
    /// The main window: connects a WaveRadarController, lists its properties, draws the wave and
    /// opens frmEditValue for an editable row.
    /// </summary>
    internal partial class frmMain : Form
    {
        /// <summary>
        /// Null while disconnected. InitializationFailed compares against it, so events from a
        /// controller already replaced or dropped are ignored.
        /// </summary>
        private WaveRadarController controller;

        /// <summary>
        /// Set while a scan runs; a second click on Scan cancels it.
        /// </summary>
        private CancellationTokenSource scanCts;

        public frmMain()
        {
            InitializeComponent();

            cbxPort.Items.AddRange(Utils.GetSerialPorts());
            txtAddress.Text = INI.CM_DefaultProtected_ModbusAddress.DefaultValue.ToString();
            Fill(cbxBaudRate, typeof(INI.CM_BaudRate), INI.CM_Modbus_Ch1BaudRate.DefaultValue);
            Fill(cbxParity, typeof(INI.CM_Parity), INI.CM_Modbus_Ch1Parity.DefaultValue);
            Fill(cbxStopBits, typeof(INI.CM_StopBits), INI.CM_Modbus_Ch1StopBits.DefaultValue);
            Fill(cbxDataType, typeof(DATA_TYPE), DATA_TYPE.DWORD);
            SetConnected(false);
        }

        private INI.CM_BaudRate BaudRate => (INI.CM_BaudRate)cbxBaudRate.SelectedItem;
        private INI.CM_Parity Parity => (INI.CM_Parity)cbxParity.SelectedItem;
        private INI.CM_StopBits StopBits => (INI.CM_StopBits)cbxStopBits.SelectedItem;

        /// <summary>
        /// Items are the boxed enum values, so SelectedItem casts straight back. The selected value
        /// must be of enumType itself; an int of the same number matches nothing and leaves the box
        /// unselected.
        /// </summary>
        private static void Fill(ComboBox comboBox, Type enumType, object selected)
        {
            foreach (object value in Enum.GetValues(enumType))
            {
                comboBox.Items.Add(value);
            }
            comboBox.SelectedItem = selected;
        }

        /// <summary>
        /// Scan, Test and Connect need the port free, and adding a support register needs a
        /// controller.
        /// </summary>
        private void SetConnected(bool connected)
        {
            btnScan.Enabled = !connected;
            btnTest.Enabled = !connected;
            btnConnect.Enabled = !connected;
            btnDisconnect.Enabled = connected;
            btnAddSupportRegister.Enabled = connected;
        }

        /// <summary>
        /// A harmless mistake in an address box gives a message and false.
        /// </summary>
        private bool TryGetAddress(TextBox textBox, out ushort address, ushort max)
        {
            // With max at byte.MaxValue the callers' (byte) casts are exact; TryParse already
            // rejects blanks and anything outside 0 to 65535.
            if (ushort.TryParse(textBox.Text, out address) && address <= max)
            {
                return true;
            }
            MessageBox.Show("The address must be a number from 0 to " + max + ".", "Invalid address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private async void btnScan_Click(object sender, EventArgs e)
        {
            // While scanCts is set, Scan acts as a Cancel button and this click only cancels; the
            // first click's finally clears it.
            if (scanCts != null)
            {
                scanCts.Cancel();
                return;
            }
            scanCts = new CancellationTokenSource();
            btnScan.Text = "Cancel";
            btnTest.Enabled = false;
            btnConnect.Enabled = false;
            try
            {
                // Progress is created on the UI thread, so each report is posted back there and
                // may set the label.
                var progress = new Progress<byte>(address => lblStatus.Text = "Trying address " + address);
                byte? found = await Utils.Scan(cbxPort.Text, BaudRate, Parity, StopBits, scanCts.Token, progress);
                if (found != null)
                {
                    txtAddress.Text = found.ToString();
                }
                // A null result after the token was cancelled is shown as a cancel rather than as
                // no address.
                lblStatus.Text = found != null ? "Found address " + found : scanCts.IsCancellationRequested ? "Scan cancelled" : "No address found";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "";
                MessageBox.Show("Scan failed. " + ex.Message, "Scan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                scanCts = null;
                btnScan.Text = "Scan";
                SetConnected(false);
            }
        }

        private async void btnTest_Click(object sender, EventArgs e)
        {
            if (!TryGetAddress(txtAddress, out ushort address, byte.MaxValue))
            {
                return;
            }
            lblStatus.Text = "Testing address " + address;
            // Only one operation uses the port at a time; finally gives the buttons back.
            btnScan.Enabled = false;
            btnTest.Enabled = false;
            btnConnect.Enabled = false;
            try
            {
                bool answers = await Utils.TestConnection(cbxPort.Text, (byte)address, BaudRate, Parity, StopBits);
                lblStatus.Text = answers ? "The gauge answers at address " + address : "No answer at address " + address;
            }
            catch (Exception ex)
            {
                lblStatus.Text = "";
                MessageBox.Show("Test failed. " + ex.Message, "Test", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                SetConnected(false);
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (!TryGetAddress(txtAddress, out ushort address, byte.MaxValue))
            {
                return;
            }
            var connecting = new WaveRadarController(cbxPort.Text, (byte)address, BaudRate, Parity, StopBits);
            // Set before the handlers are joined, so an early error event already matches it in
            // InitializationFailed.
            controller = connecting;
            SetConnected(true);
            lblStatus.Text = "Connected to " + cbxPort.Text;
            // Ticks made while disconnected are only applied here.
            connecting.RealTimeDataEnabled = chkRealTimeData.Checked;
            // Handlers capture this instance, so late events from it after a reconnect are
            // dropped; BeginInvoke moves them to the UI thread.
            connecting.OnInitializationError += (s, a) => BeginInvoke(new Action(() => InitializationFailed(connecting)));
            connecting.Wave.OnValueChanged += (s, a) => BeginInvoke(new Action(pnlWave.Invalidate));
            foreach (IWaveRadarProperty property in new IWaveRadarProperty[]
            {
                connecting.BaudRate, connecting.Parity, connecting.StopBits, connecting.ModbusAddress,
                connecting.ReferenceHeight, connecting.ReferenceOffset, connecting.HoldOffDistance,
                connecting.CalibrationOffset, connecting.SamplingFrequency, connecting.BurstPeriod,
                connecting.SerialNumber, connecting.StartCodeLow, connecting.StartCodeHigh,
                connecting.ApplicationSoftwareVersion, connecting.BootSoftwareVersion, connecting.DeviceStatus,
                connecting.AlertSummary, connecting.Port, connecting.Status, connecting.AirGap, connecting.SignalStrength
            })
            {
                AddRow(property);
            }
            // A port that won't open fails inside the constructor, before the event is joined.
            if (connecting.InitializationError)
            {
                InitializationFailed(connecting);
            }
        }

        /// <summary>
        /// The row follows its property; OnValueChanged is raised off the UI thread.
        /// </summary>
        private void AddRow(IWaveRadarProperty property)
        {
            // Tag carries the property for the editor; sub-item 1 is the Value column.
            var item = new ListViewItem(new[] { property.Description, property.ValueAndUnits }) { Tag = property };
            lvwProperties.Items.Add(item);
            property.OnValueChanged += (s, a) => BeginInvoke(new Action(() => item.SubItems[1].Text = property.ValueAndUnits));
        }

        private void InitializationFailed(WaveRadarController failed)
        {
            // Told once, whether the flag or the event came first.
            if (controller != failed)
            {
                return;
            }
            Disconnect();
            MessageBox.Show("Cannot connect to the gauge. Check the port and the line settings, or scan for its address.", "Connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Disconnect()
        {
            controller?.Disconnect();
            controller = null;
            lvwProperties.Items.Clear();
            pnlWave.Invalidate();
            lblStatus.Text = "Disconnected";
            SetConnected(false);
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            controller?.Disconnect();
        }

        private void chkRealTimeData_CheckedChanged(object sender, EventArgs e)
        {
            if (controller != null)
            {
                controller.RealTimeDataEnabled = chkRealTimeData.Checked;
            }
        }

        private void lvwProperties_DoubleClick(object sender, EventArgs e)
        {
            // Only editable properties open the editor; MultiSelect is off, so at most one row is
            // selected.
            if (lvwProperties.SelectedItems.Count == 1 && lvwProperties.SelectedItems[0].Tag is IWaveRadarEditProperty property)
            {
                using (var form = new frmEditValue(property))
                {
                    form.ShowDialog(this);
                }
            }
        }

        private async void btnAddSupportRegister_Click(object sender, EventArgs e)
        {
            if (!TryGetAddress(txtSupportAddress, out ushort address, ushort.MaxValue))
            {
                return;
            }
            // The row is added before the read, so a register that fails to read stays listed.
            IWaveRadarEditProperty property = controller.AddSupportRegister(address, (DATA_TYPE)cbxDataType.SelectedItem);
            AddRow(property);
            try
            {
                await property.FetchValue(3, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot read register " + address + ". " + ex.Message, "Support register", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Draws the wave as a line, value against distance, scaled to the panel.
        /// </summary>
        private void pnlWave_Paint(object sender, PaintEventArgs e)
        {
            var waves = controller?.Wave.Waves;
            // DrawLines needs at least two points.
            if (waves == null || waves.Count < 2)
            {
                return;
            }
            float minDistance = waves.Min(w => w.Distance);
            // The floor keeps a single distance or a flat wave from dividing by zero; a flat wave
            // then lies along the bottom edge.
            float distanceRange = Math.Max(waves.Max(w => w.Distance) - minDistance, 1e-6f);
            float minValue = waves.Min(w => w.Value);
            float valueRange = Math.Max(waves.Max(w => w.Value) - minValue, 1e-6f);
            // y is flipped since it grows downward. Example: distances 2 to 12 m, width 300: 7 m
            // maps to x = 5 / 10 * 299 = 149.5.
            PointF[] points = waves.Select(w => new PointF(
                (w.Distance - minDistance) / distanceRange * (pnlWave.ClientSize.Width - 1),
                (1 - (w.Value - minValue) / valueRange) * (pnlWave.ClientSize.Height - 1))).ToArray();
            e.Graphics.DrawLines(Pens.Blue, points);
        }
    }
}
