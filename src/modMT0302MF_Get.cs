/*
 * Loads three code-and-name master tables for the configured company into shared static fields,
 * sorted by code, and looks names up in them by a scan of rows. subMF_Load must run before any
 * lookup against these fields.
 */
using System.Data;

namespace MT0302
{
    /// <summary>Master tables read once at start (code cd, name nm).</summary>
    static class modMT0302MF_Get
    {
        public static DataTable gdtbTENPO;
        public static DataTable gdtbTANTO;
        public static DataTable gdtbTYOUAI;

        public static void subMF_Load()
        {
            gdtbTENPO = fncLoad("tenpo");
            gdtbTANTO = fncLoad("tanto");
            gdtbTYOUAI = fncLoad("cyouai");
        }

        private static DataTable fncLoad(string strTable)
        {
            return modMT0302.gobjCommDB.pfcGetTable("SELECT cd, nm FROM " + strTable + " WHERE kaisya = @p0 ORDER BY cd", modMT0302.gintIni会社);
        }

        /// <summary>The name of the code in dtb, or "未登録".</summary>
        public static string fncGetNM_MyTable(DataTable dtb, object objCD)
        {
            // A null or non-numeric code reads as 0, so it can match only a row whose cd is 0; if
            // no row matches, the lookup falls through to 未登録.
            long lngCD = modMyTool.fncCheck_CLng(objCD == null ? "" : objCD.ToString());
            foreach (DataRow r in dtb.Rows)
                if (System.Convert.ToInt64(r["cd"]) == lngCD)
                    return ((string)r["nm"]).TrimEnd();
            return "未登録";
        }
    }
}
