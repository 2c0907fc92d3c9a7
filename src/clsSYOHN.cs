/*
 * Reads and registers one item in the item master for the company, store and code set in
 * mudtSYOHN[0]. The lookup accepts the store's own row or the all-store row and keeps the one with
 * the higher tenpo. Registration is a single upsert keyed by company, store and code.
 */
using System;
using System.Data;

namespace clsSYOHN
{
    /// <summary>
    /// 商品マスタ: the item of mudtSYOHN[0].mintKAISYA / mintTENPO / mlngCD. A row of the store
    /// itself comes before a row for all stores (tenpo 0).
    /// </summary>
    public class mclsSYOHN
    {
        public struct Data
        {
            public int mintKAISYA;
            public int mintTENPO;
            public long mlngCD;
            public string mstrNM;
            public int mintBUMON;
            public int mintSIIRE;
            public int mintMAKER;
            public int mintITAK;
            public int mintSETKUB;
            public int mintSIRTAX;
            public decimal mdecDKIN;
            public decimal mdecDKINS;
            public decimal mdecUKIN;
            public decimal mdecUKINS;
            public int mintDELDATE;
        }

        public Data[] mudtSYOHN = new Data[1];
        private clsCommDB.mclsCommDB mobjDB;

        public mclsSYOHN(clsCommDB.mclsCommDB objDB) { mobjDB = objDB; }

        public bool fnc商品_get()
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM syohn WHERE kaisya = @p0 AND tenpo IN (@p1, 0) AND cd = @p2 " +
                "ORDER BY tenpo DESC LIMIT 1", mudtSYOHN[0].mintKAISYA, mudtSYOHN[0].mintTENPO, mudtSYOHN[0].mlngCD);
            if (dtb.Rows.Count == 0) return false;
            DataRow r = dtb.Rows[0];
            mudtSYOHN[0].mstrNM = (string)r["nm"];
            mudtSYOHN[0].mintBUMON = (int)r["bumon"];
            mudtSYOHN[0].mintSIIRE = (int)r["siire"];
            mudtSYOHN[0].mintMAKER = (int)r["maker"];
            mudtSYOHN[0].mintITAK = (int)r["itak"];
            mudtSYOHN[0].mintSETKUB = (int)r["setkub"];
            mudtSYOHN[0].mintSIRTAX = (int)r["sirtax"];
            mudtSYOHN[0].mdecDKIN = (decimal)r["dkin"];
            mudtSYOHN[0].mdecDKINS = (decimal)r["dkins"];
            mudtSYOHN[0].mdecUKIN = (decimal)r["ukin"];
            mudtSYOHN[0].mdecUKINS = (decimal)r["ukins"];
            mudtSYOHN[0].mintDELDATE = (int)r["deldate"];
            return true;
        }

        /// <summary>Registers mudtSYOHN[0] in the item master (簡易登録); a deleted item of the code comes back with it.</summary>
        public bool fnc商品_ins()
        {
            Data d = mudtSYOHN[0];
            // On a conflict the existing row is overwritten with the same values and deldate is
            // reset to 0; a plain insert leaves deldate to the table default. Both paths affect
            // one row, which is what the comparison with 1 tests.
            return 1 == mobjDB.pfcExecute("INSERT INTO syohn (kaisya, tenpo, cd, nm, bumon, siire, itak, sirtax, dkin, dkins, ukin, ukins) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11) ON CONFLICT (kaisya, tenpo, cd) DO UPDATE SET nm = @p3, " +
                "bumon = @p4, siire = @p5, itak = @p6, sirtax = @p7, dkin = @p8, dkins = @p9, ukin = @p10, ukins = @p11, deldate = 0", d.mintKAISYA, d.mintTENPO, d.mlngCD, d.mstrNM,
                d.mintBUMON, d.mintSIIRE, d.mintITAK, d.mintSIRTAX, d.mdecDKIN, d.mdecDKINS, d.mdecUKIN, d.mdecUKINS);
        }
    }
}
