using System.Windows.Forms;
using BootManagerGUI;
using Xunit;

// The tests share the registry, the target file and the serial link, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests
{
    // Sets both boxes of a shown Settings dialog and clicks one of its buttons
    private static void ClickSettings(bool autoDisconnect, bool autoRun, string button)
    {
        using (Settings settings = new Settings())
        {
            settings.Show();
            ((CheckBox)settings.Controls.Find("chk_autodisconnect", true)[0]).Checked = autoDisconnect;
            ((CheckBox)settings.Controls.Find("chk_autorun", true)[0]).Checked = autoRun;
            ((Button)settings.Controls.Find(button, true)[0]).PerformClick();
        }
    }

    [Fact]
    public void SaveStoresBothOptionsAndCancelStoresNothing()
    {
        ClickSettings(true, false, "bSave");
        Assert.True(RegistrySettings.GetBoolean("AutoDisconnect", false));
        Assert.False(RegistrySettings.GetBoolean("AutoRun", true));

        ClickSettings(false, true, "bCancel");
        Assert.True(RegistrySettings.GetBoolean("AutoDisconnect", false));
        Assert.False(RegistrySettings.GetBoolean("AutoRun", true));

        ClickSettings(false, false, "bSave");
        Assert.False(RegistrySettings.GetBoolean("AutoDisconnect", true));
    }
}
