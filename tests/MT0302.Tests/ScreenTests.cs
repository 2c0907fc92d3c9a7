using System.Windows.Forms;
using MT0302;
using Xunit;

namespace MT0302.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void J1_StartFollowsSettingsFile()
        {
            var frm = Ui.Start();
            Assert.False(frm.chkPrint.Visible);          // Level 0
            Assert.True(frm.txtTenpo.Visible);
            Assert.Equal(7, frm.txtSiire.TabIndex);       // TabIndex from the file
            Assert.Equal("仕入先", frm.lblSiireCD.Text);
            Assert.Equal("終了", frm.CntFP.mcntFPstrB_NAME[1]);
            Assert.Equal("商品コード*", frm.mrsMEISAI.Template.ColumnHeaders[0, 0].Caption);
            Assert.False(frm.txtH_Denp.Visible);
            Assert.StartsWith("仕入伝票入力", frm.Text);
            frm.Close();
        }

        [Fact]
        public void J4_EnterMovesToNextField()
        {
            var frm = Ui.Start();
            Ui.Enter(frm.txtTenpo, "1");
            Assert.Same(frm.txtSiire, frm.ActiveControl);
            Assert.Equal("本店", frm.lblTenpoNM.Text);
            frm.Close();
        }
    }
}
