/*
 * Drives the slip screen end to end through the Ui and Grid helpers, then checks the results
 * either by querying sitz_t, sitz_m and hacy_m directly or by reloading the slip and reading the
 * screen. Each test gets a fresh screen from Ui.Start, which reloads the sample data, so slip
 * numbers such as 8001 and 6001 and orders 5001 to 5004 are the same in every test. The order
 * tests start the screen as MT0301 and load an order through the Order helper. The settings theory
 * runs a copied build in a process of its own and checks only its exit code.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MT0302;
using Xunit;

namespace MT0302.Tests
{
    /// <summary>Saving (F12), receiving against an order in MT0301, and a broken settings file.</summary>
    public class SaveTests
    {
        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows; when
        /// there is a row, the query runs a second time to read the value. Expected values are
        /// written with the type the provider returns (L for counts, m for decimal columns), since
        /// comparing two objects fails on 2 against 2L.
        /// </summary>
        static object Val(string sql) => Ui.Sql(sql).Rows.Count == 0 ? null : Ui.Sql(sql).Rows[0][0];

        [Fact]
        public void NewSlipSavedReadsBackEqual_WithLooseItemLine()
        {
            // The new slip gets number 8001, the number the queries below rely on.
            var frm = Grid.NewSlip();
            // Each Type fills the active cell and presses Enter: the code, then the quantity, then
            // the two price cells of the first line.
            Grid.Type(frm, "4900000000016");
            Grid.Type(frm, "10");
            Grid.Type(frm, "80");
            Grid.Type(frm, "120");
            // The second line gets only a code and a quantity of 2, so its prices stay as the code
            // brings them.
            Grid.Type(frm, "4900000000047");
            Grid.Type(frm, "2");
            Assert.Empty(Ui.Boxes(() => Ui.Key(frm, Keys.F12)));
            Assert.True(frm.txtTenpo.Enabled);                       // cleared for the next slip
            // 4,400 is 10 × 80 = 800 for the first line plus 3,600 for the two cases of the second
            // line, as the reloaded grid shows; the tax of 440 is a tenth of it.
            Assert.Equal(4400m, Val("SELECT tdkei FROM sitz_t WHERE denp = 8001"));
            Assert.Equal(440m, Val("SELECT taxkin FROM sitz_t WHERE denp = 8001"));
            // Both typed lines are bara = 0 rows; the case line also writes a bara = 1 row for
            // another code, with 48 pieces for the two cases.
            Assert.Equal(2L, Val("SELECT count(*) FROM sitz_m WHERE denp = 8001 AND bara = 0"));
            Assert.Equal(48m, Val("SELECT kosu FROM sitz_m WHERE denp = 8001 AND bara = 1 AND jan = 4900000000054"));

            // F7 switches to change mode, and entering the same header brings the saved slip back.
            Ui.Key(frm, Keys.F7);
            Assert.Empty(Ui.Header(frm, "1", "10", "1", "2026/12/14", "8001"));
            Assert.Equal(2, frm.mrsMEISAI.MaxMRows);
            Assert.Equal("缶コーヒー ケース", Grid.Text(frm, 1, "JAN_NM"));
            Assert.Equal("3,600", Grid.Text(frm, 1, "DKEI"));
            Assert.Equal("4,400", frm.lblTDkei.Text);
            // 4,840 is the 4,400 line total plus the 440 tax.
            Assert.Equal("4,840", frm.txtGoukei.Text);
            Assert.Equal("山田 太郎", frm.lblTantoNM.Text);
        }

        [Fact]
        public void SlipOfMoreLinesThanSpareSlotsSavesAndReadsBack()
        {
            var frm = Grid.NewSlip();
            // Seven lines alternate between the full code and a short code, and each must be
            // accepted without a message.
            for (int i = 0; i < 7; i++)
            {
                Assert.Empty(Grid.Type(frm, i % 2 == 0 ? "4900000000016" : "49000016"));
                Grid.Type(frm, "1");
                Ui.Key(frm.mrsMEISAI, Keys.Return);   // cost and price as they are
                Ui.Key(frm.mrsMEISAI, Keys.Return);
            }
            // After seven lines, the row at index 7 is the empty input row, marked with "*".
            Assert.Equal("*", frm.mrsMEISAI.RowHeaders[7, 0, 0].Caption);
            // The totals are read before saving so the reloaded slip can be compared against them.
            string tdkei = frm.lblTDkei.Text, goukei = frm.txtGoukei.Text;
            Assert.Empty(Ui.Boxes(() => Ui.Key(frm, Keys.F12)));
            Assert.Equal(7L, Val("SELECT count(*) FROM sitz_m WHERE denp = 8001"));

            Ui.Key(frm, Keys.F7);
            Assert.Empty(Ui.Header(frm, "1", "10", "1", "2026/12/14", "8001"));
            Assert.Equal(7, frm.mrsMEISAI.MaxMRows);
            // Row 5 has an odd index, so it was entered with the short code.
            Assert.Equal("ガム", Grid.Text(frm, 5, "JAN_NM"));
            // The total quantity of 7 comes from seven lines of quantity 1 each.
            Assert.Equal("7", frm.lblTkosu.Text);
            Assert.Equal((tdkei, goukei), (frm.lblTDkei.Text, frm.txtGoukei.Text));
        }

        [Fact]
        public void ChangeAndDelete()
        {
            var frm = Ui.Start();
            Ui.Key(frm, Keys.F7);
            Ui.Header(frm, "1", "10", "1", "2026/12/10", "6001");
            frm.mrsMEISAI.Focus();
            // Only the quantity of the first line changes. The save writes it as gyo = 1 and
            // recomputes the slip total to 1,400.
            frm.mrsMEISAI.ActiveCellKey = "KOSU";
            Grid.Type(frm, "5");
            Assert.Empty(Ui.Boxes(() => Ui.Key(frm, Keys.F12)));
            Assert.Equal(5m, Val("SELECT kosu FROM sitz_m WHERE denp = 6001 AND gyo = 1"));
            Assert.Equal(1400m, Val("SELECT tdkei FROM sitz_t WHERE denp = 6001"));
            // The screen stays in change mode after a save.
            Assert.Equal(modMT0302.処理Mode.変更, modMT0302.genmMode);

            // F8 switches to delete mode. Loading the slip again and saving removes both its
            // header row and its line rows.
            Ui.Key(frm, Keys.F8);
            Ui.Header(frm, "1", "10", "1", "2026/12/10", "6001");
            Assert.Empty(Ui.Boxes(() => Ui.Key(frm, Keys.F12)));
            Assert.Equal(0L, Val("SELECT count(*) FROM sitz_t WHERE denp = 6001"));
            Assert.Equal(0L, Val("SELECT count(*) FROM sitz_m WHERE denp = 6001"));
        }

        /// <summary>
        /// Enters store 1 and then the order number, and returns the texts of the message boxes
        /// raised by the number.
        /// </summary>
        static System.Collections.Generic.List<string> Order(frmMT0302 frm, string denp)
        {
            Ui.Enter(frm.txtTenpo, "1");
            return Ui.Boxes(() => Ui.Enter(frm.txtH_Denp, denp));
        }

        [Fact]
        public void OrderLoadsWithTotals()
        {
            var frm = Ui.Start("MT0301");
            Assert.Empty(Order(frm, "5001"));
            Assert.Equal(2, frm.mrsMEISAI.MaxMRows);
            Assert.Equal("5001", frm.txtDenp.Text);
            Assert.Equal("東京食品", frm.lblSiireNM.Text);
            Assert.Equal("2026/12/10", frm.txtDDate.Text);
            Assert.Equal("定期発注", frm.txtBiko.Text);
            Assert.Equal("5,520", frm.lblTDkei.Text);
            Assert.Equal("6,072", frm.txtGoukei.Text);
            // Once an order is loaded, the flag at index 12 of CntFP.mcntFPintF_FUNC, which is off
            // at start, turns on.
            Assert.True(frm.CntFP.mcntFPintF_FUNC[12]);
        }

        [Fact]
        public void OrderNotFoundAmbiguousPartlyAndAlreadyReceived()
        {
            var frm = Ui.Start("MT0301");
            // All four orders are entered on the same screen, and each later call reuses it.
            Assert.Equal(new[] { "この発注伝票はありません。\r\n    処理を中止します" }, Order(frm, "9999"));
            Assert.Equal(new[] { "この発注伝票番号は複数あります。\r\n    検索で選択して下さい。" }, Order(frm, "5004"));
            // An order with some lines already received is refused and leaves the grid empty.
            Assert.StartsWith("この発注伝票は、既に仕入処理されているものがあります。", Order(frm, "5002")[0]);
            Assert.Equal(0, frm.mrsMEISAI.MaxMRows);
            // An order that was fully received loads its existing purchase slip, 7002, in change
            // mode.
            Assert.Equal(new[] { "既に仕入登録されたデータです。" }, Order(frm, "5003"));
            Assert.Equal(modMT0302.処理Mode.変更, modMT0302.genmMode);
            Assert.Equal("7002", frm.txtDenp.Text);
            Assert.Equal("5,520", frm.lblTDkei.Text);
            Assert.Equal("552", frm.txtTAX.Text);
        }

        [Fact]
        public void CorrectedQuantityBooksReceiptIntoOrder()
        {
            var frm = Ui.Start("MT0301");
            Order(frm, "5001");
            frm.mrsMEISAI.Focus();
            frm.mrsMEISAI.ActiveCellKey = "TEISEI";
            // An empty entry is not a number, so the line amount stays at 1,920.
            Grid.Type(frm, "");                                     // not a number: nothing changes
            Assert.Equal("1,920", Grid.Text(frm, 0, "DKEI"));
            frm.mrsMEISAI.ActiveCellKey = "TEISEI";
            Grid.Type(frm, "20");
            Assert.Equal("1,600", Grid.Text(frm, 0, "DKEI"));
            Assert.Equal("5,200", frm.lblTDkei.Text);
            frm.mrsMEISAI.ActiveCellKey = "UKIN";
            // Enter on UKIN of the first line moves the cursor to the second line.
            Ui.Key(frm.mrsMEISAI, Keys.Return);
            Assert.Equal(1, frm.mrsMEISAI.ActiveMRowIndex);
            // The value is typed but not committed with Enter; the saved quantity of 40 shows that
            // F12 picks up the pending edit.
            frm.mrsMEISAI.ActiveCell.Text = "40";                  // F12 without Enter
            Assert.Empty(Ui.Boxes(() => Ui.Key(frm, Keys.F12)));
            // Each order line records the received quantity, the slip number and the date written
            // as yyyymmdd.
            Assert.Equal(20m, Val("SELECT sikosu FROM hacy_m WHERE denp = 5001 AND gyo = 1"));
            Assert.Equal(5001, Val("SELECT sidenp FROM hacy_m WHERE denp = 5001 AND gyo = 2"));
            Assert.Equal(40m, Val("SELECT sikosu FROM hacy_m WHERE denp = 5001 AND gyo = 2"));
            Assert.Equal(20261210, Val("SELECT sidate FROM hacy_m WHERE denp = 5001 AND gyo = 2"));
            Assert.Equal(4600m, Val("SELECT tdkei FROM sitz_t WHERE denp = 5001"));
            // Loading the same order again now reports it as already received.
            Assert.Equal(new[] { "既に仕入登録されたデータです。" }, Order(frm, "5001"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BrokenOrMissingSettingsFileEndsWithMessage(bool missing)
        {
            string src = System.AppDomain.CurrentDomain.BaseDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "mt0302-settings");
            Directory.CreateDirectory(dir);
            // The build output is copied to a temporary folder, and the copy's MT0302.xml is
            // altered so the store entry reads "x", or is deleted when the file should be missing.
            foreach (string f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
            File.WriteAllText(Path.Combine(dir, "MT0302.xml"), File.ReadAllText(Path.Combine(src, "MT0302.xml")).Replace("店舗,1,0,5,1,0,,,", "店舗,x"));
            if (missing) File.Delete(Path.Combine(dir, "MT0302.xml"));
            // on a display of its own, where the message box is the only window; it must wait for Enter, then end
            File.WriteAllText(Path.Combine(dir, "run.sh"), "mono \"$1\" & p=$!\nfor i in $(seq 100); do sleep 0.2; " +
                "w=$(xdotool search --onlyvisible --name . | head -1); [ -n \"$w\" ] && break; done\n" +
                "[ -n \"$w\" ] || exit 3\nsleep 1; kill -0 $p || exit 4\nxdotool key --window $w Return\nwait $p; exit 0\n");
            // xvfb-run -a starts a display of its own. The script exits 3 if no window appears
            // within 100 polls of 0.2 s, and 4 if the program has ended before Enter is sent. Exit
            // code 0 therefore means the program showed a window, waited, and then ended after
            // Enter.
            var p = Process.Start(new ProcessStartInfo("xvfb-run", "-a sh " + Path.Combine(dir, "run.sh") + " " + Path.Combine(dir, "MT0302.exe")) { UseShellExecute = false });
            // The test fails if the run takes longer than 60 seconds.
            Assert.True(p.WaitForExit(60000));
            Assert.Equal(0, p.ExitCode);
        }
    }
}
