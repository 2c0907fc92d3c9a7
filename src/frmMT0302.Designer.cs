using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Win.ElTabelle;

namespace MT0302
{
    public partial class frmMT0302
    {
        internal cntFkeyPanel.cntFkeyPanel CntFP;
        internal MultiRowSheet mrsMEISAI;
        internal Label lbl区分, lblTenpoCD, lblTenpoNM, lblSiireCD, lblSiireNM, lblSOUGAKU, lblTantoCD, lblTantoNM, lblBiko;
        internal Label lblTyouaiCD, lblTyouaiNM, lblSDate, lblDDate, lblDenp, lblH_Denp, lblDKEI, lblUKEI, lblTkosu, lblTDkei, lblTUkei;
        internal Label lblKosuKei, lblUnsou, lblNEBIK, lblTAX, lblGoukei;
        internal ComboBox cboKUBUN, cboTenpo, cboSiire, cboTyouai;
        internal CheckBox chkItaku, chkTOKUBAI, chkPrint;
        internal NnsTextBox.NnsTextBox txtTenpo, txtSiire, txtTanto, txtTyouai, txtSDate, txtDDate, txtDenp, txtH_Denp;
        internal TextBox txtBiko, txtUnsou, txtNEBIK, txtTAX, txtGoukei;

        private Label fncLabel(string strText, int intX, int intY, int intW, bool blnName = false)
        {
            Label lbl = new Label { Text = strText, Location = new Point(intX, intY), Size = new Size(intW, 22), TextAlign = ContentAlignment.MiddleLeft };
            if (blnName) { lbl.BorderStyle = BorderStyle.FixedSingle; lbl.BackColor = Color.FromArgb(192, 255, 255); }
            Controls.Add(lbl);
            return lbl;
        }

        private T fncCtrl<T>(T ctl, int intX, int intY, int intW, KeyEventHandler keyDown) where T : Control
        {
            ctl.Location = new Point(intX, intY);
            ctl.Size = new Size(intW, 22);
            if (keyDown != null) ctl.KeyDown += keyDown;
            Controls.Add(ctl);
            return ctl;
        }

        private void InitializeComponent()
        {
            KeyEventHandler nxt = subNextCtrl_KeyDown;
            SuspendLayout();
            Font = new Font(FontFamily.GenericSansSerif, 10f);
            ClientSize = new Size(1060, 690);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterScreen;

            lbl区分 = fncLabel("区分", 10, 10, 55);
            cboKUBUN = fncCtrl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 70, 10, 130, nxt);
            cboKUBUN.Items.AddRange(new object[] { "1:通常", "2:返品", "3:赤伝票", "4:値引黄伝", "5:黒伝票", "6:赤伝訂正" });
            chkItaku = fncCtrl(new CheckBox { Text = "委託" }, 215, 10, 65, nxt);
            chkTOKUBAI = fncCtrl(new CheckBox { Text = "特売" }, 285, 10, 65, nxt);
            chkPrint = fncCtrl(new CheckBox { Text = "伝票印刷" }, 355, 10, 95, nxt);
            lblH_Denp = fncLabel("発注番号", 620, 10, 75);
            txtH_Denp = fncCtrl(new NnsTextBox.NnsTextBox { TabIndex = 6 }, 700, 10, 90, txtH_Denp_KeyDown);
            lblDenp = fncLabel("伝票番号", 820, 10, 75);
            txtDenp = fncCtrl(new NnsTextBox.NnsTextBox(), 900, 10, 90, txtDenp_KeyDown);

            lblTenpoCD = fncLabel("店舗", 10, 42, 55);
            txtTenpo = fncCtrl(new NnsTextBox.NnsTextBox(), 70, 42, 55, nxt);
            cboTenpo = fncCtrl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, TabStop = false }, 127, 42, 18, null);
            lblTenpoNM = fncLabel("", 150, 42, 160, true);
            lblSiireCD = fncLabel("仕入先", 330, 42, 60);
            txtSiire = fncCtrl(new NnsTextBox.NnsTextBox(), 395, 42, 60, nxt);
            cboSiire = fncCtrl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, TabStop = false }, 457, 42, 18, null);
            lblSiireNM = fncLabel("", 480, 42, 200, true);
            lblSOUGAKU = fncLabel("", 685, 42, 45);
            lblSOUGAKU.ForeColor = Color.Red;

            lblTantoCD = fncLabel("担当者", 10, 74, 55);
            txtTanto = fncCtrl(new NnsTextBox.NnsTextBox(), 70, 74, 55, nxt);
            lblTantoNM = fncLabel("", 150, 74, 160, true);
            lblTyouaiCD = fncLabel("帳合先", 330, 74, 60);
            txtTyouai = fncCtrl(new NnsTextBox.NnsTextBox(), 395, 74, 60, nxt);
            cboTyouai = fncCtrl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, TabStop = false }, 457, 74, 18, null);
            lblTyouaiNM = fncLabel("", 480, 74, 200, true);

            lblSDate = fncLabel("処理日付", 10, 106, 75);
            txtSDate = fncCtrl(new NnsTextBox.NnsTextBox(), 90, 106, 100, nxt);
            lblDDate = fncLabel("伝票日付", 210, 106, 75);
            txtDDate = fncCtrl(new NnsTextBox.NnsTextBox(), 290, 106, 100, nxt);
            lblBiko = fncLabel("備考", 410, 106, 45);
            txtBiko = fncCtrl(new TextBox(), 460, 106, 330, nxt);

            mrsMEISAI = new MultiRowSheet { Location = new Point(10, 140), Size = new Size(1040, 420), TabIndex = 20 };
            Template mrsTemp = new Template();
            mrsTemp.AddCell(0, 0, "JAN", "商品コード*", 120, true);
            mrsTemp.AddCell(1, 0, "JAN_NM", "商品名称", 170, false);
            mrsTemp.AddCell(2, 0, "TAX", "税", 45, false);
            mrsTemp.AddCell(3, 0, "EOS", "EOS", 50, false);
            mrsTemp.AddCell(4, 0, "BUMON", "部門*", 50, false);
            mrsTemp.AddCell(5, 0, "BUMON_NM", "部門名称", 90, false);
            mrsTemp.AddCell(6, 0, "KOSU", "数量", 65, true);
            mrsTemp.AddCell(7, 0, "TEISEI", "訂正数", 65, false);
            mrsTemp.AddCell(4, 1, "DKIN", "原単価", 75, true);
            mrsTemp.AddCell(5, 1, "DKEI", "原価金額", 85, false);
            mrsTemp.AddCell(6, 1, "UKIN", "売単価", 75, true);
            mrsTemp.AddCell(7, 1, "UKEI", "売価金額", 85, false);
            mrsMEISAI.Template = mrsTemp;
            mrsMEISAI.LeaveCell += mrsHACYM_Validated;
            mrsMEISAI.LeaveCell += mrsSITZM_LeaveCell;
            mrsMEISAI.Validated += mrsHACYM_Validated;
            mrsMEISAI.Validated += mrsSITZM_Validated;
            mrsMEISAI.DoubleClick += mrsMEISAI_DoubleClick;
            mrsMEISAI.MouseMove += mrsMEISAI_MouseMove;
            Controls.Add(mrsMEISAI);

            lblKosuKei = fncLabel("数量計", 10, 570, 60);
            lblTkosu = fncLabel("0", 75, 570, 90, true);
            lblDKEI = fncLabel("原価計", 180, 570, 95);
            lblTDkei = fncLabel("0", 280, 570, 110, true);
            lblUKEI = fncLabel("売価計", 405, 570, 95);
            lblTUkei = fncLabel("0", 505, 570, 110, true);
            foreach (Label lbl in new[] { lblTkosu, lblTDkei, lblTUkei }) lbl.TextAlign = ContentAlignment.MiddleRight;
            lblUnsou = fncLabel("運賃", 640, 570, 45);
            txtUnsou = fncCtrl(new TextBox { TabIndex = 21 }, 690, 570, 100, nxt);
            lblNEBIK = fncLabel("値引", 810, 570, 45);
            txtNEBIK = fncCtrl(new TextBox { TabIndex = 22 }, 860, 570, 100, nxt);
            lblTAX = fncLabel("消費税", 640, 600, 50);
            txtTAX = fncCtrl(new TextBox { TabIndex = 23 }, 690, 600, 100, nxt);
            lblGoukei = fncLabel("合計", 810, 600, 45);
            txtGoukei = fncCtrl(new TextBox { TabIndex = 24, ReadOnly = true }, 860, 600, 100, null);
            foreach (TextBox txt in new[] { txtUnsou, txtNEBIK, txtTAX, txtGoukei })
            {
                txt.TextAlign = HorizontalAlignment.Right;
                txt.Validated += (s, e) => subTotal_Mrs(true);
            }

            CntFP = new cntFkeyPanel.cntFkeyPanel { Location = new Point(0, 635), Size = new Size(1060, 55) };
            CntFP.mcntFP_Click += CntFP_mcntFP_Click;
            Controls.Add(CntFP);

            cboKUBUN.SelectedIndexChanged += cboKUBUN_SelectedIndexChanged;
            foreach (NnsTextBox.NnsTextBox txt in new[] { txtTenpo, txtTanto, txtTyouai })
                txt.Validated += subNM_Validated;
            txtTenpo.Validated += txtTenpo_Validated;
            txtSiire.Validated += txtSiire_Validated;
            txtTanto.Validated += txtTanto_Validated;
            txtTyouai.Validated += txtTyouai_Validated;
            txtDDate.Validated += txtDDate_Validated;
            Load += frmMT0302_Load;
            KeyDown += frmMT0302_KeyDown;
            KeyUp += (s, e) => CntFP.mblnShift = e.Shift;
            ResumeLayout(false);
        }
    }
}
