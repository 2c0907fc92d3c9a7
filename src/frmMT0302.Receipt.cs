/*
 * Loads a HACY slip, or the SITZ record already made from it, into the shared 1-based line array
 * modMT0302.gudtMeisai and the mrsMEISAI grid. It recomputes line amounts when a corrected
 * quantity is entered, keeps the totals and tax in modMT0302.gudtGoukei and on screen, and builds
 * the SITZ lines and HACY line updates from the screen. fncGet_1発注伝票 fills gobjHACY and gobjSITZ
 * and sets genmMode; sub表示_1伝票 reads those objects to fill gudtMeisai and the header. Grid edits
 * run mrsHACYM_Validated, then fncCheckSet_MrsValue, then subTotal_Mrs, which always ends in
 * subTotal_ALL. Grid row r is gudtMeisai[r + 1], because slot 0 of every line array here is left
 * unused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using clsHACY;
using clsSITZ;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
namespace MT0302
{
    public partial class frmMT0302 {

        private void mrsHACYM_Validated(object sender, EventArgs e)
        {
            // A negative ActiveMRowIndex means no grid row is active, so there is nothing to
            // check.
            if (0 <= mrsMEISAI.ActiveMRowIndex)
            {
                // When the corrected quantity is not numeric, focus goes back to the grid so the
                // user must fix the cell before moving on.
                if (!this.fncCheckSet_MrsValue(sender))
                {
                    mrsMEISAI.Focus();
                }
            }
        }

        /// <summary>
        /// Works only on the TEISEI cell of the active row; any other cell is accepted untouched
        /// with true.
        /// </summary>
        private bool fncCheckSet_MrsValue(object sender)
        {
            // Holds the parsed corrected quantity; it stays 0 unless the TEISEI branch parses the
            // cell text.
            decimal newKosu = 0m;
            int activeMRowIndex = mrsMEISAI.ActiveMRowIndex;
            if (Operators.CompareString(mrsMEISAI.ActiveCellKey, "TEISEI", false) == 0)
            {
                if (!Information.IsNumeric(this.mrsMEISAI.ActiveCell.Text))
                {
                    return false;
                }
                newKosu = Conversions.ToDecimal(this.mrsMEISAI.ActiveCell.Text);
                // Grid row r maps to gudtMeisai[r + 1]; an unchanged quantity skips all
                // recalculation and the totals refresh.
                if (modMT0302.gudtMeisai[activeMRowIndex + 1].decKOSU != newKosu)
                {
                    int meisaiIndex = activeMRowIndex + 1;
                    modMT0302.gudtMeisai[meisaiIndex].decKOSU = newKosu;
                    // Each of the six amounts is a unit price times the new quantity, passed
                    // through modMyTool.fncRound with 0 and either gintRound原価 (the D amounts) or
                    // gintRound売価 (the U amounts); e.g. DKINN 120 and quantity 3 give 360 before
                    // rounding.
                    modMT0302.gudtMeisai[meisaiIndex].decDKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decDKINN * modMT0302.gudtMeisai[meisaiIndex].decKOSU, 0, modMT0302.gintRound原価);
                    modMT0302.gudtMeisai[meisaiIndex].decUKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decUKINN * modMT0302.gudtMeisai[meisaiIndex].decKOSU, 0, modMT0302.gintRound売価);
                    modMT0302.gudtMeisai[meisaiIndex].decDKEI = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decKOSU * modMT0302.gudtMeisai[meisaiIndex].decDKIN, 0, modMT0302.gintRound原価);
                    modMT0302.gudtMeisai[meisaiIndex].decDKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decKOSU * modMT0302.gudtMeisai[meisaiIndex].decDKINS, 0, modMT0302.gintRound原価);
                    modMT0302.gudtMeisai[meisaiIndex].decUKEI = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decKOSU * modMT0302.gudtMeisai[meisaiIndex].decUKIN, 0, modMT0302.gintRound売価);
                    modMT0302.gudtMeisai[meisaiIndex].decUKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[meisaiIndex].decKOSU * modMT0302.gudtMeisai[meisaiIndex].decUKINS, 0, modMT0302.gintRound売価);
                    // The grid's DKEI and UKEI columns show the N amounts (DKEIN, UKEIN), not the
                    // DKEI and UKEI fields of the line.
                    this.mrsMEISAI[activeMRowIndex, "DKEI"].Value = modMT0302.gudtMeisai[meisaiIndex].decDKEIN;
                    this.mrsMEISAI[activeMRowIndex, "UKEI"].Value = modMT0302.gudtMeisai[meisaiIndex].decUKEIN;
                    // Re-sums every line so the header totals and tax follow the changed quantity.
                    this.subTotal_Mrs(true);
                }
            }
            // False only for a corrected quantity that is not a number; nothing is changed then.
            return true;
        }

        /// <summary>
        /// Shows the totals stored in a SITZ header record without looking at the lines; the
        /// overall total is TDKEIN + TAXKIN + SORYO - NEBIKI, e.g. 10000 + 800 + 500 - 300 = 11000.
        /// Always returns true.
        /// </summary>
        private bool fnc表示_合計項目(ClsSITZ.Data_T mudtT)
        {
            decimal total = mudtT.decTDKEIN + mudtT.decTAXKIN + mudtT.decSORYO - mudtT.decNEBIKI;
            // gbln数量少数桁 picks a two-decimal mask for the quantity total; every money figure uses a
            // whole-number mask.
            if (modMT0302.gbln数量少数桁)
            {
                this.lblTkosu.Text = Strings.Format(mudtT.decTKOSU, "##,###,###,##0.00");
            }
            else
            {
                this.lblTkosu.Text = Strings.Format(mudtT.decTKOSU, "##,###,###,##0");
            }
            this.lblTDkei.Text = Strings.Format(mudtT.decTDKEIN, "##,###,###,##0");
            this.lblTUkei.Text = Strings.Format(mudtT.decTUKEIN, "##,###,###,##0");
            this.txtGoukei.Text = Strings.Format(total, "##,###,###,##0");
            this.txtTAX.Text = Strings.Format(mudtT.decTAXKIN, "##,###,###,##0");
            this.txtNEBIK.Text = Strings.Format(mudtT.decNEBIKI, "##,###,###,##0");
            this.txtUnsou.Text = Strings.Format(mudtT.decSORYO, "##,###,###,##0");
            return true;
        }

        /// <summary>
        /// Rebuilds gudtGoukei from every undeleted line. With blnDsp false the sum and tax labels
        /// are left alone, but gudtGoukei, mdecOldTax and, through subTotal_ALL, txtGoukei are
        /// still updated.
        /// </summary>
        private void subTotal_Mrs(bool blnDsp = true)
        {
            decimal totalDkei = 0m;
            decimal totalUkei = 0m;
            decimal totalDkeis = 0m;
            decimal totalUkeis = 0m;
            decimal totalDkein = 0m;
            decimal totalUkein = 0m;
            decimal totalKosu = 0m;
            // gudtGoukei is cleared first because the tax-class bases below are added into it
            // directly.
            modMT0302.subClearT(ref modMT0302.gudtGoukei);
            int intReadMax = this.mrsMEISAI.MaxMRows;
            checked {
                // Runs i from 1 to MaxMRows inclusive, so gudtMeisai must have at least MaxMRows +
                // 1 slots.
                for (int i = 1; i <= intReadMax; i++)
                {
                    // Lines with a nonzero intchkDelete count toward no total.
                    if (modMT0302.gudtMeisai[i].intchkDelete == 0)
                    {
                        totalKosu += modMT0302.gudtMeisai[i].decKOSU;
                        totalDkei += modMT0302.gudtMeisai[i].decDKEI;
                        totalDkeis += modMT0302.gudtMeisai[i].decDKEIS;
                        totalDkein += modMT0302.gudtMeisai[i].decDKEIN;
                        totalUkei += modMT0302.gudtMeisai[i].decUKEI;
                        totalUkeis += modMT0302.gudtMeisai[i].decUKEIS;
                        totalUkein += modMT0302.gudtMeisai[i].decUKEIN;
                        // intTAXKUBN 0, 1 and 2 each add DKEI and UKEI to their own base pair
                        // (SZEI, UZEI, HZEI); any other value still counts in the line totals but
                        // in no tax base.
                        switch (modMT0302.gudtMeisai[i].intTAXKUBN)
                        {
                            case 0:
                                modMT0302.gudtGoukei.decSZEI_TAISYO_D += modMT0302.gudtMeisai[i].decDKEI;
                                modMT0302.gudtGoukei.decSZEI_TAISYO_U += modMT0302.gudtMeisai[i].decUKEI;
                                break;
                            case 1:
                                modMT0302.gudtGoukei.decUZEI_TAISYO_D += modMT0302.gudtMeisai[i].decDKEI;
                                modMT0302.gudtGoukei.decUZEI_TAISYO_U += modMT0302.gudtMeisai[i].decUKEI;
                                break;
                            case 2:
                                modMT0302.gudtGoukei.decHZEI_TAISYO_D += modMT0302.gudtMeisai[i].decDKEI;
                                modMT0302.gudtGoukei.decHZEI_TAISYO_U += modMT0302.gudtMeisai[i].decUKEI;
                                break;
                        }
                    }
                }
            }
            // Tax comes only from the SZEI cost base: the tax-included amount from fncGet税込額 minus
            // the base.
            decimal taxIncluded = modMyTool.fncGet税込額(modMT0302.gudtGoukei.decSZEI_TAISYO_D, modMT0302.gintTAXCOMP, 0);
            decimal TotalTax = taxIncluded - modMT0302.gudtGoukei.decSZEI_TAISYO_D;
            // When gintTAXKUBN is anything but 1, tax is zero.
            if (modMT0302.gintTAXKUBN != 1)
            {
                TotalTax = default(decimal);
            }
            if (blnDsp)
            {
                if (modMT0302.gbln数量少数桁)
                {
                    this.lblTkosu.Text = Strings.Format(totalKosu, "##,###,###,##0.00");
                }
                else
                {
                    this.lblTkosu.Text = Strings.Format(totalKosu, "##,###,###,##0");
                }
                this.lblTDkei.Text = Strings.Format(totalDkein, "##,###,###,##0");
                this.lblTUkei.Text = Strings.Format(totalUkein, "##,###,###,##0");
                // txtTAX is rewritten only when the computed tax differs from the last computed
                // one, so a hand-entered tax stays in the box until the lines change the tax.
                if (this.mdecOldTax != TotalTax)
                {
                    this.txtTAX.Text = Strings.Format(TotalTax, "##,###,###,##0");
                }
            }
            // Recorded even when nothing was shown, so a later call with blnDsp true leaves txtTAX
            // alone unless the tax changes again.
            this.mdecOldTax = TotalTax;
            modMT0302.gudtGoukei.lngTANTO = modMyTool.fncCheck_CLng(this.txtTanto.Text);
            modMT0302.gudtGoukei.decTKOSU = totalKosu;
            modMT0302.gudtGoukei.decTDKEI = totalDkei;
            modMT0302.gudtGoukei.decTDKEIS = totalDkeis;
            modMT0302.gudtGoukei.decTDKEIN = totalDkein;
            modMT0302.gudtGoukei.decTUKEI = totalUkei;
            modMT0302.gudtGoukei.decTUKEIS = totalUkeis;
            modMT0302.gudtGoukei.decTUKEIN = totalUkein;
            // Discount, shipping and tax are taken from the text boxes, not from the sums, so
            // typed values take part in the stored totals.
            modMT0302.gudtGoukei.decNEBIKI = modMyTool.fncCheck_CLng(this.txtNEBIK.Text);
            modMT0302.gudtGoukei.decSORYO = modMyTool.fncCheck_CLng(this.txtUnsou.Text);
            modMT0302.gudtGoukei.decTAXKIN = modMyTool.fncCheck_CLng(this.txtTAX.Text);
            // Recomputes the grand total and stores shipping and discount from the boxes as they
            // now stand.
            this.subTotal_ALL();
        }

        /// <summary>
        /// Works only from the on-screen texts: each empty box is set to "0", then the grand total
        /// is dkei + tax + soryo - nebiki, e.g. 5000 + 400 + 300 - 200 = 5500.
        /// </summary>
        private void subTotal_ALL()
        {
            int dkei = 0;
            int tax = 0;
            int nebiki = 0;
            int soryo = 0;
            if (Operators.CompareString(this.lblTDkei.Text, "", false) == 0)
            {
                this.lblTDkei.Text = "0";
            }
            if (Operators.CompareString(this.txtUnsou.Text, "", false) == 0)
            {
                this.txtUnsou.Text = "0";
            }
            if (Operators.CompareString(this.txtNEBIK.Text, "", false) == 0)
            {
                this.txtNEBIK.Text = "0";
            }
            if (Operators.CompareString(this.txtTAX.Text, "", false) == 0)
            {
                this.txtTAX.Text = "0";
            }
            dkei = modMyTool.fncCheck_CInt(this.lblTDkei.Text);
            soryo = modMyTool.fncCheck_CInt(this.txtUnsou.Text);
            nebiki = modMyTool.fncCheck_CInt(this.txtNEBIK.Text);
            tax = modMyTool.fncCheck_CInt(this.txtTAX.Text);
            // Integer sum in a checked block, so a total outside the int range throws
            // OverflowException rather than wrapping.
            int goukei = checked(dkei + tax + soryo - nebiki);
            this.txtGoukei.Text = Strings.Format(goukei, "##,###,###,##0");
            // SORYO and NEBIKI are written again as ints, replacing the values subTotal_Mrs stored
            // just before.
            modMT0302.gudtGoukei.decSORYO = Conversions.ToDecimal(soryo);
            modMT0302.gudtGoukei.decNEBIKI = Conversions.ToDecimal(nebiki);
        }
        /// <summary>
        /// Refreshes the totals, fills the gobjSITZ key from the header boxes, gathers qualifying
        /// lines into gobjSITZ.mudtMB and, unless mblnAction未入荷 is set, writes receipt data back
        /// onto each HACY line. Returns the last fncAdd仕入バラ result, or 0 when no line qualified.
        /// </summary>
        private int fncMake仕入Data(modMT0302.処理Mode enmMode)
        {
            int index = 0;
            int tenpo = 0;
            int result = 0;
            int kubun = default(int);
            List<ClsSITZ.Data_M> mudtMB = new List<ClsSITZ.Data_M>();
            // The combo index is zero-based while the key value is 1-based: index 0 gives kubun 1.
            kubun = (this.cboKUBUN.SelectedIndex + 1);
            tenpo = modMyTool.fncCheck_CInt(this.txtTenpo.Text);
            // Recomputes gudtGoukei first so the header built below carries the current lines and
            // boxes.
            this.subTotal_Mrs(true);
            modMT0302.gudtGoukei.intITAK = Conversions.ToInteger(Interaction.IIf(chkItaku.Checked, 1, 0));
            // Mode is read from the global genmMode, not the parameter; in 新規 mode these five
            // header fields start at zero.
            if (modMT0302.genmMode == modMT0302.処理Mode.新規)
            {
                modMT0302.gudtGoukei.decSKEI = default(decimal);
                modMT0302.gudtGoukei.lngTEGATA = 0L;
                modMT0302.gudtGoukei.intTEDATE = 0;
                modMT0302.gudtGoukei.decTESURYO = default(decimal);
                modMT0302.gudtGoukei.lngZAN = 0L;
            }
            modMT0302.gudtGoukei.strMEMO = this.txtBiko.Text.TrimEnd();
            ClsSITZ objSITZ = modMT0302.gobjSITZ;
            objSITZ.mudtKey.intS_DATE = modMyTool.fncCheck_CInt(this.txtSDate.Text);
            objSITZ.mudtKey.intTENPO = modMyTool.fncCheck_CInt(this.txtTenpo.Text);
            objSITZ.mudtKey.intKUBN = kubun;
            objSITZ.mudtKey.intSIIRE = modMyTool.fncCheck_CInt(this.txtSiire.Text);
            objSITZ.mudtKey.intDDATE = modMyTool.fncCheck_CInt(this.txtDDate.Text);
            objSITZ.mudtKey.intDENP = modMyTool.fncCheck_CInt(this.txtDenp.Text);
            objSITZ.mudtKey.intCYOUAI = modMyTool.fncCheck_CInt(this.txtTyouai.Text);
            checked
            {
                int lastRow = this.mrsMEISAI.MaxMRows - 1;
                int row = 0;
                // Visits rows 0 to MaxMRows - 1, i.e. gudtMeisai slots 1 to MaxMRows.
                while (row <= lastRow)
                {
                    index = row + 1;
                    // Only lines with intMKUBN 1 that are undeleted, have a nonzero quantity and
                    // intERR 0 become SITZ lines.
                    if (((modMT0302.gudtMeisai[index].intMKUBN == 1) & (modMT0302.gudtMeisai[index].intchkDelete == 0)) && modMT0302.gudtMeisai[index].decKOSU != 0m && modMT0302.gudtMeisai[index].intERR == 0)
                    {
                        result = modMT0302.fncAdd仕入バラ(modMT0302.gudtMeisai[index], ref mudtMB, tenpo, kubun);
                        // A negative result stops the whole loop, so this row and every later row
                        // also miss their HACY update below.
                        if (result < 0)
                        {
                            break;
                        }
                    }
                    // The HACY update below runs for every visited row, whether or not the line
                    // became a SITZ line.
                    if (!this.mblnAction未入荷)
                    {
                        ClsHACY objHACY = modMT0302.gobjHACY;
                        // Conversions.ToLong and ToInteger throw on text that is not a number, so
                        // empty txtTanto or txtDenp makes this step fail.
                        objHACY.mudtM[index].lngTANTO = Conversions.ToLong(this.txtTanto.Text);
                        objHACY.mudtM[index].intSIDATE = modMyTool.fncCheck_CInt(this.txtDDate.Text);
                        objHACY.mudtM[index].decSIKOSU = modMT0302.gudtMeisai[index].decKOSU;
                        objHACY.mudtM[index].intSIDENP = Conversions.ToInteger(this.txtDenp.Text);
                        objHACY.mudtM[index].intchkDelete = modMT0302.gudtMeisai[index].intchkDelete;
                    }
                    row += 1;
                }
                // Sized Count + 1 and filled from slot 1 to keep the 1-based layout: three
                // gathered lines give a length-4 array with slot 0 empty.
                modMT0302.gobjSITZ.mudtMB = new ClsSITZ.Data_M[mudtMB.Count + 1];
                // gobjSITZ.mudtM is gudtMeisai itself, not a copy, so later edits to the screen's
                // lines are visible through it.
                modMT0302.gobjSITZ.mudtM = modMT0302.gudtMeisai;
                mudtMB.CopyTo(modMT0302.gobjSITZ.mudtMB, 1);
                return result;
            }
        }
        /// <summary>
        /// Fetches the HACY slip keyed by the form's boxes and decides between 新規 and 変更 mode. In
        /// 変更 mode it also loads the existing SITZ record. It shows a message and returns false on
        /// each failure case.
        /// </summary>
        private bool fncGet_1発注伝票(int intS_DATE)
        {
            bool result = false;
            string Message = "";
            int siire = modMyTool.fncCheck_CInt(this.txtSiire.Text);
            int sidenp = 0;
            checked
            {
                modMT0302.gobjHACY.mintKaisya = modMT0302.gintIni会社;
                ClsHACY objHACY = modMT0302.gobjHACY;
                objHACY.mudtKey.intKAISYA = modMT0302.gintIni会社;
                objHACY.mudtKey.intS_DATE = intS_DATE;
                objHACY.mudtKey.intTENPO = modMyTool.fncCheck_CInt(this.txtTenpo.Text);
                objHACY.mudtKey.intKUBN = 1;
                // With intS_DATE 0 the SIIRE key is also 0, so the fetch can match several slips;
                // the same-date check below then rejects a number that is not unique.
                objHACY.mudtKey.intSIIRE = Conversions.ToInteger(Interaction.IIf(intS_DATE == 0, 0, siire));
                objHACY.mudtKey.intDENP = modMyTool.fncCheck_CInt(this.txtH_Denp.Text);
                result = modMT0302.gobjHACY.FncHACYU_DATA_Get(0);
                if (result)
                {
                    // A successful fetch with no lines means the slip number matched nothing.
                    if (modMT0302.gobjHACY.mintM_Read_Max == 0)
                    {
                        Message = "この発注伝票はありません。\r\n    処理を中止します";
                        Interaction.MsgBox(Message, MsgBoxStyle.Exclamation, "確認");
                        return false;
                    }
                    if (intS_DATE == 0 && !this.fncCheck同一発注日(modMT0302.gobjHACY))
                    {
                        Message = "この発注伝票番号は複数あります。\r\n    検索で選択して下さい。";
                        Interaction.MsgBox(Message, MsgBoxStyle.Exclamation, "確認");
                        return false;
                    }
                }
                // Runs even when the fetch returned false. By the branches below, 0 means no line
                // has a SITZ number yet, -1 means the process must stop, and any other value is
                // the SITZ number to load.
                sidenp = this.fncGetSIDENP(modMT0302.gobjHACY.mudtM, modMT0302.gobjHACY.mintM_Read_Max);
                if (sidenp == 0)
                {
                    modMT0302.genmMode = modMT0302.処理Mode.新規;
                }
                else
                {
                    if (sidenp == -1)
                    {
                        Message = "この発注伝票は、既に仕入処理されているものがあります。\r\n                " + "処理を中止します";
                        Interaction.MsgBox(Message, MsgBoxStyle.Exclamation, "確認");
                        return false;
                    }
                    modMT0302.genmMode = modMT0302.処理Mode.変更;
                    modMT0302.gobjSITZ.mintKaisya = modMT0302.gintIni会社;
                    ClsSITZ objSITZ = modMT0302.gobjSITZ;
                    objSITZ.mudtKey.intKAISYA = modMT0302.gintIni会社;
                    objSITZ.mudtKey.intS_DATE = modMT0302.gobjHACY.mudtKey.intS_DATE;
                    objSITZ.mudtKey.intTENPO = modMT0302.gobjHACY.mudtKey.intTENPO;
                    objSITZ.mudtKey.intKUBN = modMT0302.gobjHACY.mudtKey.intKUBN;
                    objSITZ.mudtKey.intSIIRE = modMT0302.gobjHACY.mudtKey.intSIIRE;
                    objSITZ.mudtKey.intDDATE = modMT0302.gobjHACY.mudtM[1].intSIDATE;
                    objSITZ.mudtKey.intDENP = sidenp;
                    // A positive check result is needed before the SEQ and data reads; anything
                    // else counts as not found.
                    if (0 < modMT0302.gobjSITZ.FncSITZ_Check_SEQ_SDATE())
                    {
                        result = modMT0302.gobjSITZ.FncSITZ_SEQ_Get_SDATE();
                        if (result)
                        {
                            result = modMT0302.gobjSITZ.FncSITZ_DATA_Get();
                        }
                    }
                    else
                    {
                        result = false;
                    }
                    if (!result)
                    {
                        Message = "既に仕入処理されていますが、仕入データに見つかりません。";
                        Interaction.MsgBox(Message, MsgBoxStyle.Exclamation, "確認");
                        return false;
                    }
                    Message = "既に仕入登録されたデータです。";
                    Interaction.MsgBox(Message, MsgBoxStyle.Information, "確認");
                }
                // Sets up the screen for the chosen mode before returning; in 新規 mode the result
                // is the HACY fetch result.
                this.sub処理区分画面設定(modMT0302.genmMode);
                return result;
            }
        }
        
        /// <summary>
        /// Fills gudtMeisai, the grid and the header boxes from gobjHACY (新規) or gobjSITZ (変更),
        /// then locks the key boxes; 変更 mode locks more of the header.
        /// </summary>
        private void sub表示_1伝票(modMT0302.処理Mode enmMode)
        {
            string str = "";
            checked
            {
                if (enmMode == modMT0302.処理Mode.新規)
                {
                    modMT0302.gintReadMax = modMT0302.gobjHACY.mintM_Read_Max;
                    // gintReadMax + 6 slots: slot 0 unused, slots 1 to gintReadMax for lines, five
                    // spare; e.g. 10 lines give 16 slots.
                    modMT0302.gudtMeisai = new ClsSITZ.Data_M[modMT0302.gintReadMax + 5 + 1];
                    modMT0302.gudtIniValue = new modMT0302.MasterInfo[modMT0302.gintReadMax + 5 + 1];
                    subSetMeisaiFromHACY(modMT0302.gintReadMax);
                }
                else
                {
                    modMT0302.gintReadMax = modMT0302.gobjSITZ.mintM_Read_Max;
                    modMT0302.gudtMeisai = new ClsSITZ.Data_M[modMT0302.gintReadMax + 5 + 1];
                    modMT0302.gudtIniValue = new modMT0302.MasterInfo[modMT0302.gintReadMax + 5 + 1];
                    // Copying from index 0 keeps the 1-based layout because slot 0 is copied as
                    // well; CopyTo throws if mudtM is longer than gudtMeisai.
                    modMT0302.gobjSITZ.mudtM.CopyTo(modMT0302.gudtMeisai, 0);
                }
                modMT0302.sub表示MrsGrid(modMT0302.gobjHACY.mudtKey, modMT0302.gintReadMax, mrsMEISAI);
                // The combo is set only for intKUBN 1 or 2; any other value leaves its selection
                // as it was.
                if (0 < modMT0302.gobjHACY.mudtKey.intKUBN & modMT0302.gobjHACY.mudtKey.intKUBN < 3)
                {
                    this.cboKUBUN.SelectedIndex = modMT0302.gobjHACY.mudtKey.intKUBN - 1;
                }
                this.txtTanto.Text = modMT0302.gudtMeisai[1].lngTANTO.ToString();
                this.lblTantoNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTANTO, modMT0302.gudtMeisai[1].lngTANTO);
                this.chkItaku.Checked = (modMT0302.gudtMeisai[1].intITAK != 0);
                this.chkTOKUBAI.Checked = (modMT0302.gudtMeisai[1].intTOKUBAI != 0);
                this.txtSiire.Text = modMT0302.gobjHACY.mudtKey.intSIIRE.ToString();
                if (!this.fncGetSiireInfo(modMT0302.gobjHACY.mudtKey.intSIIRE))
                {
                    str = this.mXml画面定義.XmlSIIRE + "情報 なし";
                }
                if (enmMode == modMT0302.処理Mode.新規)
                {
                    this.txtTenpo.Text = modMT0302.gobjHACY.mudtKey.intTENPO.ToString();
                    this.lblTenpoNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTENPO, modMT0302.gobjHACY.mudtKey.intTENPO);
                    this.txtBiko.Text = modMT0302.gobjHACY.mudtM[1].strMEMO1.TrimEnd();
                    this.txtSDate.Text = Strings.Format(DateAndTime.Today, "yyyy/MM/dd");
                    // The integer is formatted with the 0000/00/00 mask, so its digits are split
                    // 4-2-2 by slashes.
                    this.txtDDate.Text = Strings.Format(modMT0302.gobjHACY.mudtM[1].intNDATE, "0000/00/00");
                    this.txtDenp.Text = this.txtH_Denp.Text;
                    // Totals for a new slip are computed from the freshly loaded lines and shown.
                    this.subTotal_Mrs(true);
                }
                else
                {
                    this.txtTenpo.Text = modMT0302.gobjSITZ.mudtKey.intTENPO.ToString();
                    this.lblTenpoNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTENPO, modMT0302.gobjSITZ.mudtKey.intTENPO);
                    this.txtBiko.Text = modMT0302.gobjSITZ.mudtT.strMEMO;
                    this.txtSDate.Text = Strings.Format(modMT0302.gobjSITZ.mudtKey.intS_DATE, "0000/00/00");
                    this.txtDDate.Text = Strings.Format(modMT0302.gobjSITZ.mudtKey.intDDATE, "0000/00/00");
                    this.txtDenp.Text = modMT0302.gobjSITZ.mudtKey.intDENP.ToString();
                    // In 変更 mode the stored header totals are shown and subTotal_Mrs runs with
                    // display off, so those labels stay as stored while gudtGoukei is rebuilt from
                    // the lines.
                    this.fnc表示_合計項目(modMT0302.gobjSITZ.mudtT);
                    this.subTotal_Mrs(false);
                }
                if (enmMode == modMT0302.処理Mode.新規)
                {
                    this.txtTenpo.Enabled = false;
                    this.cboTenpo.Enabled = false;
                    this.txtSiire.Enabled = false;
                    this.cboSiire.Enabled = false;
                    this.txtH_Denp.Enabled = false;
                }
                else
                {
                    this.txtTenpo.Enabled = false;
                    this.cboTenpo.Enabled = false;
                    this.txtSiire.Enabled = false;
                    this.cboSiire.Enabled = false;
                    this.txtH_Denp.Enabled = false;
                    this.cboKUBUN.Enabled = false;
                    this.chkItaku.Enabled = false;
                    this.txtSDate.Enabled = false;
                    this.txtDDate.Enabled = false;
                    this.txtDenp.Enabled = false;
                }
                // Function keys are set from the global genmMode, which fncGet_1発注伝票 has set.
                this.sub処理区分Fkey設定(modMT0302.genmMode);
                this.txtTanto.Focus();
            }
        }
        
        /// <summary>
        /// Copies slots 1 to intReadMax of gobjHACY.mudtM into gudtMeisai. Flags and counters the
        /// HACY line does not supply are reset to 0. Line amounts are worked out as unit price
        /// times quantity.
        /// </summary>
        private void subSetMeisaiFromHACY(int intReadMax)
        {
            checked
            {
                for (int intReadCT = 1; intReadCT <= intReadMax; intReadCT++)
                {
                    // fncMake仕入Data passes only lines whose intMKUBN is 1 to fncAdd仕入バラ, so these
                    // lines are not passed on while this flag stays 0.
                    modMT0302.gudtMeisai[intReadCT].intMKUBN = 0;
                    modMT0302.gudtMeisai[intReadCT].intGYO = modMT0302.gobjHACY.mudtM[intReadCT].intGYO;
                    modMT0302.gudtMeisai[intReadCT].intBGYO = 0;
                    modMT0302.gudtMeisai[intReadCT].lngTANTO = modMT0302.gobjHACY.mudtM[intReadCT].lngTANTO;
                    modMT0302.gudtMeisai[intReadCT].intMAKER = modMT0302.gobjHACY.mudtM[intReadCT].intMAKER;
                    modMT0302.gudtMeisai[intReadCT].intBUMON = modMT0302.gobjHACY.mudtM[intReadCT].intBUMON;
                    modMT0302.gudtMeisai[intReadCT].lngJAN = modMT0302.gobjHACY.mudtM[intReadCT].lngJAN;
                    modMT0302.gudtMeisai[intReadCT].intTOKUBAI = 0;
                    modMT0302.gudtMeisai[intReadCT].intHAHOU = modMT0302.gobjHACY.mudtM[intReadCT].intHAHOU;
                    modMT0302.gudtMeisai[intReadCT].intITAK = modMT0302.gobjHACY.mudtM[intReadCT].intITAK;
                    modMT0302.gudtMeisai[intReadCT].intTAXKUBN = modMT0302.gobjHACY.mudtM[intReadCT].intTAXKUBN;
                    modMT0302.gudtMeisai[intReadCT].intZKOSIN = 0;
                    modMT0302.gudtMeisai[intReadCT].intchkDelete = 0;
                    modMT0302.gudtMeisai[intReadCT].decDKIN = modMT0302.gobjHACY.mudtM[intReadCT].decDKIN;
                    modMT0302.gudtMeisai[intReadCT].decDKINS = modMT0302.gobjHACY.mudtM[intReadCT].decDKINS;
                    modMT0302.gudtMeisai[intReadCT].decUKIN = modMT0302.gobjHACY.mudtM[intReadCT].decUKIN;
                    modMT0302.gudtMeisai[intReadCT].decUKINS = modMT0302.gobjHACY.mudtM[intReadCT].decUKINS;
                    modMT0302.gudtMeisai[intReadCT].decKOSU = modMT0302.gobjHACY.mudtM[intReadCT].decKOSU;
                    // With intTAXKUBN 1 the N prices take the S-suffixed prices (DKINS, UKINS);
                    // otherwise they take DKIN and UKIN.
                    if (modMT0302.gudtMeisai[intReadCT].intTAXKUBN == 1)
                    {
                        modMT0302.gudtMeisai[intReadCT].decDKINN = modMT0302.gobjHACY.mudtM[intReadCT].decDKINS;
                        modMT0302.gudtMeisai[intReadCT].decUKINN = modMT0302.gobjHACY.mudtM[intReadCT].decUKINS;
                    }
                    else
                    {
                        modMT0302.gudtMeisai[intReadCT].decDKINN = modMT0302.gobjHACY.mudtM[intReadCT].decDKIN;
                        modMT0302.gudtMeisai[intReadCT].decUKINN = modMT0302.gobjHACY.mudtM[intReadCT].decUKIN;
                    }
                    // These products are not rounded, unlike the recalculation in
                    // fncCheckSet_MrsValue; e.g. price 99.5 times 3 stays 298.5 until the quantity
                    // is edited.
                    modMT0302.gudtMeisai[intReadCT].decDKEIN = modMT0302.gudtMeisai[intReadCT].decDKINN * modMT0302.gudtMeisai[intReadCT].decKOSU;
                    modMT0302.gudtMeisai[intReadCT].decUKEIN = modMT0302.gudtMeisai[intReadCT].decUKINN * modMT0302.gudtMeisai[intReadCT].decKOSU;
                    modMT0302.gudtMeisai[intReadCT].decDKEI = modMT0302.gudtMeisai[intReadCT].decDKIN * modMT0302.gudtMeisai[intReadCT].decKOSU;
                    modMT0302.gudtMeisai[intReadCT].decDKEIS = modMT0302.gudtMeisai[intReadCT].decDKINS * modMT0302.gudtMeisai[intReadCT].decKOSU;
                    modMT0302.gudtMeisai[intReadCT].decUKEI = modMT0302.gudtMeisai[intReadCT].decUKIN * modMT0302.gudtMeisai[intReadCT].decKOSU;
                    modMT0302.gudtMeisai[intReadCT].decUKEIS = modMT0302.gudtMeisai[intReadCT].decUKINS * modMT0302.gudtMeisai[intReadCT].decKOSU;
                }
            }
        }
    }
}
