/*
 * Starts the program and holds its shared state: Main runs subInit, which reads App.config, opens
 * the database, loads the company row with its tax and rounding settings, and builds the master
 * helpers before the form is shown. Line data lives in gudtMeisai from index 1, and grid row r
 * shows gudtMeisai[r + 1]. sub表示MrsGrid fills the grid from that array, looking up item and
 * department names and marking lines whose lookups fail. fncCheck_Bara and fncAdd仕入バラ handle set
 * items whose loose item must exist, the latter adding the loose item's line.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Win.ElTabelle;
using clsSITZ;
using clsHACY;

namespace MT0302
{
    /// <summary>The program's start and its globals.</summary>
    static class modMT0302
    {
        public enum 処理Mode { 新規 = 1, 変更 = 2, 削除 = 3 }

        /// <summary>One screen item's definition from the settings file (slots 0 to 13).</summary>
        public struct 項目Data
        {
            public string strName;
            public int intLevel, intInit, intIndex, intTabStop, intFocus;
            public string strNewSet, strMemo1, strMemo2;
        }

        /// <summary>A line's prices as the item master gave them.</summary>
        public struct MasterInfo
        {
            public decimal decDKINN, decUKINN, decDKIN, decUKIN, decDKINS, decUKINS;
        }

        public static string gstrPGMID = "MT0302";
        public static string gstrAPL_PATH = "";
        public static int gintIni会社;
        /// <summary>
        /// Fourteen slots, one per screen item definition.
        /// </summary>
        public static 項目Data[] gudt項目Data0302 = new 項目Data[14];
        public static 処理Mode genmMode = 処理Mode.新規;

        public static Color gcolB印字 = Color.LightSkyBlue, gcolF印字 = Color.Black;
        public static Color gcolBフリー = Color.LightGray, gcolFフリー = Color.Black;
        public static Color gcolB新規 = Color.LightGreen, gcolF新規 = Color.Black;
        public static Color gcolB変更 = Color.Khaki, gcolF変更 = Color.Black;
        public static Color gcolB削除 = Color.LightSalmon, gcolF削除 = Color.Black;

        public static clsCommDB.mclsCommDB gobjCommDB;
        public static clsSIIRE.mclsSIIRE gobjSiire;
        public static clsSYOHN.mclsSYOHN gobjSYOHN;
        public static clsBUMON.mclsBUMON gobjBumon;
        public static ClsSITZ gobjSITZ;
        public static ClsHACY gobjHACY;

        // 仕入先から
        public static int gintTAXKUBN, gintTAXCOMP, gint発注区分, gint発注方法;
        // 会社設定から
        public static int gintLockDate, gintRound原価, gintRound売価, gint端数処理;
        public static decimal gdecTAX, gdecTAX軽減;
        // 運用設定 (App.config)
        public static int gintMAX仕入伝票行, gintSyohnTenpoLock, gintSyohnSelectMode;
        public static bool gblnDiffSiire, gbln数量少数桁, gblnMT1210;

        public static int gintReadMax;
        /// <summary>
        /// Starts with six entries; sub表示MrsGrid reads indices up to intReadMax, so intReadMax must
        /// stay below the array's length.
        /// </summary>
        public static ClsSITZ.Data_M[] gudtMeisai = new ClsSITZ.Data_M[6];
        public static MasterInfo[] gudtIniValue = new MasterInfo[6];
        public static ClsSITZ.Data_T gudtGoukei;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            subInit(args);
            Application.Run(new frmMT0302());
        }

        /// <summary>Program id from the command line, settings, the database and its masters.</summary>
        public static void subInit(string[] args)
        {
            // An optional first argument replaces the program id.
            gstrPGMID = args.Length > 0 ? args[0] : "MT0302";
            // Trimming before appending leaves exactly one separator: "C:\app\" and "C:\app" both
            // become "C:\app\".
            gstrAPL_PATH = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
            // int.Parse throws when a key is missing or not a number; the two flags below count
            // only an exact "1" as true.
            gintIni会社 = int.Parse(ConfigurationManager.AppSettings["Kaisya"]);
            gintMAX仕入伝票行 = int.Parse(ConfigurationManager.AppSettings["MaxGyo"]);
            gintSyohnTenpoLock = int.Parse(ConfigurationManager.AppSettings["SyohnTenpoLock"]);
            gintSyohnSelectMode = int.Parse(ConfigurationManager.AppSettings["SyohnSelectMode"]);
            gblnDiffSiire = ConfigurationManager.AppSettings["DiffSiire"] == "1";
            gbln数量少数桁 = ConfigurationManager.AppSettings["KosuSyosu"] == "1";

            gobjCommDB = new clsCommDB.mclsCommDB(ConfigurationManager.ConnectionStrings["MT0302"].ConnectionString, gintIni会社);
            // Rows[0] throws when no row exists for the company; the casts below unbox, so each
            // column must hold exactly int or decimal.
            System.Data.DataRow r = gobjCommDB.pfcGetTable("SELECT * FROM kaisya WHERE kaisya_cd = @p0", gintIni会社).Rows[0];
            gintLockDate = (int)r["lock_date"];
            gintRound原価 = (int)r["round_genka"];
            gintRound売価 = (int)r["round_baika"];
            gint端数処理 = (int)r["hasu"];
            gdecTAX = (decimal)r["tax_rate"];
            gdecTAX軽減 = (decimal)r["tax_rate_k"];
            modMT0302MF_Get.subMF_Load();

            gobjSiire = new clsSIIRE.mclsSIIRE(gobjCommDB);
            gobjSYOHN = new clsSYOHN.mclsSYOHN(gobjCommDB);
            gobjBumon = new clsBUMON.mclsBUMON(gobjCommDB);
            gobjSITZ = new ClsSITZ(gobjCommDB, gintIni会社);
            gobjHACY = new ClsHACY(gobjCommDB, gintIni会社);
            genmMode = 処理Mode.新規;
        }

        public static void subClearT(ref ClsSITZ.Data_T udtT)
        {
            udtT = new ClsSITZ.Data_T();
        }

        /// <summary>Shows gudtMeisai[1..intReadMax] in the grid, one record a line, with the names of the store's items.</summary>
        public static void sub表示MrsGrid(ClsHACY.Key udtKey, int intReadMax, MultiRowSheet mrs)
        {
            // Setting 0 first clears every old row before the grid is sized to the new count.
            mrs.MaxMRows = 0;
            mrs.MaxMRows = intReadMax;
            for (int i = 1; i <= intReadMax; i++)
            {
                int r = i - 1;
                ClsSITZ.Data_M m = gudtMeisai[i];
                bool blnOK = true;
                mrs[r, "JAN"].Value = m.lngJAN;
                // Code 0 marks a department line, which has no item to look up.
                if (m.lngJAN == 0)
                    mrs[r, "JAN_NM"].Value = modMessage.gstrMsg部門扱い;
                else
                {
                    gobjSYOHN.mudtSYOHN = new clsSYOHN.mclsSYOHN.Data[1];
                    gobjSYOHN.mudtSYOHN[0].mintKAISYA = gintIni会社;
                    gobjSYOHN.mudtSYOHN[0].mintTENPO = udtKey.intTENPO;
                    gobjSYOHN.mudtSYOHN[0].mlngCD = m.lngJAN;
                    // A line counts as found only when the lookup succeeds and the item is not
                    // deleted (deldate 0).
                    blnOK = gobjSYOHN.fnc商品_get() && gobjSYOHN.mudtSYOHN[0].mintDELDATE == 0;
                    mrs[r, "JAN_NM"].Value = blnOK ? gobjSYOHN.mudtSYOHN[0].mstrNM : modMessage.gstrMsg商品未登録;
                }
                gobjBumon.mudtBUMON = new clsBUMON.mclsBUMON.Data[1];
                gobjBumon.mudtBUMON[0].mintKAISYA = gintIni会社;
                gobjBumon.mudtBUMON[0].mintCD = m.intBUMON;
                // &= makes a line an error when either the item or the department lookup fails;
                // the department is looked up even for code 0 lines.
                blnOK &= gobjBumon.fnc部門_get();
                mrs[r, "BUMON_NM"].Value = gobjBumon.mudtBUMON[0].mstrNM;
                // 0 shows 外税, 1 内税, any other value 非課税.
                mrs[r, "TAX"].Value = m.intTAXKUBN == 0 ? "外税" : m.intTAXKUBN == 1 ? "内税" : "非課税";
                // TEISEI shows the quantity as read, before any edit changes KOSU.
                mrs[r, "TEISEI"].Value = m.decKOSU;
                sub表示MrsRow(mrs, r);
                // 未登録の商品・部門は エラー明細
                if (!blnOK)
                {
                    gudtMeisai[i].intERR = 1;
                    mrs.MRows[r].BackColor = Color.Orange;
                }
            }
        }

        /// <summary>Shows the line array of grid row r in its cells and numbers the row once it holds a line.</summary>
        public static void sub表示MrsRow(MultiRowSheet mrs, int r)
        {
            ClsSITZ.Data_M m = gudtMeisai[r + 1];
            mrs[r, "BUMON"].Value = m.intBUMON;
            mrs[r, "KOSU"].Value = m.decKOSU;
            mrs[r, "DKIN"].Value = m.decDKINN;
            mrs[r, "DKEI"].Value = m.decDKEIN;
            mrs[r, "UKIN"].Value = m.decUKINN;
            mrs[r, "UKEI"].Value = m.decUKEIN;
            // Only a line with a code or a department gets its number: row 0 shows "1".
            if (m.lngJAN != 0 || m.intBUMON != 0)
                mrs.RowHeaders[r, 0, 0].Caption = (r + 1).ToString();
        }

        /// <summary>A set item sold loose needs its loose item for the store: "" when it is there, else a message.</summary>
        public static string fncCheck_Bara(int intTENPO, long lngCD)
        {
            // Matches only a loose item that is not deleted and belongs to this store or store 0;
            // no row gives null and so the message.
            object objBara = gobjCommDB.pfcGetValue("SELECT s.bara_cd FROM syohn_set s JOIN syohn b ON b.kaisya = s.kaisya AND b.cd = s.bara_cd " +
                "AND b.tenpo IN (@p1, 0) AND b.deldate = 0 WHERE s.kaisya = @p0 AND s.cd = @p2 LIMIT 1", gintIni会社, intTENPO, lngCD);
            return objBara == null ? modMessage.gstrMsgバラ未登録 : "";
        }

        /// <summary>
        /// For a set-item line, appends the line of its loose item (quantity times the pieces per set,
        /// the loose item's prices) to udtMB. Returns the lines appended, or -1 when the loose item is missing.
        /// </summary>
        public static int fncAdd仕入バラ(ClsSITZ.Data_M udtM, ref List<ClsSITZ.Data_M> udtMB, int intTENPO, int intKUBN)
        {
            // The inner join with setkub = 1 yields a row only for set items; the left join leaves
            // cd null when the loose item is missing; ORDER BY b.tenpo DESC prefers a positive
            // store row over store 0.
            System.Data.DataTable dtb = gobjCommDB.pfcGetTable("SELECT s.irisu, b.* FROM syohn_set s JOIN syohn a ON a.kaisya = s.kaisya AND a.cd = s.cd " +
                "AND a.tenpo IN (@p1, 0) AND a.setkub = 1 LEFT JOIN syohn b ON b.kaisya = s.kaisya AND b.cd = s.bara_cd AND b.tenpo IN (@p1, 0) " +
                "WHERE s.kaisya = @p0 AND s.cd = @p2 ORDER BY b.tenpo DESC LIMIT 1", gintIni会社, intTENPO, udtM.lngJAN);
            // 0: not a set item, so nothing is added.
            if (dtb.Rows.Count == 0) return 0;
            System.Data.DataRow r = dtb.Rows[0];
            if (r["cd"] is DBNull) return -1;
            // The struct copy keeps the set line's other fields, tax class included; intBGYO ties
            // the new line to the set line's intGYO.
            ClsSITZ.Data_M udtB = udtM;
            udtB.intBGYO = udtM.intGYO;
            udtB.lngJAN = (long)r["cd"];
            udtB.intBUMON = (int)r["bumon"];
            // Sets times pieces per set: 3 sets with irisu 12 give 36.
            udtB.decKOSU = udtM.decKOSU * (int)r["irisu"];
            udtB.decDKIN = (decimal)r["dkin"];
            udtB.decDKINS = (decimal)r["dkins"];
            udtB.decUKIN = (decimal)r["ukin"];
            udtB.decUKINS = (decimal)r["ukins"];
            // Tax class 1 takes the S prices as the N prices; other classes take the plain ones.
            udtB.decDKINN = udtB.intTAXKUBN == 1 ? udtB.decDKINS : udtB.decDKIN;
            udtB.decUKINN = udtB.intTAXKUBN == 1 ? udtB.decUKINS : udtB.decUKIN;
            // Each amount is unit price times quantity, passed to fncRound with 0 and the
            // company's cost or selling rounding setting: 36 × 98.5 gives 3546 before that call.
            udtB.decDKEI = modMyTool.fncRound(udtB.decDKIN * udtB.decKOSU, 0, gintRound原価);
            udtB.decDKEIS = modMyTool.fncRound(udtB.decDKINS * udtB.decKOSU, 0, gintRound原価);
            udtB.decDKEIN = modMyTool.fncRound(udtB.decDKINN * udtB.decKOSU, 0, gintRound原価);
            udtB.decUKEI = modMyTool.fncRound(udtB.decUKIN * udtB.decKOSU, 0, gintRound売価);
            udtB.decUKEIS = modMyTool.fncRound(udtB.decUKINS * udtB.decKOSU, 0, gintRound売価);
            udtB.decUKEIN = modMyTool.fncRound(udtB.decUKINN * udtB.decKOSU, 0, gintRound売価);
            udtMB.Add(udtB);
            return 1;
        }
    }
}
