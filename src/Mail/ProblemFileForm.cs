/*
 * Shows a fixed dialog saying the given file cannot be read and is damaged, with a link that opens
 * a repair page.
 */
using Zaltenor.Toys;
using System.Windows.Forms;

namespace Zaltenor.Mail
{
    public partial class ProblemFileForm : Form
    {
        public ProblemFileForm(string pstPath)
        {
            // This must run first, because it creates the controls whose texts are replaced below.
            this.InitializeComponent();
            this.Text = Localizer.Error;
            this.buttonOk.Text = Localizer.Ok;
			this.laUnableToReadFile.Text = Localizer.MailManager_UnableToReadFile + ": \"" + pstPath + "\"" +
				System.Environment.NewLine + Localizer.MailManager_FileIsDamaged;
			this.linkRepairPST.Text = Localizer.MailManager_RepairPST + " " + Localizer.MailManager_ClickHere;
        }

        private void linkRepairPST_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/pstrepair/");
        }
    }
}
