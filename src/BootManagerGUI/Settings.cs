/*
 * Shows the AutoDisconnect and AutoRun registry flags as two checkboxes. Save writes both back and
 * closes with OK, while Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;

namespace BootManagerGUI
{
    public partial class Settings : Form
    {
        public Settings()
        {
            InitializeComponent();
            // InitializeComponent must run first so the checkboxes exist, and false is passed as
            // the fallback value for each flag.
            chk_autodisconnect.Checked = RegistrySettings.GetBoolean("AutoDisconnect", false);
            chk_autorun.Checked = RegistrySettings.GetBoolean("AutoRun", false);
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            RegistrySettings.SetBoolean("AutoDisconnect", chk_autodisconnect.Checked);
            RegistrySettings.SetBoolean("AutoRun", chk_autorun.Checked);
            DialogResult = DialogResult.OK;
        }
    }
}
