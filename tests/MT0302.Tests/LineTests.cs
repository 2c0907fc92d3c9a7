/*
 * Drives the slip form's line grid through typed entries and checks the resulting cell texts,
 * cursor position, record captions, totals and the message texts each entry raises, as Grid.Type
 * returns them. Each test starts from a new slip, some with a supplier code or the consignment
 * flag, and pickers and quick registration are answered through dialog callbacks. Shared statics
 * such as modMT0302.gintMAX仕入伝票行 are set in place here and are not restored afterwards.
 */
using System.Linq;
using System.Windows.Forms;
using MT0302;
using Xunit;

namespace MT0302.Tests
{
    /// <summary>Line entry: items, departments, quantities, prices, totals and the pickers.</summary>
    public class LineTests
    {
        /// <summary>
        /// A valid code fills the name, department, tax kind and both prices and moves the cursor
        /// to the quantity; the three entries after it step past the line's last field onto the
        /// next record.
        /// </summary>
        [Fact]
        public void ItemLineAndNewRow()
        {
            var frm = Grid.NewSlip();
            // This code passes the JAN-13 check: weights 3, 1, 3… taken from the second-last digit
            // leftwards give 1×3 + 9×3 + 4×1 = 34, and (10 − 34 % 10) % 10 = 6, the last digit.
            Assert.Empty(Grid.Type(frm, "4900000000016"));
            Assert.Equal("緑茶 500ml", Grid.Text(frm, 0, "JAN_NM"));
            Assert.Equal("食品", Grid.Text(frm, 0, "BUMON_NM"));
            Assert.Equal("外税", Grid.Text(frm, 0, "TAX"));
            Assert.Equal("80", Grid.Text(frm, 0, "DKIN"));
            Assert.Equal("120", Grid.Text(frm, 0, "UKIN"));
            Assert.Equal("KOSU", frm.mrsMEISAI.ActiveCellKey);
            Assert.Equal("1", frm.mrsMEISAI.RowHeaders[0, 0, 0].Caption);
            Grid.Type(frm, "1");
            Grid.Type(frm, "80");
            Grid.Type(frm, "120");
            Assert.Equal(1, frm.mrsMEISAI.ActiveMRowIndex);
            Assert.Empty(Grid.Type(frm, "49000016"));   // JAN-8, on the "*" row
            Assert.Equal("ガム", Grid.Text(frm, 1, "JAN_NM"));
            // Filling the second record adds one more, so three records exist: two numbered lines
            // and the "*" row waiting for the next entry.
            Assert.Equal(3, frm.mrsMEISAI.MaxMRows);
            Assert.Equal("2", frm.mrsMEISAI.RowHeaders[1, 0, 0].Caption);
            Assert.Equal("*", frm.mrsMEISAI.RowHeaders[2, 0, 0].Caption);
        }

        [Fact]
        public void BadCodes_SupplierMismatchNo_SetItemWithoutLooseItem_LineLimit()
        {
            var frm = Grid.NewSlip();
            // Same digits as the accepted code but ending in 7, while the computed check digit is
            // 6, so the check refuses it and the cursor stays on record 0.
            Assert.Equal(new[] { "ＪＡＮコードのチェックデジットが違います。" }, Grid.Type(frm, "4900000000017"));
            Assert.True(frm.mrsMEISAI.ContainsFocus && frm.mrsMEISAI.IsCurrentCellInEditMode);   // the keyboard is back in the cell
            Assert.Equal(0, frm.mrsMEISAI.ActiveMRowIndex);
            // 49A fails long.TryParse, so the digits-only message is shown before any length or
            // check-digit test.
            Assert.Equal(new[] { "コードは数字で入力して下さい。" }, Grid.Type(frm, "49A"));
            Ui.Dialog("商品簡易登録", null, () => Assert.Empty(Grid.Type(frm, "4900000000078")));   // deleted: registration cancelled
            // Answering No to the supplier question leaves the cursor on the code cell instead of
            // moving on to the quantity.
            Assert.Equal(new[] { modMessage.gstrMsg仕入先不一致 }, Grid.Type(frm, "4900000000023", DialogResult.No));
            Assert.Equal("JAN", frm.mrsMEISAI.ActiveCellKey);
            Assert.Equal(new[] { "ばら商品が登録されていません。 登録出来ません。" }, Grid.Type(frm, "4900000000092"));
            Assert.Empty(Grid.Type(frm, "4900000000047"));   // a set item whose loose item is there
            Assert.Equal("缶コーヒー ケース", Grid.Text(frm, 0, "JAN_NM"));
            // Lowering the shared line limit to 1 means the second record is refused; the value
            // stays set after this test.
            modMT0302.gintMAX仕入伝票行 = 1;
            // Finishing the first record from its selling price moves the cursor to the next
            // record, where the next code meets the limit.
            frm.mrsMEISAI.ActiveCellKey = "UKIN";
            Grid.Type(frm, "2400");
            Assert.Equal(new[] { "登録は最大 1行までです。  追加出来ません。" }, Grid.Type(frm, "49000016"));
        }

        /// <summary>
        /// A plain item on a consignment slip yields two messages, the supplier question and then
        /// the refusal, while a consignment item on a plain slip of the same supplier is refused
        /// with one message.
        /// </summary>
        [Fact]
        public void ConsignmentMismatchBothWays()
        {
            var frm = Grid.NewSlip("30", itaku: true);
            Assert.Equal(new[] { modMessage.gstrMsg仕入先不一致, "委託商品ではありません。 登録出来ません。" }, Grid.Type(frm, "4900000000016"));
            Assert.Empty(Grid.Type(frm, "4900000000030"));
            frm = Grid.NewSlip("30");
            Assert.Equal(new[] { "委託商品です。 登録出来ません。" }, Grid.Type(frm, "4900000000030"));
        }

        [Fact]
        public void UnknownItemQuickRegistration()
        {
            var frm = Grid.NewSlip();
            // The first dialog is left unfilled, so nothing is registered and the cursor stays on
            // the code cell.
            Ui.Dialog("商品簡易登録", null, () => Assert.Empty(Grid.Type(frm, "4900000000108")));
            Assert.Equal("JAN", frm.mrsMEISAI.ActiveCellKey);
            Ui.Dialog("商品簡易登録", f =>
            {
                f.Controls.Find("txtQuick1", true)[0].Text = "新商品";
                f.Controls.Find("txtQuick2", true)[0].Text = "2";
                f.Controls.Find("txtQuick3", true)[0].Text = "100";
                f.Controls.Find("txtQuick4", true)[0].Text = "150";
                ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
            }, () => Assert.Empty(Grid.Type(frm, "4900000000108")));
            Assert.Equal("新商品", Grid.Text(frm, 0, "JAN_NM"));
            Assert.Equal("日用品", Grid.Text(frm, 0, "BUMON_NM"));
            // dkins holds the tax-included cost, as decDKINS does in the quantity test, so the
            // typed cost of 100 is stored as 110.
            Assert.Equal(110m, Ui.Sql("SELECT dkins FROM syohn WHERE cd = 4900000000108").Rows[0][0]);
        }

        [Fact]
        public void DepartmentLine()
        {
            var frm = Grid.NewSlip();
            Grid.Type(frm, "0");
            Assert.Equal("部門扱い", Grid.Text(frm, 0, "JAN_NM"));
            Assert.Equal("BUMON", frm.mrsMEISAI.ActiveCellKey);
            // An unknown department number is refused with its message, and the cursor stays on
            // BUMON, as it does for the blank entry after it.
            Assert.Equal(new[] { modMessage.gstrMsg部門未登録 }, Grid.Type(frm, "9"));
            Assert.Empty(Grid.Type(frm, ""));              // a blank code is refused without a message
            Assert.Equal("BUMON", frm.mrsMEISAI.ActiveCellKey);
            Assert.Empty(Grid.Type(frm, "2"));
            Assert.Equal("日用品", Grid.Text(frm, 0, "BUMON_NM"));
            Assert.Equal("外税", Grid.Text(frm, 0, "TAX"));
        }

        [Fact]
        public void QuantityAndPricesRecomputeLineAndTotals()
        {
            var frm = Grid.NewSlip();
            Grid.Type(frm, "4900000000016");
            Grid.Type(frm, "");                          // a blank quantity is refused, the cursor stays
            Assert.Equal("KOSU", frm.mrsMEISAI.ActiveCellKey);
            Grid.Type(frm, "10");
            // Quantity 10 gives a cost total of 10 × 80 = 800 and a selling total of 10 × 120 =
            // 1,200, shown with thousands separators.
            Assert.Equal("800", Grid.Text(frm, 0, "DKEI"));
            Assert.Equal("1,200", Grid.Text(frm, 0, "UKEI"));
            Assert.Equal("10", frm.lblTkosu.Text);
            Assert.Equal("800", frm.lblTDkei.Text);
            Assert.Equal("80", frm.txtTAX.Text);      // 10 % on the external-tax base
            Assert.Equal("880", frm.txtGoukei.Text);
            Grid.Type(frm, "90");                       // cost: tax-included from the reduced rate, truncated
            // Record 0's line is held at index 1 of gudtMeisai; a cost of 90 gives DKEI 10 × 90 =
            // 900.
            Assert.Equal(900m, modMT0302.gudtMeisai[1].decDKEI);
            Assert.Equal(97m, modMT0302.gudtMeisai[1].decDKINS);
            Grid.Type(frm, "130");
            Assert.Equal("1,300", Grid.Text(frm, 0, "UKEI"));
            // The selling price of 130 changes only UKEI; the total 990 is the 900 cost plus 90
            // tax, so only the cost side feeds it.
            Assert.Equal("990", frm.txtGoukei.Text);
            Ui.Enter(frm.txtNEBIK, "");                 // an emptied discount counts as 0
            Assert.Equal("0", frm.txtNEBIK.Text);
            // With no discount the total stays at 990.
            Assert.Equal("990", frm.txtGoukei.Text);
        }

        [Fact]
        public void InclusiveAndExemptRecompute()
        {
            var frm = Grid.NewSlip("20");
            Assert.Equal(new[] { modMessage.gstrMsg仕入先不一致 }, Grid.Type(frm, "4900000000061"));  // answered OK = accepted
            Assert.Equal("非課税", Grid.Text(frm, 0, "TAX"));
            Grid.Type(frm, "2");
            Grid.Type(frm, "100");
            // An exempt item keeps the typed cost as its tax-included cost, 100, and the line cost
            // is 2 × 100 = 200.
            Assert.Equal(100m, modMT0302.gudtMeisai[1].decDKINS);
            Assert.Equal(200m, modMT0302.gudtMeisai[1].decDKEI);
            frm.mrsMEISAI.ActiveCellKey = "JAN";
            Grid.Type(frm, "4900000000023");            // supplier 20 is tax-inclusive
            Assert.Equal("内税", Grid.Text(frm, 0, "TAX"));
            Assert.Equal("220", Grid.Text(frm, 0, "DKIN"));
            Grid.Type(frm, "3");
            Grid.Type(frm, "231");
            // For a tax-inclusive supplier the typed 231 is the inclusive price: DKIN holds 210
            // without tax, and DKEIN is 3 × 231 = 693.
            Assert.Equal(210m, modMT0302.gudtMeisai[1].decDKIN);
            Assert.Equal(693m, modMT0302.gudtMeisai[1].decDKEIN);
            Assert.Equal("0", frm.txtTAX.Text);        // no external-tax base
        }

        [Fact]
        public void RoundingModesAndNumberReading()
        {
            // Traced through fncRound: truncating 12.5 gives 12, half-up gives 13, and rounding up
            // 12.1 gives 13; for negatives, truncation gives −12 and rounding up goes away from
            // zero to −13.
            Assert.Equal(new[] { 12m, 13m, 13m, -12m, -13m }, new[] {
                modMyTool.fncRound(12.5m, 0, 0), modMyTool.fncRound(12.5m, 0, 1), modMyTool.fncRound(12.1m, 0, 2),
                modMyTool.fncRound(-12.5m, 0, 0), modMyTool.fncRound(-12.1m, 0, 2) });
            // Slashes and commas are removed before the numeric test, so the date text reads as
            // one eight-digit number and "12,345" as 12345.
            Assert.Equal(20261214, modMyTool.fncCheck_CInt("2026/12/14"));
            Assert.Equal(12345L, modMyTool.fncCheck_CLng("12,345"));
        }

        /// <summary>
        /// Each part first reports a mouse position to mrsMEISAI_MouseMove, just past the row
        /// header for the item code and just past mintPosX1_mrsBUMON for the department, and then
        /// double-clicks.
        /// </summary>
        [Fact]
        public void DoubleClickOpensPickers()
        {
            var frm = Grid.NewSlip();
            var mrs = frm.mrsMEISAI;
            Ui.Call(frm, "mrsMEISAI_MouseMove", mrs, new MouseEventArgs(MouseButtons.None, 0, mrs.RowHeadersWidth + 10, 30, 0));
            Ui.Dialog("商品選択", f =>
            {
                var lvw = f.Controls.OfType<ListView>().First();
                var txt = f.Controls.OfType<TextBox>().First();
                txt.Text = "ガム";
                // Searching for ガム and choosing the first hit fills the line as a typed code
                // would, leaving the cursor on KOSU.
                f.Controls.OfType<Button>().First(b => b.Text == "検索").PerformClick();
                lvw.Items[0].Selected = true;
                f.Controls.OfType<Button>().First(b => b.Text == "決定").PerformClick();
            }, () => Ui.Boxes(() => Ui.Call(mrs, "OnDoubleClick", System.EventArgs.Empty)));
            Assert.Equal("ガム", Grid.Text(frm, 0, "JAN_NM"));
            Assert.Equal("KOSU", mrs.ActiveCellKey);

            mrs.ActiveCellKey = "JAN";
            // Code 0 turns the line into a department line before the department picker is opened.
            Grid.Type(frm, "0");
            int x = Ui.Field<int>(frm, "mintPosX1_mrsBUMON") + 5;
            Ui.Call(frm, "mrsMEISAI_MouseMove", mrs, new MouseEventArgs(MouseButtons.None, 0, x, 30, 0));
            // Entry 3 of the department list is the department 切手, and choosing it also sets the
            // non-taxable kind.
            Ui.Dialog("部門検索", f =>
            {
                ((ListBox)f.Controls.Find("lstMaster", true)[0]).SelectedIndex = 3;
                ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
            }, () => Ui.Call(mrs, "OnDoubleClick", System.EventArgs.Empty));
            Assert.Equal("切手", Grid.Text(frm, 0, "BUMON_NM"));
            Assert.Equal("非課税", Grid.Text(frm, 0, "TAX"));
        }
    }
}
