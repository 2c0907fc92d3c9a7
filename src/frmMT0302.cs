/*
 * Sets up and drives a purchase-slip entry form: the function-key panel, the multi-row detail
 * grid, the header fields laid out from an XML screen definition, and the checks made as header
 * fields are entered. At start-up, subXml_画面定義_Read deserializes the XML into mXml画面定義 and hands
 * off to subXml_to_項目Data. That fills the shared gudt項目Data0302 array, which sub画面項目セット処理 then
 * uses to show, order and tab-link the header controls. Once a slip number is entered, the
 * handlers read shared state in modMT0302 to lock the header and open the grid: the processing
 * mode (genmMode), the supplier tax settings and the lock date.
 */
using System;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic.CompilerServices;
using System.Data;
using System.Xml.Serialization;
using GrapeCity.Win.ElTabelle;
using System.IO;
using System.Text;
namespace MT0302
{
    public partial class frmMT0302
    {
        /// <summary>
        /// Clears the panel with mcntFP_Init, then sets slots 1–12 as the main key row and slots
        /// 13, 15, 17 and 19 as a second row labelled F1, F3, F5 and F7 with a trailing space. Only
        /// slots 0, 1, 13, 15, 17 and 19 start enabled. Slots 1–24 are copied into blnFkeyUse, so
        /// the caller's array needs at least 25 elements.
        /// </summary>
        private void subInit_FuncPanel(ref bool[] blnFkeyUse)
        {
            // Ｆキーパネル
            //
            string F1_NAME = "終了";

            // When the launching program ID is MT0301, F1 reads "back" instead of "exit".
            if (modMT0302.gstrPGMID == "MT0301")
                F1_NAME = "戻る";

            // Ｆファンクションキーを初期化

            CntFP.mcntFP_Init();

            CntFP.mcntFPintF_FUNC[0] = true;
           
            CntFP.mcntFPintF_FUNC[1] = true;
            CntFP.mcntFPstrL_NAME[1] = "F1";
            CntFP.mcntFPstrB_NAME[1] = F1_NAME;
            CntFP.mcntFPcolBColor[1] = Color.LightCoral;
            CntFP.mcntFPcolFColor[1] = Color.Black;

            CntFP.mcntFPintF_FUNC[3] = false;
            CntFP.mcntFPstrL_NAME[3] = "F3";
            CntFP.mcntFPstrB_NAME[3] = "中止";
            CntFP.mcntFPcolBColor[3] = Color.LightPink;
            CntFP.mcntFPcolFColor[3] = Color.Red;

            CntFP.mcntFPintF_FUNC[4] = false;
            CntFP.mcntFPstrL_NAME[4] = "F4 ";
            CntFP.mcntFPstrB_NAME[4] = "モニター";
            CntFP.mcntFPcolBColor[4] = modMT0302.gcolB印字;
            CntFP.mcntFPcolFColor[4] = modMT0302.gcolF印字;

            CntFP.mcntFPintF_FUNC[5] = false;
            CntFP.mcntFPstrL_NAME[5] = "F5";
            CntFP.mcntFPstrB_NAME[5] = "ＥＯＳ";
            CntFP.mcntFPcolBColor[5] = modMT0302.gcolBフリー;
            CntFP.mcntFPcolFColor[5] = modMT0302.gcolFフリー;

            CntFP.mcntFPintF_FUNC[6] = false;
            CntFP.mcntFPstrL_NAME[6] = "F6";
            CntFP.mcntFPstrB_NAME[6] = "新規";
            CntFP.mcntFPcolBColor[6] = modMT0302.gcolB新規;
            CntFP.mcntFPcolFColor[6] = modMT0302.gcolF新規;

            CntFP.mcntFPintF_FUNC[7] = false;
            CntFP.mcntFPstrL_NAME[7] = "F7";
            CntFP.mcntFPstrB_NAME[7] = "変更";
            CntFP.mcntFPcolBColor[7] = modMT0302.gcolB変更;
            CntFP.mcntFPcolFColor[7] = modMT0302.gcolF変更;

            CntFP.mcntFPintF_FUNC[8] = false;
            CntFP.mcntFPstrL_NAME[8] = "F8";
            CntFP.mcntFPstrB_NAME[8] = "削除";
            CntFP.mcntFPcolBColor[8] = modMT0302.gcolB削除;
            CntFP.mcntFPcolFColor[8] = modMT0302.gcolF削除;

            CntFP.mcntFPintF_FUNC[9] = false;
            CntFP.mcntFPstrL_NAME[9] = "F9";
            CntFP.mcntFPstrB_NAME[9] = "伝票印刷";
            CntFP.mcntFPcolBColor[9] = modMT0302.gcolB印字;
            CntFP.mcntFPcolFColor[9] = modMT0302.gcolF印字;

            CntFP.mcntFPintF_FUNC[10] = false;
            CntFP.mcntFPstrL_NAME[10] = "F10";
            // The F10 caption is built from a term in the XML definition, so mXml画面定義 must already
            // be loaded when this runs.
            CntFP.mcntFPstrB_NAME[10] = mXml画面定義.XmlSYOHN + "登録";
            CntFP.mcntFPcolBColor[10] = Color.LightPink;
            CntFP.mcntFPcolFColor[10] = Color.Black;

            CntFP.mcntFPintF_FUNC[11] = false;
            CntFP.mcntFPstrL_NAME[11] = "F11";
            CntFP.mcntFPstrB_NAME[11] = "検索";
            CntFP.mcntFPcolBColor[11] = Color.LightGray;
            CntFP.mcntFPcolFColor[11] = Color.Black;

            CntFP.mcntFPintF_FUNC[12] = false;
            CntFP.mcntFPstrL_NAME[12] = "F12";
            CntFP.mcntFPstrB_NAME[12] = "実行";
            CntFP.mcntFPcolBColor[12] = Color.WhiteSmoke;
            CntFP.mcntFPcolFColor[12] = Color.DarkGreen;


            CntFP.mcntFPintF_FUNC[13] = true;
            CntFP.mcntFPstrL_NAME[13] = "F1 ";
            // Slot 13's caption also comes from the XML definition.
            CntFP.mcntFPstrB_NAME[13] = mXml画面定義.XmlTANTO + "";
            CntFP.mcntFPcolBColor[13] = Color.LightGray;
            CntFP.mcntFPcolFColor[13] = Color.Black;

            CntFP.mcntFPintF_FUNC[15] = true;
            CntFP.mcntFPstrL_NAME[15] = "F3 ";
            CntFP.mcntFPstrB_NAME[15] = "印刷ｸﾘｱ";
            CntFP.mcntFPcolBColor[15] = Color.LightPink;
            CntFP.mcntFPcolFColor[15] = Color.Red;

            CntFP.mcntFPintF_FUNC[17] = true;
            CntFP.mcntFPstrL_NAME[17] = "F5 ";
            CntFP.mcntFPstrB_NAME[17] = "設定";
            CntFP.mcntFPcolBColor[17] = Color.LightGray;
            CntFP.mcntFPcolFColor[17] = Color.Black;

            CntFP.mcntFPintF_FUNC[19] = true;
            CntFP.mcntFPstrL_NAME[19] = "F7 ";
            CntFP.mcntFPstrB_NAME[19] = "仕入履歴";
            CntFP.mcntFPcolBColor[19] = modMT0302.gcolB変更;
            CntFP.mcntFPcolFColor[19] = modMT0302.gcolF変更;
           
            // Index 0 is not copied, so blnFkeyUse[0] keeps whatever the caller put there.
            for (int i = 1; i <= 24; i++)
                blnFkeyUse[i] = CntFP.mcntFPintF_FUNC[i];
        }

        /// <summary>
        /// Sets the grid's row colouring and key bindings, then records the pixel spans of the
        /// first header column and the fifth column for later position checks.
        /// </summary>
        private void subSet_MrsPropaty()
        {
            // ＭＲｓ ＰＲＯＰＡＴＹ設定

            MultiRowSheet work_Mrs = this.mrsMEISAI;
            Color[] color = new Color[2];
           
            color[0] = Color.White;
            // Alternate rows switch between white and a light cyan; the same cyan is used for the
            // 帳合 name label in txtTyouai_Validated.
            color[1] = Color.FromArgb(192, 255, 255);

            // 交互にセルの背景色を設定
            work_Mrs.AlternateMRowColor = true;
            work_Mrs.MRowColorPattern = color;
            
            // リターンキー操作
            MKeyAction[] mKeyAction = new MKeyAction[1];
            mKeyAction[0] = MKeyAction.NextCell;
            // Enter moves to the next cell instead of leaving the grid.
            work_Mrs.Shortcuts.Add(System.Windows.Forms.Keys.Return, mKeyAction);

            // Ｆ４キー操作
            int[] intKeyAction = { -1 };
            work_Mrs.Shortcuts.Add(System.Windows.Forms.Keys.F4, intKeyAction);

            work_Mrs.KeepHighlighted = false;
            
            //選択
            work_Mrs.EditType = EditType.Click;
            work_Mrs.HighlightEditText = true; //Selected
            // 矢印キーでセル移動後すぐに編集状態へ
            work_Mrs.ExitOnArrows = true;
            // 新規行追加不可
            work_Mrs.AllowUserToAddMRows = false;
             
            // 位置X1
            this.mintPosX1_mrsJAN = work_Mrs.RowHeaders.GetColumnWidth(0);
            // 位置X2
            this.mintPosX2_mrsJAN = this.mintPosX1_mrsJAN + work_Mrs.ColumnHeaders[0, 0].Size.Width;

            // 位置X1
            this.mintPosX1_mrsBUMON = this.mintPosX2_mrsJAN + work_Mrs.ColumnHeaders[1, 0].Size.Width;
            // The span for column 4 starts after the widths of columns 0–3. For example, with a
            // row header of 30 and widths 100, 150, 40, 60 and 50, the JAN span is 30–130 and the
            // BUMON span is 380–430.
            this.mintPosX1_mrsBUMON = this.mintPosX1_mrsBUMON + work_Mrs.ColumnHeaders[2, 0].Size.Width;
            this.mintPosX1_mrsBUMON = this.mintPosX1_mrsBUMON + work_Mrs.ColumnHeaders[3, 0].Size.Width;
            // 位置X2
            this.mintPosX2_mrsBUMON = this.mintPosX1_mrsBUMON + work_Mrs.ColumnHeaders[4, 0].Size.Width;

            work_Mrs = null;
        }

        /// <summary>
        /// Loads the screen definition from the application path and builds the header layout from
        /// it. Any failure here ends the program.
        /// </summary>
        private void subXml_画面定義_Read()
        {
            // ***********************************************************
            //　　　　ＸＭＬファイル　画面定義情報　ＲｅＡｄ　ｓｅｃｔｉｏｎ
            // ***********************************************************

            //　　情報読み込み
            //    書式設定ファイルのフルパスを取得
            string strPath = modMT0302.gstrAPL_PATH + C_FILE_MyXML;
            //    ファイル読み込みセット
            XmlSerializer objReader = new XmlSerializer(typeof(frmMT0302.XmlData));
            // Starts as null so the catch block can tell whether the file was ever opened.
            StreamReader objFileStrm = null;
            try
            {
                // Encoding.Default is the system's ANSI code page, so the XML file must be saved
                // in that encoding.
                objFileStrm = new StreamReader(strPath, System.Text.Encoding.Default);
                mXml画面定義 = ((frmMT0302.XmlData)objReader.Deserialize(objFileStrm));
                objFileStrm.Close();
                //
                subXml_to_項目Data();
                sub画面項目セット処理();
            }
            catch (Exception)
            {
                // The stream is closed on both paths. The success path closes it before the screen
                // is set up; a missing file leaves none to close.
                if (objFileStrm != null) objFileStrm.Close();
                string strErrMsg = "運用設定情報の取得エラー\r\nプログラムを終了します";
                MessageBox.Show(strErrMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // EndApp ends the program, so nothing after a failed read runs.
                ProjectData.EndApp();
            }

        }
        /// <summary>
        /// Fills gudt項目Data0302 from the XML: entries 0 and 1 get the title and the printer, and
        /// entries 2–13 each get one comma-separated item definition.
        /// </summary>
        private void subXml_to_項目Data()
        {
            // *********************************
            //　・ＸＭＬから画面項目データセット
            // *********************************
            modMT0302.gudt項目Data0302[0].strName = mXml画面定義.XmlTitle;
            // Entry 1 is used only as a stored name and is never passed to sub各項目定義変換処理.
            modMT0302.gudt項目Data0302[1].strName = mXml画面定義.XmlMyPrinter;
            //　　画面セット
            string[] strData = Strings.Split(mXml画面定義.Xml区分, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            // Each index here must match the index sub画面項目セット処理 passes for the same control; for
            // example, 7 is the supplier field.
            this.sub各項目定義変換処理(strData, 2);
            strData = Strings.Split(mXml画面定義.Xml委託仕入, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 3);
            strData = Strings.Split(mXml画面定義.Xml特売仕入, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 4);

            strData = Strings.Split(mXml画面定義.Xml伝票印刷, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 5);

            strData = Strings.Split(mXml画面定義.Xml店舗, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 6);
            strData = Strings.Split(mXml画面定義.Xml仕入先, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 7);
            strData = Strings.Split(mXml画面定義.Xml担当者, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 8);
            strData = Strings.Split(mXml画面定義.Xml備考, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 9);
            strData = Strings.Split(mXml画面定義.Xml帳合先, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 10);
            strData = Strings.Split(mXml画面定義.Xml処理日付, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 11);
            strData = Strings.Split(mXml画面定義.Xml伝票日付, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 12);
            strData = Strings.Split(mXml画面定義.Xml伝票番号, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            this.sub各項目定義変換処理(strData, 13);
        }
        /// <summary>
        /// Expects at least nine comma fields in the order name, level, initial value, tab index,
        /// tab stop, next focus, set code, memo 1, memo 2. "区分,1,0,3,1,4,,," gives level 1, tab
        /// index 3 and tab stop on. Fewer fields throw an index error, and non-numeric text in
        /// fields 1–5 makes ToInteger throw.
        /// </summary>
        private void sub各項目定義変換処理(string[] strData, int intI)
        {
            // 名称
            modMT0302.gudt項目Data0302[intI].strName = strData[0];
            // Level
            modMT0302.gudt項目Data0302[intI].intLevel = Conversions.ToInteger(strData[1]);
            // 初期値  '0:空白 1:前回値 2:DB値
            modMT0302.gudt項目Data0302[intI].intInit = Conversions.ToInteger(strData[2]);
            // Index  'TabIndex値
            modMT0302.gudt項目Data0302[intI].intIndex = Conversions.ToInteger(strData[3]);
            // TabStop 
            modMT0302.gudt項目Data0302[intI].intTabStop = Conversions.ToInteger(strData[4]);
            // Focus  '次項目
            modMT0302.gudt項目Data0302[intI].intFocus = Conversions.ToInteger(strData[5]);
            // New得意先Set  'ソフト仕分け用
            modMT0302.gudt項目Data0302[intI].strNewSet = strData[6].Trim();
            // Memo1 
            modMT0302.gudt項目Data0302[intI].strMemo1 = strData[7].Trim();
            // Memo2 
            modMT0302.gudt項目Data0302[intI].strMemo2 = strData[8].TrimEnd();
        }

        /// <summary>
        /// Applies entries 2–13 to their label, input and name-label controls. The order matches
        /// the indices used in subXml_to_項目Data.
        /// </summary>
        private void sub画面項目セット処理()
        {
            this.subSet画面項目属性(2, this.lbl区分, this.cboKUBUN, null);
            this.subSet画面項目属性(3, null, this.chkItaku, null);
            this.subSet画面項目属性(4, null, this.chkTOKUBAI, null);
            this.subSet画面項目属性(5, null, this.chkPrint, null);
            this.subSet画面項目属性(6, this.lblTenpoCD, this.txtTenpo, this.lblTenpoNM);
            this.subSet画面項目属性(7, this.lblSiireCD, this.txtSiire, this.lblSiireNM);
            this.subSet画面項目属性(8, this.lblTantoCD, this.txtTanto, this.lblTantoNM);
            this.subSet画面項目属性(9, this.lblBiko, this.txtBiko, null);
            this.subSet画面項目属性(10, this.lblTyouaiCD, this.txtTyouai, this.lblTyouaiNM);
            this.subSet画面項目属性(11, this.lblSDate, this.txtSDate, null);
            this.subSet画面項目属性(12, this.lblDDate, this.txtDDate, null);
            this.subSet画面項目属性(13, this.lblDenp, this.txtDenp, null);

            // cboTyouai is not passed to subSet画面項目属性, so its visibility follows entry 10's level
            // here instead.
            if (modMT0302.gudt項目Data0302[10].intLevel == 0)
                this.cboTyouai.Visible = false;
            else
                this.cboTyouai.Visible = true;
        }

        /// <summary>
        /// Hides all the given controls first, then shows them again only when the entry's level is
        /// above zero, so a level of 0 or below keeps the item off screen. ctl項目 must not be null;
        /// the two labels may be.
        /// </summary>
        private void subSet画面項目属性(int intI, Label lbl項目名, Control ctl項目, Label lblコメント = null)
        {
            // マスタから画面項目データセット
            if (lbl項目名 != null)
                lbl項目名.Visible = false;
            ctl項目.Visible = false;
            if (lblコメント != null)
                lblコメント.Visible = false;
            if ((modMT0302.gudt項目Data0302[intI].intLevel > 0))
            {
                if (lbl項目名 != null)
                    lbl項目名.Visible = true;
                ctl項目.Visible = true;

                if (lbl項目名 != null)
                    lbl項目名.Text = Strings.Trim(modMT0302.gudt項目Data0302[intI].strName);
                // TabIndex comes straight from the definition, so duplicate values leave the tab
                // order to the form's own tie-breaking.
                ctl項目.TabIndex = modMT0302.gudt項目Data0302[intI].intIndex;
                // Tab移動対象指示
                ctl項目.TabStop = (modMT0302.gudt項目Data0302[intI].intTabStop != 0);
                if (lblコメント != null)
                    lblコメント.Visible = true;

                // Entry 7 is the supplier, and its tax label is shown with it; fncGetSiireInfo
                // fills that label.
                if(intI == 7)
                    this.lblSOUGAKU.Visible = true;
            }
        }

        /// <summary>
        /// Colours the combo red for selections 1, 2, 3 and 5. Selections 2 and 3 also rewrite the
        /// grid's second header row and choose which price cell accepts input; any other selection
        /// restores the normal layout.
        /// </summary>
        private void cboKUBUN_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // 区分名表示
            if (this.cboKUBUN.SelectedIndex == 1 || this.cboKUBUN.SelectedIndex == 2
                 || this.cboKUBUN.SelectedIndex == 3 || this.cboKUBUN.SelectedIndex == 5)
            {
                this.cboKUBUN.ForeColor = Color.White;
                this.cboKUBUN.BackColor = Color.Red;
            }
            else
            {
                this.cboKUBUN.ForeColor = Color.Black;
                this.cboKUBUN.BackColor = Color.White;
            }

            // ヘッダー
            GrapeCity.Win.ElTabelle.Template mrsTemp = this.mrsMEISAI.Template;
            // Selection 2 makes cell [4,1] (cost) the discount entry and locks cell [6,1] (sale
            // price), while selection 3 does the reverse.
            if (this.cboKUBUN.SelectedIndex == 2)
            {
                // 赤伝票
                mrsTemp.ColumnHeaders[4, 1].Caption = "原単価 値引額";
                mrsTemp.ColumnHeaders[5, 1].Caption = "原価 値引額";
                mrsTemp.ColumnHeaders[6, 1].Caption = "売単価";
                mrsTemp.ColumnHeaders[7, 1].Caption = "売価金額";

                //文字色
                mrsTemp.ColumnHeaders[4, 1].ForeColor = Color.Yellow;
                mrsTemp.ColumnHeaders[5, 1].ForeColor = Color.Yellow;
                mrsTemp.ColumnHeaders[6, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[7, 1].ForeColor = Color.White;

                // 原価値引額 編集可,売価 編集不可
                mrsTemp.Cells[4, 1].CanActivate = true;
                mrsTemp.Cells[6, 1].CanActivate = false;
                //
                this.lblDKEI.Text = "原価 値引計";
                this.lblUKEI.Text = "売価計";
            }
            else if (this.cboKUBUN.SelectedIndex == 3)
            {
                // 値引黄伝
                mrsTemp.ColumnHeaders[4, 1].Caption = "原単価";
                mrsTemp.ColumnHeaders[5, 1].Caption = "原価金額";
                mrsTemp.ColumnHeaders[6, 1].Caption = "売単価 値引額";
                mrsTemp.ColumnHeaders[7, 1].Caption = "売価 値引額";

                //文字色
                mrsTemp.ColumnHeaders[4, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[5, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[6, 1].ForeColor = Color.Yellow;
                mrsTemp.ColumnHeaders[7, 1].ForeColor = Color.Yellow;

                // 原価編集不可,売価編集可
                mrsTemp.Cells[4, 1].CanActivate = false;
                mrsTemp.Cells[6, 1].CanActivate = true;
                //
                this.lblDKEI.Text = "原価計";
                this.lblUKEI.Text = "売価 値引計";
            }
            else
            {
                // 通常
                mrsTemp.ColumnHeaders[4, 1].Caption = "原単価";
                mrsTemp.ColumnHeaders[5, 1].Caption = "原価金額";
                mrsTemp.ColumnHeaders[6, 1].Caption = "売単価";
                mrsTemp.ColumnHeaders[7, 1].Caption = "売価金額";

                //文字色
                mrsTemp.ColumnHeaders[4, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[5, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[6, 1].ForeColor = Color.White;
                mrsTemp.ColumnHeaders[7, 1].ForeColor = Color.White;
                // 原価編集可,売価編集可
                mrsTemp.Cells[4, 1].CanActivate = true;
                mrsTemp.Cells[6, 1].CanActivate = true;
                //
                this.lblDKEI.Text = "原価計";
                this.lblUKEI.Text = "売価計";
            }
            // The first header row is rebuilt on every change, using the XML terms, so mXml画面定義
            // must be loaded before the first selection event.
            mrsTemp.ColumnHeaders[0, 0].Caption = mXml画面定義.XmlSYOHN + "コード*";
            mrsTemp.ColumnHeaders[1, 0].Caption = mXml画面定義.XmlSYOHN + "名称";
            mrsTemp.ColumnHeaders[4, 0].Caption = mXml画面定義.XmlBUMON + "*";
            mrsTemp.ColumnHeaders[5, 0].Caption = mXml画面定義.XmlBUMON + "名称";

            this.mrsMEISAI.Template = mrsTemp;
            mrsTemp = null;
        }

        /// <summary>
        /// Pressing Enter moves focus forward through controls with a tab stop, including nested
        /// ones, and wraps from the last control to the first.
        /// </summary>
        private void subNextCtrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Ｅｎｔｒｙキー→ＴＡＢキー機能
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                this.SelectNextControl(this.ActiveControl, true, true, true, true);
            }
        }
        /// <summary>
        /// When Enter is pressed, fills a blank slip number from the next sequence value, validates
        /// the header keys and, for a new slip, rejects a number already in use. It then opens the
        /// detail grid according to the current mode.
        /// </summary>
        private void txtDenp_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            string strMsg = "";

            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                // A blank slip number takes the next value from gobjCommDB's sequence, so the
                // checks below always see a number.
                if (this.txtDenp.Text == "")
                {
                    modMT0302.gobjCommDB.pfcGetSirtzSEQ_999();
                    this.txtDenp.Text = modMT0302.gobjCommDB.mintSirtzSEQ_999.ToString();
                    this.txtDenp.Refresh();
                }
                // キー項目チェック
                if (this.fncCheck_HeddaKeyValue() == false)
                {
                    return;
                }
                // 伝票項目チェック
                if (modMT0302.genmMode == modMT0302.処理Mode.新規)
                {
                    // Only new mode checks for duplicates; change and delete expect the slip to
                    // exist and load it below.
                    if (0 < this.fncGetDenpCount(true))
                    {
                        strMsg = "既にこの伝票はあります。 処理を中止します。";
                        MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // 外税による金額計算チェックのためにここに移動
                this.txtUnsou.Enabled = true;
                this.txtNEBIK.Enabled = true;

                if (0 < modMT0302.gintTAXKUBN & this.lblSOUGAKU.Text == "")
                    this.txtTAX.Enabled = true;
                else
                    this.txtTAX.Enabled = false;


                switch (modMT0302.genmMode)
                {
                    // New mode locks processing type, store and supplier, because the detail rows
                    // depend on them.
                    case modMT0302.処理Mode.新規:
                        // 編集時 行挿入
                        this.sub処理区分Fkey設定(modMT0302.genmMode);
                        // 処理区分不可
                        this.cboKUBUN.Enabled = false;
                        // 店不可
                        this.txtTenpo.Enabled = false;
                        this.cboTenpo.Enabled = false;
                        // 仕入先不可
                        this.txtSiire.Enabled = false;
                        this.cboSiire.Enabled = false;
                        this.chkItaku.Enabled = false;

                        // An empty grid gets one row marked "*" so that CurrentRowInsert has a row
                        // to insert at.
                        if (this.mrsMEISAI.MaxMRows == 0)
                        {
                            this.mrsMEISAI.MaxMRows = 1;
                            this.mrsMEISAI.RowHeaders[0, 0, 0].Caption = "*";
                        }
                        this.mrsMEISAI.Focus();
                        this.mrsMEISAI.KeyAction(GrapeCity.Win.ElTabelle.MKeyAction.CurrentRowInsert);
                        this.mrsMEISAI.KeyAction(GrapeCity.Win.ElTabelle.MKeyAction.FirstCell);
                        break;
                    case modMT0302.処理Mode.変更:
                    case modMT0302.処理Mode.削除:
                        // An empty grid means the slip has not been read yet, so it is fetched and
                        // displayed. Otherwise focus goes back to the already loaded rows.
                        if (this.mrsMEISAI.MaxMRows == 0)
                        {
                            if (this.fncGet_1仕入伝票(false))
                                this.sub表示_1仕入伝票();
                        }
                        else
                        {
                            this.mrsMEISAI.Focus();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up the store name for the entered code; fncCheck_CInt turns the text into a number
        /// first.
        /// </summary>
        private void txtTenpo_Validated(object sender, System.EventArgs e)
        {
            // 店名取得
            lblTenpoNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTENPO, modMyTool.fncCheck_CInt(this.txtTenpo.Text));
            lblTenpoNM.Refresh();
        }
        /// <summary>
        /// On success, fncGetSiireInfo has already filled the name, tax label and 帳合 fields. Only
        /// the failure path is handled here.
        /// </summary>
        private void txtSiire_Validated(object sender, System.EventArgs e)
        {
            // 仕入先
            if (this.fncGetSiireInfo(modMyTool.fncCheck_CInt(this.txtSiire.Text)) == false)
            {
                lblSiireNM.Text = "未登録";
                lblSOUGAKU.Text = "";
            }
        }
        private void txtTanto_Validated(object sender, System.EventArgs e)
        {
            // 担当者名取得
            lblTantoNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTANTO, modMyTool.fncCheck_CInt(this.txtTanto.Text));
            lblTantoNM.Refresh();
        }
        /// <summary>
        /// Shows the 帳合 name and colours it red when a non-zero code is not registered. Code "0"
        /// counts as none, so it is never marked red.
        /// </summary>
        private void txtTyouai_Validated(object sender, System.EventArgs e)
        {
            // 帳合先
            lblTyouaiNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTYOUAI, modMyTool.fncCheck_CInt(this.txtTyouai.Text));
            lblTyouaiNM.Refresh();
            if (this.txtTyouai.Text != "0" & lblTyouaiNM.Text == "未登録")
                lblTyouaiNM.BackColor = Color.Red;
            else
            {
                //赤伝で帳合先マスタが未登録(赤)から、登録(白)に変更された場合にメッセージを表示
                if (modMT0302.genmMode == modMT0302.処理Mode.変更 & 0 < this.mrsMEISAI.MaxMRows 
                        && lblTyouaiNM.BackColor == Color.Red && lblTenpoNM.Text != "未登録" && this.lblSiireNM.Text != "未登録")
                    this.subCheckUpdateMeisaiErr();

                lblTyouaiNM.BackColor = Color.FromArgb(192,255,255);
            }

        }
        private void txtDDate_Validated(object sender, System.EventArgs e)
        {

            // A lock date of 0 or less turns the check off.
            if (0 < modMT0302.gintLockDate)
            {
                // The warning is skipped while a cancel is in progress. Focus is sent back to the
                // field, but the value stays as entered.
                if (modMyTool.fncCheck_CInt(this.txtDDate.Text) <= modMT0302.gintLockDate && this.mblnChk_Cancel == false)
                {
                    // The "0000/00/00" format splits an eight-digit number into four, two and two
                    // digits with slashes.
                    string strMsg = "仕入ロック日 " + Strings.Format(modMT0302.gintLockDate, "0000/00/00").ToString() + " 以前は入力出来ません";
                    MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.txtDDate.Focus();
                }
            }
        }

        /// <summary>
        /// Asks gobjSiire for one supplier by company and code, and returns whether it was found.
        /// On success it fills the name, tax label and 帳合 fields and copies the tax and ordering
        /// settings into module-wide values used by other checks.
        /// </summary>
        private bool fncGetSiireInfo(int intSiire)
        {
            bool blnFlag = false;
            // A new one-element array replaces any earlier request, so each lookup starts from a
            // clean record.
            modMT0302.gobjSiire.mudtSIIRE = new clsSIIRE.mclsSIIRE.Data[1];
            modMT0302.gobjSiire.mudtSIIRE[0].mintKAISYA = modMT0302.gintIni会社;
            modMT0302.gobjSiire.mudtSIIRE[0].mintCD = intSiire;
            blnFlag = modMT0302.gobjSiire.fnc仕入先_get();
            if (blnFlag == true)
            {
                lblSiireNM.Text = modMT0302.gobjSiire.mudtSIIRE[0].mstrNM.TrimEnd();

                this.lblSOUGAKU.Text = "";
                // Only a value of 1 marks the supplier as 内税; any other value leaves the label
                // blank.
                if (modMT0302.gobjSiire.mudtSIIRE[0].mintSOUGAKU == 1)
                {
                    // 内税
                    this.lblSOUGAKU.Text = "内税";
                }

                // These module values are written only on success, so a failed lookup leaves the
                // previous supplier's settings in place.
                modMT0302.gintTAXKUBN = modMT0302.gobjSiire.mudtSIIRE[0].mintTAXKUBN;
                modMT0302.gintTAXCOMP = modMT0302.gobjSiire.mudtSIIRE[0].mintTAXCOMP;
                modMT0302.gint発注区分 = modMT0302.gobjSiire.mudtSIIRE[0].mintHAKUBN;
                modMT0302.gint発注方法 = modMT0302.gobjSiire.mudtSIIRE[0].mintHAHOU;

                this.txtTyouai.Text = modMT0302.gobjSiire.mudtSIIRE[0].mintCYOUAI.ToString();
                this.lblTyouaiNM.Text = modMT0302MF_Get.fncGetNM_MyTable(modMT0302MF_Get.gdtbTYOUAI, modMT0302.gobjSiire.mudtSIIRE[0].mintCYOUAI);
            }

            // These enable steps run whether or not the supplier was found, using whatever
            // gintTAXKUBN and label text are current.
            this.txtUnsou.Enabled = true;
            this.txtNEBIK.Enabled = true;

            if (0 < modMT0302.gintTAXKUBN & this.lblSOUGAKU.Text == "")
                this.txtTAX.Enabled = true;
            else
                this.txtTAX.Enabled = false;

            lblSiireNM.Refresh();
            this.lblSOUGAKU.Refresh();

            return blnFlag;
        }
        /// <summary>
        /// Looks up the name for an NnsTextBox's text in dtb. It returns 0 when skipped (cancel, an
        /// input error already flagged, or blank text), 1 when found and -1 when the code is not
        /// registered. strNM changes only when the name is found. sender must be an NnsTextBox, or
        /// the cast throws.
        /// </summary>
        private int fncGetNM(bool bln未登録_許可, object sender, ref string strNM, System.Data.DataTable dtb)
        {
            // 名称取得
            int intRtn;
            object objWork;
            string strWork;
            NnsTextBox.NnsTextBox NnsTextBox1 = (NnsTextBox.NnsTextBox)sender;

            strWork = "";
            intRtn = 0;
            // The error flag starts set and is cleared only when the name is found or an
            // unregistered code is allowed, so a skipped check leaves it set.
            mblnERR_On = true;
            // キャンセル
            if (this.mblnChk_Cancel == true | NnsTextBox1.NnsErrValue == true)
            {
                // 何もしない
            }
            else
            {
                // コントロールのテキストが""の場合は不可
                if (NnsTextBox1.Text == "")
                {
                    NnsTextBox1.Focus();
                    mblnERR_On = true;
                }
                else
                {
                    objWork = NnsTextBox1.Text;
                    strWork = modMT0302MF_Get.fncGetNM_MyTable(dtb, objWork);
                    if (strWork != "未登録")
                    {
                        NnsTextBox1.Text = objWork.ToString();
                        mblnERR_On = false;
                        strNM = strWork;
                        intRtn = 1;
                    }
                    else
                    {
                        intRtn = -1;
                        // With bln未登録_許可 true an unregistered code is accepted without moving
                        // focus; otherwise the text is selected so it can be retyped.
                        if (bln未登録_許可 == true)
                        {
                            mblnERR_On = false;
                        }
                        else
                        {
                            NnsTextBox1.SelectAll();
                            NnsTextBox1.Focus();
                            mblnERR_On = true;
                        }
                    }
                }
            }
            // Clearing the cancel flag here means a cancel skips only one check.
            this.mblnChk_Cancel = false;

            return intRtn;
        }

    }
}
