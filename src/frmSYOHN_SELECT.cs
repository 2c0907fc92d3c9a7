// 商品選択: the item picker of the maker's own library (frmSYOHN_SELECT), written for this
// program. Lists the not deleted items of syohn by name part; the chosen rows come back in
// mudtOutSYOHN with mblnOutFlag = true.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace frmSYOHN_SELECT
{
    /// <summary>
    /// A picker dialog over the syohn table: the caller sets the public fields before showing it,
    /// and after it closes reads mblnOutFlag and, when that is true, mudtOutSYOHN.
    /// </summary>
    public class mFrmSYOHN_SELECT : Form
    {
        /// <summary>
        /// One chosen row: the code parsed back from the list's first column and the name from its
        /// second.
        /// </summary>
        public struct Data
        {
            public long lngCD;
            public string strNM;
        }

        /// <summary>
        /// Must be set before the form loads, since subSearch queries through it and a search can
        /// run from OnLoad.
        /// </summary>
        public clsCommDB.mclsCommDB CommDB;
        public int mintInKaisya, mintInTENPO;
        /// <summary>
        /// mblnMultiSelect sets the list's MultiSelect at load, mbln初期表示 runs a search at load, and
        /// mblnTaxMode only changes the header of the price column.
        /// </summary>
        public bool mblnMultiSelect, mbln初期表示, mblnTaxMode;
        /// <summary>
        /// mintSyohnTenpoLock 1 limits rows to this store and store 0; mintSiire_Type 1 adds a
        /// filter on mintSiire_CD and shows mstrSiire_NM above the list.
        /// </summary>
        public int mintSyohnTenpoLock, mintSiire_Type, mintSiire_CD;
        public string mstrSiire = "", mstrSiire_NM = "";
        /// <summary>
        /// False unless subDecide ran; mudtOutSYOHN keeps its earlier content until a decision
        /// replaces it.
        /// </summary>
        public bool mblnOutFlag;
        public Data[] mudtOutSYOHN = new Data[0];

        private Label lblSiire = new Label();
        private TextBox txtSearch = new TextBox();
        private Button cmdSearch = new Button(), cmdOK = new Button(), cmdCancel = new Button();
        private ListView lvwSYOHN = new ListView();

        public mFrmSYOHN_SELECT()
        {
            Text = "商品選択";
            ClientSize = new Size(520, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;

            lblSiire.SetBounds(10, 10, 500, 20);
            txtSearch.SetBounds(10, 36, 390, 24);
            cmdSearch.SetBounds(410, 34, 100, 27); cmdSearch.Text = "検索";
            lvwSYOHN.SetBounds(10, 68, 500, 285);
            lvwSYOHN.View = View.Details; lvwSYOHN.FullRowSelect = true;
            lvwSYOHN.HideSelection = false; lvwSYOHN.GridLines = true;
            lvwSYOHN.Columns.Add("コード", 120);
            lvwSYOHN.Columns.Add("商品名", 210);
            lvwSYOHN.Columns.Add("部門", 55, HorizontalAlignment.Right);
            lvwSYOHN.Columns.Add("売価", 90, HorizontalAlignment.Right);
            cmdOK.SetBounds(300, 362, 100, 30); cmdOK.Text = "決定";
            cmdCancel.SetBounds(410, 362, 100, 30); cmdCancel.Text = "キャンセル";
            Controls.AddRange(new Control[] { lblSiire, txtSearch, cmdSearch, lvwSYOHN, cmdOK, cmdCancel });
            CancelButton = cmdCancel;

            // SuppressKeyPress keeps Enter from reaching the text box once it has started the
            // search.
            txtSearch.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; subSearch(); } };
            lvwSYOHN.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; subDecide(); } };
            lvwSYOHN.DoubleClick += (s, e) => subDecide();
            cmdSearch.Click += (s, e) => subSearch();
            cmdOK.Click += (s, e) => subDecide();
            // Escape also lands here, because cmdCancel is the CancelButton.
            cmdCancel.Click += (s, e) => { mblnOutFlag = false; Close(); };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Reset on each load, so a shown-again instance does not report the previous choice.
            mblnOutFlag = false;
            lvwSYOHN.MultiSelect = mblnMultiSelect;
            lvwSYOHN.Columns[3].Text = mblnTaxMode ? "売価(税抜)" : "売価";
            lblSiire.Text = mintSiire_Type == 1 ? "仕入先: " + mstrSiire_NM : "";
            if (mbln初期表示) subSearch();
            ActiveControl = txtSearch;
        }

        // 検索: one row per code, the store's own row before the row for all stores (tenpo 0)
        private void subSearch()
        {
            // @p0 and @p1 are always present, so later parameters number from 2: with both filters
            // the supplier is @p2 and the name @p3; without the supplier filter the name is @p2.
            List<object> lstPrm = new List<object> { mintInKaisya, mintInTENPO };
            // DISTINCT ON (cd) keeps the first row of each code in ORDER BY order, so which row
            // survives is set by the ORDER BY below.
            string strSQL = "SELECT DISTINCT ON (cd) cd, nm, bumon, ukin FROM syohn WHERE kaisya = @p0 AND deldate = 0";
            if (mintSyohnTenpoLock == 1)
                strSQL += " AND tenpo IN (@p1, 0)";
            if (mintSiire_Type == 1)
            {
                strSQL += " AND siire = @p" + lstPrm.Count;
                lstPrm.Add(mintSiire_CD);
            }
            string strNM = txtSearch.Text.Trim();
            if (strNM != "")
            {
                strSQL += " AND nm LIKE @p" + lstPrm.Count;
                // The backslash is escaped first, then % and _, so typed characters match
                // literally: "10%" becomes "%10\%%".
                lstPrm.Add("%" + strNM.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%");
            }
            // DESC on a boolean puts true first: the store's own row, then the store 0 row; @p1 is
            // used here even when the store lock is off.
            strSQL += " ORDER BY cd, (tenpo = @p1) DESC, (tenpo = 0) DESC";

            DataTable dtb;
            // On a failed query the message is shown and the list keeps its old rows.
            try { dtb = CommDB.pfcGetTable(strSQL, lstPrm.ToArray()); }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "商品選択", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            lvwSYOHN.BeginUpdate();
            lvwSYOHN.Items.Clear();
            foreach (DataRow dr in dtb.Rows)
            {
                ListViewItem itm = new ListViewItem(Convert.ToInt64(dr["cd"]).ToString());
                itm.SubItems.Add(Convert.ToString(dr["nm"]));
                itm.SubItems.Add(Convert.ToString(dr["bumon"]));
                // Up to two decimals with thousands separators: 1234.5 shows as "1,234.5", 1200 as
                // "1,200".
                itm.SubItems.Add(Convert.ToDecimal(dr["ukin"]).ToString("#,##0.##"));
                lvwSYOHN.Items.Add(itm);
            }
            lvwSYOHN.EndUpdate();
            // Selecting and focusing the first row lets a second Enter decide at once.
            if (lvwSYOHN.Items.Count > 0)
            {
                lvwSYOHN.Items[0].Selected = true;
                lvwSYOHN.Items[0].Focused = true;
                lvwSYOHN.Focus();
            }
        }

        // 決定: the selected rows into mudtOutSYOHN
        private void subDecide()
        {
            // With nothing selected the form stays open and the outputs are unchanged.
            if (lvwSYOHN.SelectedItems.Count == 0) return;
            mudtOutSYOHN = new Data[lvwSYOHN.SelectedItems.Count];
            for (int i = 0; i < mudtOutSYOHN.Length; i++)
            {
                mudtOutSYOHN[i].lngCD = long.Parse(lvwSYOHN.SelectedItems[i].Text);
                mudtOutSYOHN[i].strNM = lvwSYOHN.SelectedItems[i].SubItems[1].Text;
            }
            mblnOutFlag = true;
            Close();
        }
    }
}
