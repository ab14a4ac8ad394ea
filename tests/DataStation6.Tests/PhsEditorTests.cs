using System.Linq;
using System.Windows.Forms;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Galmevia.Details;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// The PHS (MyolinoSoft) editor of 111 and its about plugin of 112, as 060 loads them from
    /// phsEditors.dll and phsDetails.dll.
    /// </summary>
    public class PhsEditorTests
    {
        [Fact]
        public void AboutPluginNamesTheProductAndItsArticleNumber()
        {
            // without its translation file (PediatricHandSystemText.dat, not in the repository) the
            // plugin answers with its built-in texts
            IAboutPlugin about = new phsDetails();
            Assert.Equal("Pediatric Child System (PHS) 1.0", about.ToString());
            using (UserControl panel = about.ProvidedUserControl)
            {
                string text = panel.Controls.OfType<RichTextBox>().Single().Text;
                Assert.StartsWith("[Name]: Pediatric Child System (PHS) 1.0\r\n", text);
                Assert.Contains("[Art. No.]: PHS-54\r\n[Made In Austria]", text);
            }
        }
    }
}
