/*
 * Validates and stores each edited cell of the purchase detail grid mrsMEISAI, one row at a time.
 * The grid's LeaveCell and Validated handlers call fncCheckSet_MrsValue, which dispatches on the
 * active column key (JAN, BUMON, KOSU, DKIN, UKIN) and returns a code telling the handler whether
 * to accept the cell. The JAN and BUMON paths load a product or department master into the shared
 * modMT0302.gobjSYOHN and gobjBumon objects. They then fill the row's entries in
 * modMT0302.gudtMeisai and gudtIniValue, and the price and quantity paths recompute that row's
 * totals. Both arrays are indexed at grid row + 1, so grid row 0 lives at index 1. Only after a
 * successful check do the handlers copy the row back with subDisp_MeisaiArray and refresh totals
 * with subTotal_Mrs. A double-click on the JAN or BUMON column opens a lookup and writes the
 * chosen code into the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MT0302
{
    public partial class frmMT0302 : Form
    {

        /// <summary>
        /// Opens a lookup only when the double-click landed inside the recorded horizontal bounds
        /// of the JAN or BUMON column, and only while the grid has at least one row.
        /// </summary>
        private void mrsMEISAI_DoubleClick(object sender, EventArgs e)
        {
            // The non-short-circuit & evaluates every operand; the mouse X must lie strictly
            // between the two stored positions, so a click exactly on a bound does nothing.
            if ((mrsMEISAI.MaxMRows > 0 & Operators.CompareString(mrsMEISAI.ActiveCellKey, "JAN", false) == 0) & (mintPosX1_mrsJAN < mintMouseX & mintMouseX < mintPosX2_mrsJAN))
            {
                // The product picker is set up for a single selection and filtered by the store
                // and supplier typed in the header fields; a non-numeric field is passed through
                // fncCheck_CInt.
                var SyohnSelect = new frmSYOHN_SELECT.mFrmSYOHN_SELECT
                {
                    CommDB = modMT0302.gobjCommDB,
                    mintInKaisya = modMT0302.gintIni会社,
                    mintInTENPO = modMyTool.fncCheck_CInt(txtTenpo.Text),
                    mblnMultiSelect = false,
                    mbln初期表示 = false,
                    mblnTaxMode = true,
                    mintSyohnTenpoLock = modMT0302.gintSyohnTenpoLock,
                    mintSiire_Type = modMT0302.gintSyohnSelectMode,
                    mintSiire_CD = modMyTool.fncCheck_CInt(txtSiire.Text),
                    mstrSiire = lblSiireCD.Text,
                    mstrSiire_NM = lblSiireNM.Text
                };

                SyohnSelect.ShowDialog();
                Refresh();

                // Only the first returned product code is used, and the cursor is moved to the
                // quantity cell so the user can continue without pressing Enter.
                if (SyohnSelect.mblnOutFlag)
                {
                    mrsMEISAI.ActiveCell.Text = SyohnSelect.mudtOutSYOHN[0].lngCD.ToString();
                    //リターンキー入ると味気ないので
                    mrsMEISAI.ActiveCellKey = "KOSU";
                }
            }

            // Same bounds test for the department column, using its own stored positions.
            if ((mrsMEISAI.MaxMRows > 0 & Operators.CompareString(mrsMEISAI.ActiveCellKey, "BUMON", false) == 0) & (mintPosX1_mrsBUMON < mintMouseX & mintMouseX < mintPosX2_mrsBUMON))
            {
                int intNo = 5;
                // The search result is cast with overflow checking; a value of -1 or lower leaves
                // the cell unchanged.
                int intRet = checked((int)fnc検索ByMasterGet(intNo));
                if (-1 < intRet)
                {
                    mrsMEISAI.ActiveCell.Text = intRet.ToString();

                    // The grid gets focus back before the active column changes, because the
                    // lookup has taken focus away from it.
                    mrsMEISAI.Focus();
                    mrsMEISAI.ActiveCellKey = "KOSU";
                }
            }
        }
		

		/// <summary>
		/// Runs the cell check on every cell move and blocks the move when the check refuses the
		/// value.
		/// </summary>
		private void mrsSITZM_LeaveCell(object sender, GrapeCity.Win.ElTabelle.MLeaveCellEventArgs e)
		{
			int intRtn = 0;
            int intMRow = mrsMEISAI.ActiveMRowIndex;
            bool blnYAJIRUSHI = false;

			//矢印によるセル移動を判定
			if (e.MoveStatus != GrapeCity.Win.ElTabelle.MoveStatus.SpreadChanging)
			{
				// Any move status other than SpreadChanging is passed as true; in the JAN path
				// this keeps the cursor where the move takes it and lets an unchanged code skip
				// reprocessing.
				blnYAJIRUSHI = true;
			}

			// 0 means accepted, -1 means refused, and 1 is returned only for an untouched trailing
			// row with JAN "0" and department "0", which sends focus to the total box.
			intRtn = fncCheckSet_MrsValue(sender, blnYAJIRUSHI);
			if (intRtn == 0)
			{
				//明細を配列に格納
				subDisp_MeisaiArray(intMRow);
				subTotal_Mrs(true);
			}
			else
			{
				// Cancelling keeps the cursor on the refused cell; for code 1 focus jumps to
				// txtGoukei so the empty trailing row can be left behind.
				e.Cancel = true;
				if (intRtn == 1)
				{
					txtGoukei.Focus();
				}
			}
		}

		/// <summary>
		/// Rechecks the active cell when the grid as a whole loses focus, so a value typed just
		/// before clicking elsewhere is still validated and stored.
		/// </summary>
		private void mrsSITZM_Validated(object sender, EventArgs e)
        {
			// Always true here, so the JAN path never forces the cursor to KOSU and skips an
			// unchanged code whose row has no error.
			bool blnYAJIRUSHI = true;
            checked
            {

				int intMRow = mrsMEISAI.ActiveMRowIndex;
                // A negative index means no row is active, and there is nothing to check.
                if (intMRow < 0)
                {
                    return;
                }

                //SetBarCode対応
                mlngLostJan = 0;
                // The JAN value is kept in mlngLostJan before the check runs, so the code remains
                // available even if the check later clears the cell.
                mlngLostJan = Conversions.ToLong(mrsMEISAI[intMRow, "JAN"].Value);

				// Unlike LeaveCell, code 1 is accepted here as well as 0, so the trailing-row case
				// is stored and totalled.
				if (fncCheckSet_MrsValue(sender, blnYAJIRUSHI) >= 0)
				{
					//明細を配列に格納
					subDisp_MeisaiArray(intMRow);
					subTotal_Mrs(true);
				}
                else
                {
                    // Focus returns to the grid only when the refused row is not the last grid
                    // row.
                    if (intMRow + 1 < mrsMEISAI.MaxMRows)
                    {
                        mrsMEISAI.Focus();
                    }
                }
            }
        }


		/// <summary>
		/// Checks the active cell by column key and writes the row's data; returns -1 to refuse the
		/// cell, 1 for the untouched trailing row, and 0 otherwise, including columns that have no
		/// check.
		/// </summary>
		private int fncCheckSet_MrsValue(object sender, bool bln矢印key)
		{
            var intMRow = mrsMEISAI.ActiveMRowIndex;

            string strMsg = "";

            // Row indexes start at 0, so with gintMAX仕入伝票行 = 20 the rows at index 20 and above are
            // refused and the edit is reset.
            if (modMT0302.gintMAX仕入伝票行 <= intMRow)
            {
                strMsg = "登録は最大 " + Conversions.ToString(modMT0302.gintMAX仕入伝票行) + "行までです。  追加出来ません。";
                MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                mrsMEISAI.KeyAction(GrapeCity.Win.ElTabelle.MKeyAction.EditReset);
                return -1;
            }

            // Grows both parallel arrays before any indexing at row+1, as soon as they hold no slot
            // for the "*" row that this call may append, with room for 5 more rows.
            // Example: MaxMRows 10 gives length 16, so index 1..15 is valid. CopyArray keeps the
            // existing entries.
            if (modMT0302.gudtMeisai.Length <= checked(mrsMEISAI.MaxMRows + 1))
            {
                modMT0302.gudtMeisai = (clsSITZ.ClsSITZ.Data_M[])Utils.CopyArray(modMT0302.gudtMeisai, new clsSITZ.ClsSITZ.Data_M[checked(mrsMEISAI.MaxMRows + 5 + 1)]);
                modMT0302.gudtIniValue = (modMT0302.MasterInfo[])Utils.CopyArray(modMT0302.gudtIniValue, new modMT0302.MasterInfo[checked(mrsMEISAI.MaxMRows + 5 + 1)]);
            }

            // Column keys not listed below fall through to the final return 0 and are accepted
            // unchecked.
            switch (mrsMEISAI.ActiveCellKey)
            {

                case "JAN":
                    {
                        // An exact "0" puts the row into department mode: the department column
                        // becomes editable, and the name cell shows the department message unless
                        // the cell was left by arrow.
                        if (Operators.CompareString(mrsMEISAI.ActiveCell.Text, "0", false) == 0)
                        {
                            mrsMEISAI[intMRow, "BUMON"].CanActivate = true;
                            if (bln矢印key == false)
								mrsMEISAI[intMRow, "JAN_NM"].Text = modMessage.gstrMsg部門扱い;

							// Clearing happens only if this row previously held a product code, so
							// an already empty row is not reset again.
							if (0L < modMT0302.gudtMeisai[checked(intMRow + 1)].lngJAN)
                            {
                                mrsMEISAI[intMRow, "BUMON_NM"].Text = "";
                                mrsMEISAI[intMRow, "TAX"].Text = "";
                                //クリア処理
                                modMT0302.gobjSYOHN.mudtSYOHN = new clsSYOHN.mclsSYOHN.Data[1];
                                subSet_MeisaiArray(intMRow, modMT0302.gobjSYOHN.mudtSYOHN[0]);
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decDKINN = default;
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decUKINN = default;
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decDKIN = default;
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decUKIN = default;
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decDKINS = default;
                                modMT0302.gudtIniValue[checked(intMRow + 1)].decUKINS = default;
                                mblnBUMON = true;
                            }

                            // Returns before the row-append step, so entering "0" on the "*" row
                            // does not add a new row.
                            return 0;
                        }

                        //「部門扱い」から値が入ったら入力できないようにしておく
                        //しないと jan=0 から切り替えて部門入力した状態で strJAN に変えても復帰しない可能性があるので
                        mrsMEISAI[intMRow, "BUMON"].CanActivate = false;

                        // A negative result from fncCheckJAN_Tool means the code is not valid, and
                        // the cell is refused with no further lookup.
                        int lngJAN = modMyTool.fncCheckJAN_Tool(mrsMEISAI.ActiveCell.Text, mblnChk_Cancel);
                        if (lngJAN < 0)
                        {
                            return -1;
                        }

                        // && binds looser than |, so this reads as same code AND (arrow move OR
                        // row without error); for example, an unchanged code left by Enter is
                        // still reloaded when intERR is not 0.
                        if (modMT0302.gudtMeisai[checked(intMRow + 1)].lngJAN == Conversions.ToLong(mrsMEISAI.ActiveCell.Text) && bln矢印key | modMT0302.gudtMeisai[checked(intMRow + 1)].intERR == 0)
                        {
                            return 0;
                        }

                        // Unless the form is in EOS mode, a changed code clears the row's EOS
                        // cell.
                        if (!mblnEOS & !(modMT0302.gudtMeisai[checked(intMRow + 1)].lngJAN == Conversions.ToLong(mrsMEISAI.ActiveCell.Text)))
                            mrsMEISAI[intMRow, "EOS"].Text = "";

                        // Looks up the product, fills the row, and returns "" or a message.
                        string strMsg2 = fncCell_JAN(intMRow);

                        // For an unregistered code, the quick product registration runs unless
                        // gblnMT1210 is set; when it returns true the code is looked up again.
                        if (Operators.CompareString(strMsg2, modMessage.gstrMsg商品未登録, false) == 0 && !mblnChk_Cancel)
                        {
                            bool blnFlag;
                            if (modMT0302.gblnMT1210)
                            {
                                blnFlag = false;
                            }
                            else
                            {
                                blnFlag = ShowSyohn_Quick(intMRow, lngJAN);
                            }

                            if (blnFlag)
                            {
                                strMsg2 = fncCell_JAN(intMRow);
                            }
                            else
                            {
                                // When gblnMT1210 is set, the unregistered message is kept and
                                // refused below; otherwise a declined registration refuses the
                                // cell at once.
                                if (!modMT0302.gblnMT1210)
                                {
                                    return -1;
                                }
                            }
                        }

                        // The supplier mismatch dialog has already asked the user, so the cell is
                        // refused without a second message.
                        if (Operators.CompareString(strMsg2, modMessage.gstrMsg仕入先不一致, false) == 0)
                        {
                            return -1;
                        }

                        // Any other non-empty message refuses the cell; it is shown only when
                        // neither mblnChk_Cancel nor mblnFlagMT1210 is set.
                        if (Operators.CompareString(strMsg2, "", false) != 0)
                        {
                            if (!mblnChk_Cancel & !mblnFlagMT1210) MessageBox.Show(strMsg2, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return -1;
                        }

                        // A row marked orange for an error turns green-yellow and has its error
                        // flag cleared once it passes, unless the header label is red.
                        if (mrsMEISAI.MRows[intMRow].BackColor == System.Drawing.Color.Orange & lblTyouaiNM.BackColor != System.Drawing.Color.Red)
                        {
                            mrsMEISAI.MRows[intMRow].BackColor = System.Drawing.Color.GreenYellow;
                            modMT0302.gudtMeisai[checked(intMRow + 1)].intERR = 0;
                        }

                        // Editing the last ("*") row appends a new one: with MaxMRows 3 and row
                        // index 2, row 2 is captioned "3", MaxMRows becomes 4, and row 3 is
                        // captioned "*".
                        if (checked(intMRow + 1) == mrsMEISAI.MaxMRows && mrsMEISAI.MaxMRows <= modMT0302.gintMAX仕入伝票行)
                        {
                            mrsMEISAI.RowHeaders[intMRow, 0, 0].Caption = checked(intMRow + 1).ToString();
                            mrsMEISAI.MaxMRows = checked(mrsMEISAI.MaxMRows + 1);
                            mrsMEISAI.RowHeaders[checked(mrsMEISAI.MaxMRows - 1), 0, 0].Caption = "*";
                        }

                        // Enter or Tab moves on to the quantity cell; an arrow move keeps its own
                        // direction.
                        if (bln矢印key == false) mrsMEISAI.ActiveCellKey = "KOSU";
                        break;
                    }

                case "BUMON":
                    {
                        //値変更されていなければ 何もしない
                        if (intMRow == checked(mrsMEISAI.MaxMRows - 1) && Operators.CompareString(mrsMEISAI.ActiveCell.Text, "0", false) == 0)
                        {
                            // Returns 1 only if the product code is also "0", there is more than
                            // one row, and the move was not by arrow; otherwise 0 with nothing
                            // stored.
                            if (Operators.CompareString(mrsMEISAI[intMRow, "JAN"].Text, "0", false) == 0 && 1 < mrsMEISAI.MaxMRows && bln矢印key == false) return 1;
                            //商品未入力かつ0=部門且つ初期は戻す
                            return 0;
                        }

                        // A department code that is not a number is refused without a message.
                        // The same department with no error means nothing changed; reload and
                        // recalculation are skipped.
                        if (!Information.IsNumeric(mrsMEISAI.ActiveCell.Text)) return -1;
                        // The same non-zero department on a row with no error counts as unchanged;
                        // "0" is never treated as unchanged and is always looked up.
                        if ((modMT0302.gudtMeisai[checked(intMRow + 1)].intBUMON == Conversions.ToInteger(mrsMEISAI.ActiveCell.Text) && Operators.CompareString(mrsMEISAI.ActiveCell.Text, "0", false) != 0) & modMT0302.gudtMeisai[checked(intMRow + 1)].intERR == 0)
                        {
                            return 0;
                        }

                        // fncSet_CellBUMON shows its own message and writes the row; false refuses
                        // the cell.
                        if (!fncSet_CellBUMON(intMRow))
                        {
                            return -1;
                        }

                        if (mrsMEISAI.MRows[intMRow].BackColor == System.Drawing.Color.Orange & lblTyouaiNM.BackColor != System.Drawing.Color.Red)
                        {
                            mrsMEISAI.MRows[intMRow].BackColor = System.Drawing.Color.GreenYellow;
                            modMT0302.gudtMeisai[checked(intMRow + 1)].intERR = 0;
                        }

                        // Same row-append step as the JAN path.
                        if (checked(intMRow + 1) == mrsMEISAI.MaxMRows && mrsMEISAI.MaxMRows <= modMT0302.gintMAX仕入伝票行)
                        {
                            mrsMEISAI.RowHeaders[intMRow, 0, 0].Caption = checked(intMRow + 1).ToString();
                            mrsMEISAI.MaxMRows = checked(mrsMEISAI.MaxMRows + 1);
                            mrsMEISAI.RowHeaders[checked(mrsMEISAI.MaxMRows - 1), 0, 0].Caption = "*";
                        }

                        break;
                    }

                case "KOSU":
                    {
                        // Non-numeric text in a quantity, cost or price cell is refused without
                        // a message, and the cursor stays on it.
                        if (!Information.IsNumeric(mrsMEISAI.ActiveCell.Text)) return -1;
                        // Applies the new quantity and recomputes the row's six totals from the
                        // stored unit prices.
                        subCell_KOSU(intMRow, Conversions.ToDecimal(mrsMEISAI.ActiveCell.Text));
                        break;
                    }

                case "DKIN":
                    {
                        if (!Information.IsNumeric(mrsMEISAI.ActiveCell.Text)) return -1;
                        // The value is taken as the price in whichever tax form the row's tax
                        // class uses.
                        subCell_DKIN(intMRow, Conversions.ToDecimal(mrsMEISAI.ActiveCell.Text));
                        break;
                    }

                case "UKIN":
                    {
                        if (!Information.IsNumeric(mrsMEISAI.ActiveCell.Text)) return -1;
                        subCell_UKIN(intMRow, Conversions.ToDecimal(mrsMEISAI.ActiveCell.Text));
                        break;
                    }
            }
            // Reached by the three numeric columns and by any column key not handled above.
            return 0;
		}

        /// <summary>
        /// Loads the product for the active cell's code and the header store into gobjSYOHN, checks
        /// supplier, consignment and bulk-sale rules, then looks up its department for name and tax
        /// class. It fills the row arrays and returns "", or returns a message without storing.
        /// </summary>
        private string fncCell_JAN(int intMRow)
        {
            int intSIRTAX;
            int intTENPO;
            long lngCD;
            string strMsg;
            var objBumon = modMT0302.gobjBumon;
            strMsg = "";
            intTENPO = modMyTool.fncCheck_CInt(txtTenpo.Text);
            //店舗
            lngCD = Conversions.ToLong(mrsMEISAI.ActiveCell.Text);
            var objSyohn = modMT0302.gobjSYOHN;
            // The shared product object is reset to one record holding only the key fields, which
            // fnc商品_get fills in.
            objSyohn.mudtSYOHN = new clsSYOHN.mclsSYOHN.Data[1];
            objSyohn.mudtSYOHN[0].mintKAISYA = modMT0302.gintIni会社;
            objSyohn.mudtSYOHN[0].mintTENPO = intTENPO;
            objSyohn.mudtSYOHN[0].mlngCD = lngCD;
            // & evaluates both sides; a product with a non-zero mintDELDATE is handled like one
            // that is not registered.
            if (modMT0302.gobjSYOHN.fnc商品_get() & modMT0302.gobjSYOHN.mudtSYOHN[0].mintDELDATE == 0)
            {
                //リスト表示欄は一つだけ
                mrsMEISAI[intMRow, "JAN_NM"].Value = modMT0302.gobjSYOHN.mudtSYOHN[0].mstrNM;

                // The supplier check is skipped when the product's supplier matches the header,
                // when mblnChk_Cancel is set, or when gblnDiffSiire allows other suppliers;
                // otherwise the user must confirm, with No as the default.
                if ((modMT0302.gobjSYOHN.mudtSYOHN[0].mintSIIRE == modMyTool.fncCheck_CInt(txtSiire.Text) || mblnChk_Cancel == true) | modMT0302.gblnDiffSiire)
                {
                }
                else if (DialogResult.No == MessageBox.Show(modMessage.gstrMsg仕入先不一致, "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    return modMessage.gstrMsg仕入先不一致;
                }
                // Consignment must match the header checkbox: checked refuses mintITAK 0,
                // unchecked refuses mintITAK 1, and any other value passes either way.
                if (chkItaku.Checked && (modMT0302.gobjSYOHN.mudtSYOHN[0].mintITAK == 0))
                {
                    return "委託商品ではありません。 登録出来ません。";
                }
                else if ((!chkItaku.Checked) && (modMT0302.gobjSYOHN.mudtSYOHN[0].mintITAK == 1))
                {
                    return "委託商品です。 登録出来ません。";
                }
                // Products with mintSETKUB 1 are checked by fncCheck_Bara, and a non-empty message
                // refuses them.
                if (modMT0302.gobjSYOHN.mudtSYOHN[0].mintSETKUB == 1)
                {
                    //開封したばら売り商品
                    strMsg = modMT0302.fncCheck_Bara(intTENPO, lngCD);
                    if (Operators.CompareString(strMsg, "", false) != 0)
                    {
                        return strMsg;
                    }
                }

                //商品の部門コードからいち消費税区分を取る
                objBumon.mudtBUMON = new clsBUMON.mclsBUMON.Data[1];
                objBumon.mudtBUMON[0].mintKAISYA = modMT0302.gintIni会社;
                objBumon.mudtBUMON[0].mintCD = modMT0302.gobjSYOHN.mudtSYOHN[0].mintBUMON;
                // The department must exist in the master, or the product is refused with the
                // department message.
                if (objBumon.fnc部門_get())
                {
                    mrsMEISAI[intMRow, "BUMON_NM"].Value = objBumon.mudtBUMON[0].mstrNM;
                    // With lblSOUGAKU not blank, every class except 2 is forced to 1; for example,
                    // master class 0 becomes 1, while class 2 stays 2.
                    if ((Operators.CompareString(lblSOUGAKU.Text.Trim(), "", false) != 0) && (modMT0302.gobjSYOHN.mudtSYOHN[0].mintSIRTAX != 2))
                    {
                        intSIRTAX = 1;
                        //強制的に内税
                    }
                    else
                    {
                        intSIRTAX = modMT0302.gobjSYOHN.mudtSYOHN[0].mintSIRTAX;
                    }

                    //マスタで設定されている区分   画面からは内税のみ入力可
                    switch (intSIRTAX)
                    {
                        case 0:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "外税";
                                // Math.Round with 0 digits rounds half to even by default, so
                                // 102.5 becomes 102; classes 0 and 2 take the display price from
                                // the plain prices, and class 1 takes it from the S prices.
                                modMT0302.gudtIniValue[intMRow + 1].decDKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKIN, 0);
                                modMT0302.gudtIniValue[intMRow + 1].decUKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKIN, 0);
                                break;
                            }

                        case 1:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "内税";
                                modMT0302.gudtIniValue[intMRow + 1].decDKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKINS, 0);
                                modMT0302.gudtIniValue[intMRow + 1].decUKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKINS, 0);
                                break;
                            }

                        case 2:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "非課税";
                                modMT0302.gudtIniValue[intMRow + 1].decDKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKIN, 0);
                                modMT0302.gudtIniValue[intMRow + 1].decUKINN = Math.Round(modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKIN, 0);
                                break;
                            }

                        default:
                            {
                                // An unknown tax class refuses the product after name and
                                // department have already been written to the grid.
                                return modMessage.gstrMsg税区分不正;
                            }
                    }
                    // All four master prices are kept unrounded, so a later price entry equal to
                    // the display value can restore them exactly.
                    modMT0302.gudtIniValue[intMRow + 1].decDKIN = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKIN;
                    modMT0302.gudtIniValue[intMRow + 1].decUKIN = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKIN;
                    modMT0302.gudtIniValue[intMRow + 1].decDKINS = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKINS;
                    modMT0302.gudtIniValue[intMRow + 1].decUKINS = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKINS;
                    // The effective tax class, forced or not, is written back to the record before
                    // subSet_MeisaiArray stores it in the row.
                    modMT0302.gobjSYOHN.mudtSYOHN[0].mintSIRTAX = intSIRTAX;
                    subSet_MeisaiArray(intMRow, modMT0302.gobjSYOHN.mudtSYOHN[0]);
                    return "";
                }
                else
                {
                    return modMessage.gstrMsg部門未登録;
                }
            }
            else
            {
                // An unknown or deleted code blanks the name and code cells of the row.
                mrsMEISAI[intMRow, "JAN_NM"].Value = "";
                mrsMEISAI[intMRow, "JAN"].Text = "";
                return modMessage.gstrMsg商品未登録;
            }
        }

        /// <summary>
        /// Looks up the department typed in the active cell and applies the same consignment and
        /// tax-class rules as the product path. On success it stores a product-less record that
        /// keeps the row's current prices, and returns true; on failure it shows the message unless
        /// mblnChk_Cancel is set.
        /// </summary>
        private bool fncSet_CellBUMON(int intMRow)
        {
            bool blnRtn;
            int intSIRTAX = default;
            string strMsg = "";
            var objBumon = modMT0302.gobjBumon;
            objBumon.mudtBUMON = new clsBUMON.mclsBUMON.Data[1];
            objBumon.mudtBUMON[0].mintKAISYA = modMT0302.gintIni会社;
            // The caller has already checked that the text is numeric, so this conversion does not
            // see letters.
            objBumon.mudtBUMON[0].mintCD = Conversions.ToInteger(mrsMEISAI.ActiveCell.Text);
            blnRtn = objBumon.fnc部門_get();
            if (blnRtn)
            {
                // Consignment is checked against the department's mintIKUBN, just as products use
                // mintITAK.
                if (chkItaku.Checked && (modMT0302.gobjBumon.mudtBUMON[0].mintIKUBN == 0))
                {
                    strMsg = "委託商品ではありません。 登録出来ません。";
                }
                else if ((!chkItaku.Checked) && (modMT0302.gobjBumon.mudtBUMON[0].mintIKUBN == 1))
                {
                    strMsg = "委託商品です。 登録出来ません。";
                }
                else
                {
                    mrsMEISAI[intMRow, "BUMON_NM"].Value = modMT0302.gobjBumon.mudtBUMON[0].mstrNM;
                    // Same forcing as for products: a non-blank lblSOUGAKU turns every class
                    // except 2 into 1.
                    if ((Operators.CompareString(lblSOUGAKU.Text.Trim(), "", false) != 0) && (modMT0302.gobjBumon.mudtBUMON[0].mintSIRTAX != 2))
                    {
                        intSIRTAX = 1;
                        //強制的に内税
                    }
                    else
                    {
                        intSIRTAX = modMT0302.gobjBumon.mudtBUMON[0].mintSIRTAX;
                    }
                    switch (intSIRTAX)
                    {
                        case 0:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "外税";
                                break;
                            }
                        case 1:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "内税";
                                break;
                            }
                        case 2:
                            {
                                mrsMEISAI[intMRow, "TAX"].Value = "非課税";
                                break;
                            }
                        default:
                            {
                                // The tax cell keeps its previous value, and the message below
                                // refuses the entry.
                                strMsg = modMessage.gstrMsg税区分不正;
                                break;
                            }
                    }
                }
            }
            else
            {
                strMsg = modMessage.gstrMsg部門未登録;

            }

            if (Operators.CompareString(strMsg, "", false) != 0)
            {
                if (!mblnChk_Cancel) MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            else
            {
                //データの格納
                var objSyohn = modMT0302.gobjSYOHN;
                // The record carries only tax class, department and consignment flag; its prices
                // come from the row itself, so changing the department keeps the prices already
                // entered.
                objSyohn.mudtSYOHN = new clsSYOHN.mclsSYOHN.Data[1];
                objSyohn.mudtSYOHN[0].mintSIRTAX = intSIRTAX;
                objSyohn.mudtSYOHN[0].mintBUMON = modMT0302.gobjBumon.mudtBUMON[0].mintCD;             //イニシャル値からの変更時のエラー対策
                objSyohn.mudtSYOHN[0].mintITAK = modMT0302.gobjBumon.mudtBUMON[0].mintIKUBN;
                objSyohn.mudtSYOHN[0].mdecDKIN = modMT0302.gudtMeisai[intMRow + 1].decDKIN;
                objSyohn.mudtSYOHN[0].mdecDKINS = modMT0302.gudtMeisai[intMRow + 1].decDKINS;
                objSyohn.mudtSYOHN[0].mdecUKIN = modMT0302.gudtMeisai[intMRow + 1].decUKIN;
                objSyohn.mudtSYOHN[0].mdecUKINS = modMT0302.gudtMeisai[intMRow + 1].decUKINS;
                // The initial display prices are taken from the row's current N values, so the
                // restore check in subCell_DKIN and subCell_UKIN compares against what was on
                // screen.
                modMT0302.gudtIniValue[intMRow + 1].decDKINN = modMT0302.gudtMeisai[intMRow + 1].decDKINN;
                modMT0302.gudtIniValue[intMRow + 1].decUKINN = modMT0302.gudtMeisai[intMRow + 1].decUKINN;
                modMT0302.gudtIniValue[intMRow + 1].decDKIN = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKIN;
                modMT0302.gudtIniValue[intMRow + 1].decUKIN = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKIN;
                modMT0302.gudtIniValue[intMRow + 1].decDKINS = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecDKINS;
                modMT0302.gudtIniValue[intMRow + 1].decUKINS = modMT0302.gobjSYOHN.mudtSYOHN[0].mdecUKINS;
                subSet_MeisaiArray(intMRow, modMT0302.gobjSYOHN.mudtSYOHN[0]);

                return true;
            }
        }

        /// <summary>
        /// Stores the quantity and recomputes every cost and sale total of the row.
        /// </summary>
        private void subCell_KOSU(int intMRow, decimal decKOSU)
        {
            int iIntNEXT = checked(intMRow + 1);     //頻繁に出てくるので定数化
            checked
            {
                modMT0302.gudtMeisai[iIntNEXT].decKOSU = decKOSU;
                // Each total is unit price × quantity rounded to 0 digits: cost totals use
                // gintRound原価 and sale totals use gintRound売価, so 98.5 × 3 = 295.5 is rounded by
                // the cost mode.
                modMT0302.gudtMeisai[iIntNEXT].decDKEI = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKIN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
                modMT0302.gudtMeisai[iIntNEXT].decDKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKINS * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
                modMT0302.gudtMeisai[iIntNEXT].decUKEI = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKIN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
                modMT0302.gudtMeisai[iIntNEXT].decUKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKINS * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
                modMT0302.gudtMeisai[iIntNEXT].decDKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKINN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
                modMT0302.gudtMeisai[iIntNEXT].decUKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKINN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
            }
        }

        /// <summary>
        /// Stores an entered cost price and derives the paired price according to the row's tax
        /// class, then recomputes the three cost totals.
        /// </summary>
        private void subCell_DKIN(int intMRow, decimal decDKINN)
        {
            int iIntNEXT = checked(intMRow + 1);     //頻繁に出てくるので定数化
            checked
            {
                string strMsg;

                // The entered value is always kept as the display price, before any early return
                // below.
                modMT0302.gudtMeisai[iIntNEXT].decDKINN = decDKINN;

                switch (modMT0302.gudtMeisai[iIntNEXT].intTAXKUBN)
                {
                    case 0: //外税
                        {
                            // Class 0 treats the entry as the tax-exclusive price; an entry equal
                            // to the stored one returns before the totals are recomputed.
                            if (modMT0302.gudtMeisai[iIntNEXT].decDKIN == decDKINN) return;
                            modMT0302.gudtMeisai[iIntNEXT].decDKIN = decDKINN;
                            //初期値は同じなので初期値から引っ張ってきて変換する。
                            if (modMT0302.gudtIniValue[iIntNEXT].decDKINN == decDKINN)
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decDKINS = modMT0302.gudtIniValue[iIntNEXT].decDKINS;
                            }
                            else
                            {
                                // Otherwise the tax-inclusive price is computed by fncGet税込額 from
                                // the new price, the rounding setting and the row's department.
                                modMT0302.gudtMeisai[iIntNEXT].decDKINS = modMyTool.fncGet税込額(modMT0302.gudtMeisai[iIntNEXT].decDKIN, modMT0302.gint端数処理, modMT0302.gudtMeisai[iIntNEXT].intBUMON);
                            }
                            break;
                        }

                    case 1: //内税
                        {
                            // Class 1 mirrors class 0 with the entry as the tax-inclusive price
                            // and the exclusive price derived by fncGet税抜額.
                            if (modMT0302.gudtMeisai[iIntNEXT].decDKINS == decDKINN) return;
                            modMT0302.gudtMeisai[iIntNEXT].decDKINS = decDKINN;
                            //初期値は同じなので初期値から引っ張ってきて変換する。
                            if (modMT0302.gudtIniValue[iIntNEXT].decDKINN == decDKINN)
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decDKIN = modMT0302.gudtIniValue[iIntNEXT].decDKIN;
                            }
                            else
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decDKIN = modMyTool.fncGet税抜額(modMT0302.gudtMeisai[iIntNEXT].decDKINS, modMT0302.gint端数処理, modMT0302.gudtMeisai[iIntNEXT].intBUMON);
                            }
                            break;
                        }
                    case 2: //非課税
                        {
                            // Non-taxable rows use the entered value for both prices.
                            modMT0302.gudtMeisai[iIntNEXT].decDKINS = decDKINN;
                            modMT0302.gudtMeisai[iIntNEXT].decDKIN = decDKINN;
                            break;
                        }

                    default:
                        {
                            // An unknown class only shows a message; the prices stay as they were,
                            // and the totals below are still recomputed.
                            strMsg = "税区分データが不正です。  TAXKUBN = " + modMT0302.gudtMeisai[iIntNEXT].intTAXKUBN.ToString();
                            MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            break;
                        }
                }
                // Only cost totals change here; sale totals are left alone.
                modMT0302.gudtMeisai[iIntNEXT].decDKEI = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKIN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
                modMT0302.gudtMeisai[iIntNEXT].decDKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKINS * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
                modMT0302.gudtMeisai[iIntNEXT].decDKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decDKINN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound原価);
            }
        }

        /// <summary>
        /// Same steps as subCell_DKIN for the sale price, using the sale prices in gudtIniValue and
        /// the sale rounding mode.
        /// </summary>
        private void subCell_UKIN(int intMRow, decimal decUKINN)
        {
            int iIntNEXT = checked(intMRow + 1);     //頻繁に出てくるので定数化
            checked
            {
                string strMsg;

                modMT0302.gudtMeisai[iIntNEXT].decUKINN = decUKINN;

                switch (modMT0302.gudtMeisai[iIntNEXT].intTAXKUBN)
                {
                    case 0: //外税
                        {
                            // An unchanged tax-exclusive sale price returns before the totals are
                            // recomputed.
                            if (modMT0302.gudtMeisai[iIntNEXT].decUKIN == decUKINN) return;
                            modMT0302.gudtMeisai[iIntNEXT].decUKIN = decUKINN;
                            //初期値は同じなので初期値から引っ張ってきて変換する。
                            if (modMT0302.gudtIniValue[iIntNEXT].decUKINN == decUKINN)
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decUKINS = modMT0302.gudtIniValue[iIntNEXT].decUKINS;
                            }
                            else
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decUKINS = modMyTool.fncGet税込額(modMT0302.gudtMeisai[iIntNEXT].decUKIN, modMT0302.gint端数処理, modMT0302.gudtMeisai[iIntNEXT].intBUMON);
                            }
                            break;
                        }

                    case 1: //内税
                        {
                            if (modMT0302.gudtMeisai[iIntNEXT].decUKINS == decUKINN) return;
                            modMT0302.gudtMeisai[iIntNEXT].decUKINS = decUKINN;
                            //初期値は同じなので初期値から引っ張ってきて変換する。
                            if (modMT0302.gudtIniValue[iIntNEXT].decUKINN == decUKINN)
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decUKIN = modMT0302.gudtIniValue[iIntNEXT].decUKIN;
                            }
                            else
                            {
                                modMT0302.gudtMeisai[iIntNEXT].decUKIN = modMyTool.fncGet税抜額(modMT0302.gudtMeisai[iIntNEXT].decUKINS, modMT0302.gint端数処理, modMT0302.gudtMeisai[iIntNEXT].intBUMON);
                            }
                            break;
                        }
                    case 2: //非課税
                        {
                            modMT0302.gudtMeisai[iIntNEXT].decUKINS = decUKINN;
                            modMT0302.gudtMeisai[iIntNEXT].decUKIN = decUKINN;
                            break;
                        }

                    default:
                        {
                            strMsg = "税区分データが不正です。  TAXKUBN = " + modMT0302.gudtMeisai[iIntNEXT].intTAXKUBN.ToString();
                            MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            break;
                        }
                }
                // Only the three sale totals are recomputed, with gintRound売価.
                modMT0302.gudtMeisai[iIntNEXT].decUKEI = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKIN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
                modMT0302.gudtMeisai[iIntNEXT].decUKEIS = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKINS * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
                modMT0302.gudtMeisai[iIntNEXT].decUKEIN = modMyTool.fncRound(modMT0302.gudtMeisai[iIntNEXT].decUKINN * modMT0302.gudtMeisai[iIntNEXT].decKOSU, 0, modMT0302.gintRound売価);
            }
        }
    }
}
