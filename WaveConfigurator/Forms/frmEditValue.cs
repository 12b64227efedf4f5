/*
 * Dialog for changing one editable device property. It shows the property's description, its
 * current value with units and its valid range, and offers either a fixed drop-down of allowed
 * values or free text. OK is enabled only while the property's IsValid accepts the text. Pressing
 * OK sends the value and locks the controls during the send. The dialog closes with
 * DialogResult.OK only if the send succeeds.
 */
using WaveConfigurator.Controllers.Properties;
using System;
using System.Windows.Forms;
using WaveRadar;

namespace WaveConfigurator.Forms
{
    internal partial class frmEditValue : Form
    {
        /// <summary>
        /// The text the user typed or picked; btnOk_Click sends this string.
        /// </summary>
        public string Value
        {
            get { return cbxNewValue.Text; }
            set { cbxNewValue.Text = value; }
        }

        private readonly IWaveRadarEditProperty wrep;

        public frmEditValue(IWaveRadarEditProperty wrp)
        {
            InitializeComponent();

            wrep = wrp;

            gbxPropertyValue.Text = wrp.Description;
            lblCurrentValue.Text = wrp.ValueAndUnits;
             
            // A non-null list limits input to its entries, and the DropDownList style blocks free
            // typing.
            if (wrp.AllowableValues != null)
            {                
                cbxNewValue.DataSource = wrp.AllowableValues;
                cbxNewValue.DropDownStyle = ComboBoxStyle.DropDownList;
                // IndexOf returns -1 when the current value is not in the list, which leaves
                // nothing selected.
                cbxNewValue.SelectedIndex = wrp.AllowableValues.IndexOf(wrp.Value);                
            }
            else
            {
                cbxNewValue.Text = wrp.Value;
                cbxNewValue.DropDownStyle = ComboBoxStyle.Simple;
            }           

            // The numeric range is shown only when both bounds are non-empty; otherwise the
            // property supplies its own range text.
            if (wrp.MinValue != "" && wrp.MaxValue != "")
            {
                lblValidRange.Text = "The valid range is: " + wrp.MinValue + " to " + wrp.MaxValue;
            }
            else
                lblValidRange.Text = wrp.CustomRangeInformation;

        }

        private void cbxNewValue_TextChanged(object sender, EventArgs e)
        {
            // Runs on every edit, so OK is disabled whenever the text fails validation.
            btnOk.Enabled = wrep.IsValid(cbxNewValue.Text);
        }

        private async void btnOk_Click(object sender, EventArgs e)
        {            
            string originalOkButtonText = btnOk.Text;
            try
            {
                btnOk.Enabled = false;
                cbxNewValue.Enabled = false;
                btnCancel.Enabled = false;
                ControlBox = false;
                btnOk.Text = "Sending...";
                await wrep.SetValue(Value,5,false);               
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception trying to set the value for " + wrep.Description + ". " + ex.Message, "Unable to set value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The finally block still re-enables the controls, and returning skips setting
                // DialogResult, so the dialog stays open for another try.
                return;
            }
            finally
            {
                btnOk.Enabled = true;
                cbxNewValue.Enabled = true;
                btnCancel.Enabled = true;
                ControlBox = true;
                btnOk.Text = originalOkButtonText;
            }

            // Reached only after a successful send; setting DialogResult closes a dialog shown
            // with ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
