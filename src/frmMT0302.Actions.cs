/*
 * Handles the form's commands for entering, changing and deleting a purchase slip, and for
 * receiving against an order when the program id is MT0301. Function keys from the keyboard and
 * from the on-screen panel both go through subFkey_Action, and each path runs a key only while the
 * panel has it enabled. sub処理区分Fkey設定 decides which keys are enabled, based on whether a slip is
 * open. The screen's slip key is copied into the shared gobjSITZ before any read. F12 writes
 * through gobjCommDB in one transaction and rolls it back on any exception.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using GrapeCity.Win.ElTabelle;
using clsHACY;
using clsSITZ;

namespace MT0302
{
    public partial class frmMT0302
    {
        private frmMT0302.XmlData mXml画面定義;
        private const string C_FILE_MyXML = "MT0302.xml";
        private int mintPosX1_mrsJAN, mintPosX2_mrsJAN, mintPosX1_mrsBUMON, mintPosX2_mrsBUMON, mintMouseX;
        private bool mblnERR_On, mblnChk_Cancel, mblnEOS, mblnBUMON, mblnFlagMT1210;
        private long mlngLostJan;
        private decimal mdecOldTax;
        // 受注(発注)伝票の裏付けがない MT0302 では 発注明細へ書き戻さない
        private bool mblnAction未入荷 = modMT0302.gstrPGMID != "MT0301";
        /// <summary>
        /// Indexed by key number 1 to 24, like the panel arrays, and copied into CntFP by
        /// sub処理区分Fkey設定.
        /// </summary>
        private bool[] mblnFkeyUse = new bool[25];

        public frmMT0302()
        {
            InitializeComponent();
        }

        private void frmMT0302_Load(object sender, EventArgs e)
        {
            subXml_画面定義_Read();
            subInit_FuncPanel(ref mblnFkeyUse);
            subSet_MrsPropaty();
            // The order slip number box is shown only in MT0301.
            lblH_Denp.Visible = txtH_Denp.Visible = modMT0302.gstrPGMID == "MT0301";
            // sub画面クリア runs last, after the panel and grid are set up, so it can lay out the
            // mode's screen and enable its keys.
            sub画面クリア();
        }

        private void mrsMEISAI_MouseMove(object sender, MouseEventArgs e)
        {
            mintMouseX = e.X;
        }

        private void frmMT0302_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key press updates the panel's bank, so keys 13 to 24 are shown while Shift is
            // held.
            CntFP.mblnShift = e.Shift;
            if (e.KeyCode < Keys.F1 || Keys.F12 < e.KeyCode) return;
            // F1 maps to 1 and F12 to 12; with Shift held they become 13 to 24, so Shift+F3 is 15.
            int intFkey = e.KeyCode - Keys.F1 + 1 + (e.Shift ? 12 : 0);
            e.Handled = true;
            if (CntFP.mcntFPintF_FUNC[intFkey]) subFkey_Action(intFkey);
        }

        private void CntFP_mcntFP_Click(object sender, int intFkey)
        {
            subFkey_Action(intFkey);
        }

        private void subFkey_Action(int intFkey)
        {
            // Keys without a case, including every shifted key 13 to 24, do nothing even when
            // enabled.
            switch (intFkey)
            {
                case 1:
                    Close();
                    break;
                case 3:
                    // 中止: 入力中の項目はチェックしない
                    mblnChk_Cancel = true;
                    sub画面クリア();
                    // The flag is reset at once, so later validations check normally again.
                    mblnChk_Cancel = false;
                    break;
                case 6:
                case 7:
                case 8:
                    // F6 means new, F7 change and F8 delete. The mode change closes the amount
                    // boxes, so the key set that follows is the no-slip set.
                    modMT0302.genmMode = intFkey == 6 ? modMT0302.処理Mode.新規 : intFkey == 7 ? modMT0302.処理Mode.変更 : modMT0302.処理Mode.削除;
                    sub処理区分画面設定(modMT0302.genmMode);
                    sub処理区分Fkey設定(modMT0302.genmMode);
                    break;
                case 12:
                    subF12_実行();
                    break;
            }
        }

        /// <summary>F12: saves the slip (new or change), or deletes it; in MT0301 the order lines get the receipt.</summary>
        private void subF12_実行()
        {
            // the field being left is validated first, as a move to another field does (the grid commits its cell)
            txtGoukei.Focus();
            // Everything from here to pfcEndTrans runs in one transaction on the shared
            // connection, so a failed line insert also undoes the header and the order write-back.
            modMT0302.gobjCommDB.pfcBeginTrans();
            try
            {
                if (modMT0302.genmMode == modMT0302.処理Mode.削除)
                    modMT0302.gobjSITZ.FncSITZ_DATA_Del();
                else
                {
                    // A negative result rejects the whole save, and the rollback happens before
                    // the message so nothing partial is kept.
                    if (fncMake仕入Data(modMT0302.genmMode) < 0)
                    {
                        modMT0302.gobjCommDB.pfcEndTrans(false);
                        MessageBox.Show(modMessage.gstrMsgバラ未登録, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // The screen totals become the header; a change then replaces the stored slip,
                    // while a new slip is only inserted.
                    modMT0302.gobjSITZ.mudtT = modMT0302.gudtGoukei;
                    modMT0302.gobjSITZ.FncSITZ_DATA_Put(modMT0302.genmMode == modMT0302.処理Mode.変更);
                    // The receipt fields of the order lines are written back only in MT0301, where
                    // the slip answers an order.
                    if (!mblnAction未入荷)
                        modMT0302.gobjHACY.FncHACYU_SIIRE_Upd();
                }
                modMT0302.gobjCommDB.pfcEndTrans(true);
            }
            catch (Exception ex)
            {
                // On any exception the transaction is rolled back, the error is shown, and the
                // screen is kept as it was so the entry can be corrected and sent again.
                modMT0302.gobjCommDB.pfcEndTrans(false);
                MessageBox.Show("登録出来ませんでした。\r\n" + ex.Message, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The screen is cleared only after a commit.
            sub画面クリア();
        }

        /// <summary>Clears the entry back to the start of the current mode.</summary>
        private void sub画面クリア()
        {
            // Resetting the mode screen first empties the grid and totals; the header boxes are
            // then cleared and both dates default to today.
            sub処理区分画面設定(modMT0302.genmMode);
            foreach (TextBox txt in new TextBox[] { txtTenpo, txtSiire, txtTanto, txtTyouai, txtDenp, txtH_Denp, txtBiko })
                txt.Text = "";
            foreach (Label lbl in new[] { lblTenpoNM, lblSiireNM, lblTantoNM, lblTyouaiNM, lblSOUGAKU })
                lbl.Text = "";
            lblTyouaiNM.BackColor = Color.FromArgb(192, 255, 255);
            chkItaku.Checked = chkTOKUBAI.Checked = false;
            txtSDate.Text = txtDDate.Text = Strings.Format(DateAndTime.Today, "yyyy/MM/dd");
            // The first class is selected, which the slip key reads as kubn 1.
            cboKUBUN.SelectedIndex = 0;
            // Keys are set last, after txtUnsou has been closed, so the panel shows the no-slip
            // key set.
            sub処理区分Fkey設定(modMT0302.genmMode);
        }

        /// <summary>Sets the screen for the mode: an empty grid and totals, the header open for entry.</summary>
        private void sub処理区分画面設定(modMT0302.処理Mode enmMode)
        {
            // Index 0 is blank, so only mode values 1 to 3 get a title.
            string[] strMode = { "", "新規", "変更", "削除" };
            bool blnMT0301 = modMT0302.gstrPGMID == "MT0301";
            Text = modMT0302.gudt項目Data0302[0].strName + "　【" + strMode[(int)enmMode] + "】";
            mrsMEISAI.MaxMRows = 0;
            modMT0302.gintReadMax = 0;
            // Six slots give five lines plus the unused slot 0, matching the 1-based line arrays.
            modMT0302.gudtMeisai = new ClsSITZ.Data_M[6];
            modMT0302.gudtIniValue = new modMT0302.MasterInfo[6];
            foreach (Control ctl in new Control[] { cboKUBUN, chkItaku, txtTenpo, cboTenpo, txtSiire, cboSiire, txtSDate, txtDDate, txtDenp, txtH_Denp })
                ctl.Enabled = true;
            // In MT0301 the slip number box is closed again right after the loop above opened it.
            txtDenp.Enabled = !blnMT0301;
            // The amount boxes start closed; sub処理区分Fkey設定 reads txtUnsou.Enabled as the sign that
            // a slip is open.
            txtUnsou.Enabled = txtNEBIK.Enabled = txtTAX.Enabled = false;
            txtUnsou.Text = txtNEBIK.Text = txtTAX.Text = "0";
            mdecOldTax = 0;
            subTotal_Mrs(true);
            // 入荷(MT0301)は 訂正数だけを入力
            Template mrsTemp = mrsMEISAI.Template;
            mrsTemp.Cells[0, 0].CanActivate = !blnMT0301;
            mrsTemp.Cells[6, 0].CanActivate = !blnMT0301;
            mrsTemp.Cells[7, 0].CanActivate = blnMT0301;
            mrsMEISAI.Template = mrsTemp;
            if (blnMT0301) txtTenpo.Focus(); else cboKUBUN.Focus();
        }

        /// <summary>
        /// Enables the keys that have behaviour: F6-F8 in MT0302 before a slip is opened, F12 once it
        /// is. A slip is open when its amount boxes are (they open with the slip and close with the mode).
        /// </summary>
        private void sub処理区分Fkey設定(modMT0302.処理Mode enmMode)
        {
            bool bln伝票 = txtUnsou.Enabled;
            mblnFkeyUse[3] = true;
            // In MT0301 the mode keys stay off, so the mode cannot be changed from this panel
            // there.
            mblnFkeyUse[6] = mblnFkeyUse[7] = mblnFkeyUse[8] = modMT0302.gstrPGMID != "MT0301" && !bln伝票;
            mblnFkeyUse[12] = bln伝票;
            for (int i = 1; i <= 24; i++)
                CntFP.mcntFPintF_FUNC[i] = mblnFkeyUse[i];
            CntFP.Invalidate();
        }

        /// <summary>Joins fncGetNM to the code boxes: store and staff must be registered, the billing partner may not be.</summary>
        private void subNM_Validated(object sender, EventArgs e)
        {
            string strNM = "";
            // The cancel flag is copied now because the focus move is posted and runs after
            // subFkey_Action has already reset the flag.
            bool blnCancel = mblnChk_Cancel;
            // txtTyouai, and any sender other than the store or staff box, uses the billing
            // partner table.
            DataTable dtb = sender == txtTenpo ? modMT0302MF_Get.gdtbTENPO : sender == txtTanto ? modMT0302MF_Get.gdtbTANTO : modMT0302MF_Get.gdtbTYOUAI;
            fncGetNM(sender == txtTyouai, sender, ref strNM, dtb);
            // the cursor goes back once the move that validated the box has ended
            if (mblnERR_On && !blnCancel)
                BeginInvoke((Action)(() => ((Control)sender).Focus()));
        }

        /// <summary>Checks the header keys; the first one at fault is named and gets the cursor.</summary>
        private bool fncCheck_HeddaKeyValue()
        {
            int intSDate = modMyTool.fncCheck_CInt(txtSDate.Text);
            int intDDate = modMyTool.fncCheck_CInt(txtDDate.Text);
            int intI = 0;
            Control ctl = null;
            // The checks run in screen order and stop at the first failure, and intI picks the
            // caption for the message from gudt項目Data0302. The delivery date must also be later
            // than gintLockDate when that value is positive.
            if (cboKUBUN.SelectedIndex < 0) { intI = 2; ctl = cboKUBUN; }
            else if (modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTENPO, txtTenpo.Text) == "未登録") { intI = 6; ctl = txtTenpo; }
            else if (lblSiireNM.Text == "" || lblSiireNM.Text == "未登録") { intI = 7; ctl = txtSiire; }
            else if (modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTANTO, txtTanto.Text) == "未登録") { intI = 8; ctl = txtTanto; }
            else if (!Information.IsDate(Strings.Format(intSDate, "0000/00/00"))) { intI = 11; ctl = txtSDate; }
            else if (!Information.IsDate(Strings.Format(intDDate, "0000/00/00")) || (0 < modMT0302.gintLockDate && intDDate <= modMT0302.gintLockDate)) { intI = 12; ctl = txtDDate; }
            else if (modMyTool.fncCheck_CInt(txtDenp.Text) <= 0) { intI = 13; ctl = txtDenp; }
            if (ctl == null) return true;
            MessageBox.Show(modMT0302.gudt項目Data0302[intI].strName + " を正しく入力して下さい。", "確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            ctl.Focus();
            return false;
        }

        /// <summary>Puts the screen's slip key into gobjSITZ and counts the slips with that key (on any processing date).</summary>
        private int fncGetDenpCount(bool blnSDate無視)
        {
            // The key is written into the shared gobjSITZ itself, and later reads of that object
            // use it.
            ClsSITZ objSITZ = modMT0302.gobjSITZ;
            objSITZ.mudtKey.intKAISYA = modMT0302.gintIni会社;
            objSITZ.mudtKey.intS_DATE = modMyTool.fncCheck_CInt(txtSDate.Text);
            objSITZ.mudtKey.intTENPO = modMyTool.fncCheck_CInt(txtTenpo.Text);
            // Class index 0 maps to kubn 1.
            objSITZ.mudtKey.intKUBN = cboKUBUN.SelectedIndex + 1;
            objSITZ.mudtKey.intSIIRE = modMyTool.fncCheck_CInt(txtSiire.Text);
            objSITZ.mudtKey.intDDATE = modMyTool.fncCheck_CInt(txtDDate.Text);
            objSITZ.mudtKey.intDENP = modMyTool.fncCheck_CInt(txtDenp.Text);
            return objSITZ.FncSITZ_Check_SEQ_SDATE();
        }

        /// <summary>Loads the slip of the screen's key into gobjSITZ; false (with a message unless bln確認なし) when there is none.</summary>
        private bool fncGet_1仕入伝票(bool bln確認なし)
        {
            // The short-circuit order matters: the count sets the key, the max lookup fills in the
            // processing date, and only then are the header and lines read with that date.
            if (0 < fncGetDenpCount(true) && modMT0302.gobjSITZ.FncSITZ_SEQ_Get_SDATE() && modMT0302.gobjSITZ.FncSITZ_DATA_Get())
                return true;
            if (!bln確認なし)
                MessageBox.Show("この伝票はありません。", "確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>Shows the slip in gobjSITZ through sub表示_1伝票, with its own billing partner.</summary>
        private void sub表示_1仕入伝票()
        {
            ClsSITZ.Key udtKey = modMT0302.gobjSITZ.mudtKey;
            // The order object gets the same key, copied field by field because ClsHACY.Key is a
            // separate struct without intDDATE or intCYOUAI.
            modMT0302.gobjHACY.mudtKey = new ClsHACY.Key { intKAISYA = udtKey.intKAISYA, intS_DATE = udtKey.intS_DATE, intTENPO = udtKey.intTENPO,
                intKUBN = udtKey.intKUBN, intSIIRE = udtKey.intSIIRE, intDENP = udtKey.intDENP };
            sub表示_1伝票(modMT0302.genmMode);
            txtTyouai.Text = udtKey.intCYOUAI.ToString();
            // The handler is called directly, so the box is validated as if the user had left it.
            txtTyouai_Validated(txtTyouai, EventArgs.Empty);
        }

        /// <summary>Points out the lines flagged as errors.</summary>
        private void subCheckUpdateMeisaiErr()
        {
            string strGYO = "";
            // Both bounds are needed: the grid may show more rows than the array holds, and slot 0
            // is skipped.
            for (int i = 1; i <= mrsMEISAI.MaxMRows && i < modMT0302.gudtMeisai.Length; i++)
                if (modMT0302.gudtMeisai[i].intERR != 0)
                    strGYO += " " + i.ToString();
            if (strGYO != "")
                MessageBox.Show("エラーの明細があります。 行:" + strGYO + "\r\n確認して下さい。", "確認", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Puts an item record (or the empty record) into the line array of grid row intMRow.</summary>
        private void subSet_MeisaiArray(int intMRow, clsSYOHN.mclsSYOHN.Data udtSYOHN)
        {
            // Grid rows are 0-based and the line array is 1-based, so row 0 fills slot 1.
            int i = intMRow + 1;
            ClsSITZ.Data_M udtM = modMT0302.gudtMeisai[i];
            udtM.intGYO = i;
            // A known item code marks the line as kind 1, and a code of 0 as kind 2.
            udtM.intMKUBN = udtSYOHN.mlngCD != 0 ? 1 : 2;
            udtM.lngJAN = udtSYOHN.mlngCD;
            udtM.intBUMON = udtSYOHN.mintBUMON;
            udtM.intMAKER = udtSYOHN.mintMAKER;
            udtM.intITAK = udtSYOHN.mintITAK;
            udtM.intTAXKUBN = udtSYOHN.mintSIRTAX;
            udtM.intHAHOU = modMT0302.gint発注方法;
            udtM.intTOKUBAI = chkTOKUBAI.Checked ? 1 : 0;
            udtM.lngTANTO = modMyTool.fncCheck_CLng(txtTanto.Text);
            udtM.decDKIN = udtSYOHN.mdecDKIN;
            udtM.decDKINS = udtSYOHN.mdecDKINS;
            udtM.decUKIN = udtSYOHN.mdecUKIN;
            udtM.decUKINS = udtSYOHN.mdecUKINS;
            // 画面の単価: 内税は税込、それ以外は税抜
            udtM.decDKINN = Math.Round(udtSYOHN.mintSIRTAX == 1 ? udtSYOHN.mdecDKINS : udtSYOHN.mdecDKIN, 0);
            // Math.Round with 0 decimals rounds halves to even, so 102.5 becomes 102.
            udtM.decUKINN = Math.Round(udtSYOHN.mintSIRTAX == 1 ? udtSYOHN.mdecUKINS : udtSYOHN.mdecUKIN, 0);
            // The struct was copied out and changed, and it has to be stored back or the array
            // would not change.
            modMT0302.gudtMeisai[i] = udtM;
            subCell_KOSU(intMRow, udtM.decKOSU);
        }

        private void subDisp_MeisaiArray(int intMRow)
        {
            modMT0302.sub表示MrsRow(mrsMEISAI, intMRow);
        }

        /// <summary>True when all lines of the order come from one order date.</summary>
        private bool fncCheck同一発注日(ClsHACY objHACY)
        {
            for (int i = 2; i <= objHACY.mintM_Read_Max; i++)
                if (objHACY.mudtM[i].intS_DATE != objHACY.mudtM[1].intS_DATE)
                    return false;
            return true;
        }

        /// <summary>0 when no line was received, -1 when only some were, else the receipt slip number.</summary>
        private int fncGetSIDENP(ClsHACY.Data_M[] udtM, int intMax)
        {
            int intCount = 0, intDenp = 0;
            for (int i = 1; i <= intMax; i++)
                if (udtM[i].intSIDENP != 0) { intCount++; intDenp = udtM[i].intSIDENP; }
            // With 3 lines and receipt numbers 0, 57 and 57, two of three are set, giving -1; when
            // all three are set, the last one seen is returned.
            return intCount == 0 ? 0 : intCount < intMax ? -1 : intDenp;
        }

        private void txtH_Denp_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers the lookup, and the slip is shown only when the lookup succeeds.
            if (e.KeyCode == Keys.Return && fncGet_1発注伝票(0))
                sub表示_1伝票(modMT0302.genmMode);
        }

        /// <summary>A modal dialog with the body and 決定 / キャンセル; true on 決定.</summary>
        private static bool fncDialog(string strTitle, Control ctlBody, Func<bool> fncOK)
        {
            using (Form frm = new Form { Text = strTitle, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(ctlBody.Width + 20, ctlBody.Height + 60), MinimizeBox = false, MaximizeBox = false })
            {
                // Button positions are measured from the body's width and height, so both buttons
                // sit below the body at its right.
                Button btnOK = new Button { Name = "btnOK", Text = "決定", Location = new Point(ctlBody.Width - 170, ctlBody.Height + 20) };
                Button btnCancel = new Button { Name = "btnCancel", Text = "キャンセル", Location = new Point(ctlBody.Width - 85, ctlBody.Height + 20), DialogResult = DialogResult.Cancel };
                // 決定 closes the dialog only when fncOK approves; otherwise the dialog stays open
                // for correction.
                btnOK.Click += (s, e) => { if (fncOK()) frm.DialogResult = DialogResult.OK; };
                ctlBody.Location = new Point(10, 10);
                frm.Controls.AddRange(new Control[] { ctlBody, btnOK, btnCancel });
                // Enter presses 決定 and Esc presses キャンセル.
                frm.AcceptButton = btnOK;
                frm.CancelButton = btnCancel;
                return frm.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>Master search; intNo 5 lists the company's departments. The picked code, -1 on cancel.</summary>
        private long fnc検索ByMasterGet(int intNo)
        {
            ListBox lst = new ListBox { Name = "lstMaster", Size = new Size(300, 240) };
            // Each entry starts with the code padded to four digits, which the return line parses
            // back.
            foreach (DataRow r in modMT0302.gobjCommDB.pfcGetTable("SELECT cd, nm FROM bumon WHERE kaisya = @p0 ORDER BY cd", modMT0302.gintIni会社).Rows)
                lst.Items.Add(Strings.Format(r["cd"], "0000") + "  " + r["nm"]);
            if (!fncDialog(mXml画面定義.XmlBUMON + "検索", lst, () => lst.SelectedIndex >= 0))
                return -1;
            // For an entry beginning 0012, the first four characters parse to 12.
            return long.Parse(lst.SelectedItem.ToString().Substring(0, 4));
        }

        /// <summary>Quick registration of the unknown item code of row intMRow (name, department, cost, price); false on cancel.</summary>
        private bool ShowSyohn_Quick(int intMRow, int intKeta)
        {
            // The code being registered is the one last set in element 0 of gobjSYOHN.
            long lngCD = modMT0302.gobjSYOHN.mudtSYOHN[0].mlngCD;
            Panel pnl = new Panel { Size = new Size(340, 150) };
            string[] strLabel = { "商品コード", "商品名称", mXml画面定義.XmlBUMON, "原単価", "売単価" };
            TextBox[] txt = new TextBox[5];
            for (int i = 0; i < 5; i++)
            {
                pnl.Controls.Add(new Label { Text = strLabel[i], Location = new Point(0, i * 28 + 3), Size = new Size(90, 22) });
                txt[i] = new TextBox { Name = "txtQuick" + i.ToString(), Location = new Point(95, i * 28), Size = new Size(240, 22) };
                pnl.Controls.Add(txt[i]);
            }
            txt[0].Text = lngCD.ToString();
            txt[0].ReadOnly = true;
            clsBUMON.mclsBUMON objBumon = new clsBUMON.mclsBUMON(modMT0302.gobjCommDB);
            bool blnOK = fncDialog(mXml画面定義.XmlSYOHN + "簡易登録", pnl, () =>
            {
                objBumon.mudtBUMON[0].mintKAISYA = modMT0302.gintIni会社;
                objBumon.mudtBUMON[0].mintCD = modMyTool.fncCheck_CInt(txt[2].Text);
                // The dialog stays open until a name is given and the department code is found for
                // the company.
                if (txt[1].Text.Trim() != "" && objBumon.fnc部門_get()) return true;
                MessageBox.Show(txt[1].Text.Trim() == "" ? "名称を入力して下さい。" : modMessage.gstrMsg部門未登録, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            });
            if (!blnOK) return false;
            clsBUMON.mclsBUMON.Data udtB = objBumon.mudtBUMON[0];
            decimal decDKIN = modMyTool.fncCheck_CLng(txt[3].Text), decUKIN = modMyTool.fncCheck_CLng(txt[4].Text);
            // The whole array is replaced by one record for all stores (tenpo 0), which fnc商品_ins
            // then upserts; the tax setting and mintITAK come from the department.
            modMT0302.gobjSYOHN.mudtSYOHN = new[] { new clsSYOHN.mclsSYOHN.Data {
                mintKAISYA = modMT0302.gintIni会社, mintTENPO = 0, mlngCD = lngCD, mstrNM = txt[1].Text.Trim(), mintBUMON = udtB.mintCD,
                mintSIIRE = modMyTool.fncCheck_CInt(txtSiire.Text), mintITAK = udtB.mintIKUBN, mintSIRTAX = udtB.mintSIRTAX,
                mdecDKIN = decDKIN, mdecDKINS = modMyTool.fncGet税込額(decDKIN, modMT0302.gint端数処理, udtB.mintCD),
                mdecUKIN = decUKIN, mdecUKINS = modMyTool.fncGet税込額(decUKIN, modMT0302.gint端数処理, udtB.mintCD) } };
            modMT0302.gobjSYOHN.fnc商品_ins();
            // Writing the code into the row's JAN cell puts the registered code on that grid row.
            mrsMEISAI[intMRow, "JAN"].Text = lngCD.ToString();
            return true;
        }
    }
}
