/*
 * Checks the slip screen before any save: what the settings file sets at start, header entry with
 * Enter, code-to-name lookups, the lock date, slip-type captions, the mode keys, and the
 * function-key flags in CntFP. Each test gets a fresh screen from Ui.Start and reads controls, the
 * grid template and modMT0302.genmMode directly. Message texts are collected through Ui.Boxes or
 * Ui.Header and compared exactly, including line breaks and spacing.
 */
using System.Drawing;
using System.Windows.Forms;
using MT0302;
using Xunit;

namespace MT0302.Tests
{
    /// <summary>Start, settings, header entry, modes and function keys.</summary>
    public class ScreenTests
    {
        [Fact]
        public void StartFollowsSettingsFile()
        {
            var frm = Ui.Start();
            Assert.False(frm.chkPrint.Visible);          // Level 0
            Assert.True(frm.txtTenpo.Visible);
            Assert.Equal(7, frm.txtSiire.TabIndex);       // TabIndex from the file
            Assert.Equal("仕入先", frm.lblSiireCD.Text);
            // The names of button slots 1 and 10 come from the settings file.
            Assert.Equal("終了", frm.CntFP.mcntFPstrB_NAME[1]);
            Assert.Equal("商品登録", frm.CntFP.mcntFPstrB_NAME[10]);
            // The "*" on the first column caption is part of the configured text.
            Assert.Equal("商品コード*", frm.mrsMEISAI.Template.ColumnHeaders[0, 0].Caption);
            Assert.False(frm.txtH_Denp.Visible);
            Assert.Equal("仕入伝票入力　【新規】", frm.Text);
            // The F12 flag stays off until a slip is opened.
            Assert.False(frm.CntFP.mcntFPintF_FUNC[12]);
        }

        [Fact]
        public void StartAsMT0301()
        {
            var frm = Ui.Start("MT0301");
            // Started as MT0301, slot 1 gets a different name, the order number box is shown and
            // the F7 flag is off.
            Assert.Equal("戻る", frm.CntFP.mcntFPstrB_NAME[1]);
            Assert.True(frm.txtH_Denp.Visible);
            Assert.False(frm.CntFP.mcntFPintF_FUNC[7]);
        }

        [Fact]
        public void EnterMovesToNextField()
        {
            var frm = Ui.Start();
            Ui.Enter(frm.txtTenpo, "1");
            Assert.Same(frm.txtSiire, frm.ActiveControl);
        }

        [Fact]
        public void CodesShowNames()
        {
            var frm = Ui.Start();
            Ui.Enter(frm.txtTenpo, "1");
            Assert.Equal("本店", frm.lblTenpoNM.Text);
            Ui.Enter(frm.txtSiire, "20");
            Assert.Equal("大阪商事", frm.lblSiireNM.Text);
            // Entering supplier 20 also fills the tax label and the supplier's billing code 200
            // together with its name.
            Assert.Equal("内税", frm.lblSOUGAKU.Text);
            Assert.Equal("200", frm.txtTyouai.Text);
            Assert.Equal("西日本帳合", frm.lblTyouaiNM.Text);
            Ui.Enter(frm.txtTanto, "2");
            Assert.Equal("佐藤 花子", frm.lblTantoNM.Text);
            // an unregistered billing partner is allowed, in red
            Ui.Enter(frm.txtTyouai, "999");
            Assert.Equal("未登録", frm.lblTyouaiNM.Text);
            Assert.Equal(Color.Red, frm.lblTyouaiNM.BackColor);
            // The cursor still moves on from an unregistered billing code.
            Assert.NotSame(frm.txtTyouai, frm.ActiveControl);
        }

        [Fact]
        public void UnregisteredStaffKeepsCursor_F3LetsItGo()
        {
            var frm = Ui.Start();
            Ui.Enter(frm.txtTanto, "77");
            Assert.Equal("未登録", frm.lblTantoNM.Text);
            // An unregistered staff code keeps the cursor in place. F3 then clears the code and
            // moves on to cboKUBUN.
            Assert.Same(frm.txtTanto, frm.ActiveControl);
            Ui.Key(frm, Keys.F3);
            Assert.Same(frm.cboKUBUN, frm.ActiveControl);
            Assert.Equal("", frm.txtTanto.Text);
        }

        [Fact]
        public void LockDateRefused_DayAfterAccepted()
        {
            var frm = Ui.Start();
            // A date equal to the lock date is refused, and the cursor stays in the box; the next
            // day is accepted.
            var msgs = Ui.Boxes(() => Ui.Enter(frm.txtDDate, "2026/11/30"));
            Assert.Equal(new[] { "仕入ロック日 2026/11/30 以前は入力出来ません" }, msgs);
            Assert.Same(frm.txtDDate, frm.ActiveControl);
            Assert.Empty(Ui.Boxes(() => Ui.Enter(frm.txtDDate, "2026/12/01")));
            Assert.NotSame(frm.txtDDate, frm.ActiveControl);
        }

        [Fact]
        public void SlipTypeSetsCaptionsAndEditablePrices()
        {
            var frm = Ui.Start();
            var tmp = frm.mrsMEISAI.Template;
            // Slip type index 2 makes column 4 of the second template row editable and column 6
            // not, and colours the combo red. Index 3 reverses this for column 4 and renames
            // column 7 and lblUKEI.
            frm.cboKUBUN.SelectedIndex = 2;
            Assert.Equal("原単価 値引額", tmp.ColumnHeaders[4, 1].Caption);
            Assert.True(tmp.Cells[4, 1].CanActivate);
            Assert.False(tmp.Cells[6, 1].CanActivate);
            Assert.Equal(Color.Red, frm.cboKUBUN.BackColor);
            frm.cboKUBUN.SelectedIndex = 3;
            Assert.Equal("売価 値引額", tmp.ColumnHeaders[7, 1].Caption);
            Assert.False(tmp.Cells[4, 1].CanActivate);
            Assert.Equal("売価 値引計", frm.lblUKEI.Text);
        }

        [Fact]
        public void NewSlipNumberOpensTheLines()
        {
            var frm = Ui.Start();
            // An empty slip number in new mode gets 8001, locks the header, turns the F12 flag on
            // and the F6 flag off, and puts the cursor on JAN.
            Assert.Empty(Ui.Header(frm, "1", "10", "1", "2026/12/14", ""));
            Assert.Equal("8001", frm.txtDenp.Text);
            Assert.False(frm.txtTenpo.Enabled);
            Assert.False(frm.txtSiire.Enabled);
            Assert.True(frm.CntFP.mcntFPintF_FUNC[12]);
            Assert.False(frm.CntFP.mcntFPintF_FUNC[6]);
            Assert.Equal("JAN", frm.mrsMEISAI.ActiveCellKey);
        }

        [Fact]
        public void ExistingSlipNumberRefusedInNewMode_HeaderCheckNamesField()
        {
            var frm = Ui.Start();
            // An existing number in new mode is refused, and the header stays open with no lines.
            var msgs = Ui.Header(frm, "1", "10", "1", "2026/12/10", "6001");
            Assert.Equal(new[] { "既にこの伝票はあります。 処理を中止します。" }, msgs);
            Assert.True(frm.txtTenpo.Enabled);
            Assert.Equal(0, frm.mrsMEISAI.MaxMRows);
            frm.txtSiire.Text = "55";
            // With the supplier label set to the unregistered text, pressing Enter on the slip
            // number makes the header check name the supplier field.
            msgs = Ui.Boxes(() => { frm.lblSiireNM.Text = "未登録"; Ui.Enter(frm.txtDenp, "6002"); });
            Assert.Equal(new[] { "仕入先 を正しく入力して下さい。" }, msgs);
        }

        [Fact]
        public void F7F8LoadExistingSlip()
        {
            var frm = Ui.Start();
            Ui.Key(frm, Keys.F7);
            Assert.Equal(modMT0302.処理Mode.変更, modMT0302.genmMode);
            Assert.Equal("仕入伝票入力　【変更】", frm.Text);
            Assert.Empty(Ui.Header(frm, "1", "10", "1", "2026/12/10", "6001"));
            Assert.Equal(2, frm.mrsMEISAI.MaxMRows);
            Assert.Equal("緑茶 500ml", frm.mrsMEISAI[0, "JAN_NM"].Text);
            Assert.Equal("サンプル", frm.txtBiko.Text);
            Assert.Equal("1,800", frm.lblTDkei.Text);
            // 1,980 is the 1,800 line total plus a tax of 180.
            Assert.Equal("1,980", frm.txtGoukei.Text);
            Assert.True(frm.CntFP.mcntFPintF_FUNC[12]);
            Ui.Key(frm, Keys.F3);
            // After F3 and F8, the same header loads the slip in delete mode with the number box
            // locked.
            Ui.Key(frm, Keys.F8);
            Assert.Empty(Ui.Header(frm, "1", "10", "1", "2026/12/10", "6001"));
            Assert.Equal(modMT0302.処理Mode.削除, modMT0302.genmMode);
            Assert.Equal(2, frm.mrsMEISAI.MaxMRows);
            Assert.False(frm.txtDenp.Enabled);
        }

        [Fact]
        public void ErrorLinesPointedOutWhenPartnerBecomesRegistered()
        {
            var frm = Ui.Start();
            Ui.Key(frm, Keys.F7);
            // Slip 6002 has an unregistered billing partner, so its second line is shown in
            // orange.
            Ui.Header(frm, "1", "30", "2", "2026/12/11", "6002");
            Assert.Equal(Color.Orange, frm.mrsMEISAI.MRows[1].BackColor);
            Assert.Equal(Color.Red, frm.lblTyouaiNM.BackColor);
            Assert.Equal(new[] { "エラーの明細があります。 行: 2\r\n確認して下さい。" }, Ui.Boxes(() => Ui.Enter(frm.txtTyouai, "100")));
        }

        [Fact]
        public void F1Closes_F6ChoosesNew()
        {
            var frm = Ui.Start();
            Ui.Key(frm, Keys.F8);
            Ui.Key(frm, Keys.F6);
            Assert.Equal(modMT0302.処理Mode.新規, modMT0302.genmMode);
            Ui.Key(frm, Keys.F1);
            // F1 is accepted whether it disposes the form or only hides it.
            Assert.True(frm.IsDisposed || !frm.Visible);
        }
    }
}
