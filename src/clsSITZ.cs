/*
 * Counts, reads, deletes and writes one purchase slip: a header row in sitz_t and line rows in
 * sitz_m, all addressed by mudtKey plus the company given at construction. fncKey builds the
 * shared parameter list so that p0 to p6 are always the key and the processing date, and any extra
 * values follow from p7; every SQL text here relies on that order. Reading goes count, then
 * processing date, then header and lines. Writing can first delete the stored slip, then inserts
 * the header and both line sets.
 */
using System;
using System.Data;

namespace clsSITZ
{
    /// <summary>
    /// 仕入伝票: header (sitz_t) and lines (sitz_m) of the slip in mudtKey. Line arrays are 1-based;
    /// mudtMB holds the loose-item lines of set items.
    /// </summary>
    public class ClsSITZ
    {
        public struct Key
        {
            public int intKAISYA;
            public int intS_DATE;
            public int intTENPO;
            public int intKUBN;
            public int intSIIRE;
            public int intDDATE;
            public int intDENP;
            public int intCYOUAI;
        }

        public struct Data_T
        {
            public long lngTANTO;
            public int intITAK;
            public string strMEMO;
            public decimal decTKOSU, decTDKEI, decTDKEIS, decTDKEIN, decTUKEI, decTUKEIS, decTUKEIN;
            public decimal decTAXKIN, decSORYO, decNEBIKI;
            public decimal decSKEI, decTESURYO;
            public long lngTEGATA, lngZAN;
            public int intTEDATE;
            public decimal decSZEI_TAISYO_D, decSZEI_TAISYO_U, decUZEI_TAISYO_D, decUZEI_TAISYO_U, decHZEI_TAISYO_D, decHZEI_TAISYO_U;
        }

        public struct Data_M
        {
            public int intGYO, intBGYO, intMKUBN, intBUMON, intMAKER, intTAXKUBN, intITAK, intTOKUBAI, intHAHOU, intZKOSIN;
            public long lngJAN, lngTANTO;
            public int intERR, intchkDelete;
            public decimal decKOSU, decDKIN, decDKINS, decDKINN, decUKIN, decUKINS, decUKINN;
            public decimal decDKEI, decDKEIS, decDKEIN, decUKEI, decUKEIS, decUKEIN;
        }

        public Key mudtKey;
        public Data_T mudtT;
        public Data_M[] mudtM = new Data_M[1];
        public Data_M[] mudtMB = new Data_M[1];
        public int mintKaisya;
        public int mintM_Read_Max;
        private clsCommDB.mclsCommDB mobjDB;

        private const string C_KEY = "kaisya = @p0 AND tenpo = @p1 AND kubn = @p2 AND siire = @p3 AND ddate = @p4 AND denp = @p5";
        /// <summary>
        /// Lists the 13 quantity, price and amount columns in the same order as the last 13 values
        /// passed by subPutLines.
        /// </summary>
        private const string C_LINE = "kosu, dkin, dkins, dkinn, ukin, ukins, ukinn, dkei, dkeis, dkein, ukei, ukeis, ukein";

        public ClsSITZ(clsCommDB.mclsCommDB objDB, int intKaisya) { mobjDB = objDB; mintKaisya = intKaisya; }

        private object[] fncKey(params object[] objMore)
        {
            object[] obj = { mintKaisya, mudtKey.intTENPO, mudtKey.intKUBN, mudtKey.intSIIRE, mudtKey.intDDATE, mudtKey.intDENP, mudtKey.intS_DATE };
            // Two extra values, for example, give a 9-slot array: the seven key values first and
            // the extras at indexes 7 and 8, so they bind as p7 and p8.
            Array.Resize(ref obj, 7 + objMore.Length);
            objMore.CopyTo(obj, 7);
            return obj;
        }

        /// <summary>Counts the slips of the key on any processing date.</summary>
        public int FncSITZ_Check_SEQ_SDATE()
        {
            // The processing date is bound as p6 but not referenced in this SQL.
            return Convert.ToInt32(mobjDB.pfcGetValue("SELECT count(*) FROM sitz_t WHERE " + C_KEY, fncKey()));
        }

        /// <summary>Puts the processing date of the slip of the key into mudtKey.intS_DATE.</summary>
        public bool FncSITZ_SEQ_Get_SDATE()
        {
            // max() returns one row even when nothing matches, with a NULL value, so the DBNull
            // test is what detects a missing slip; when there are several processing dates the
            // latest wins.
            object obj = mobjDB.pfcGetValue("SELECT max(s_date) FROM sitz_t WHERE " + C_KEY, fncKey());
            if (obj == null || obj is DBNull) return false;
            mudtKey.intS_DATE = Convert.ToInt32(obj);
            return true;
        }

        /// <summary>Reads the header into mudtT and the lines into mudtM / mudtMB (1-based).</summary>
        public bool FncSITZ_DATA_Get()
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM sitz_t WHERE " + C_KEY + " AND s_date = @p6", fncKey());
            if (dtb.Rows.Count == 0) return false;
            DataRow r = dtb.Rows[0];
            // The billing partner goes from the header into the key, so a later FncSITZ_DATA_Put
            // writes it back unchanged.
            mudtKey.intCYOUAI = (int)r["cyouai"];
            mudtT = new Data_T
            {
                lngTANTO = (long)r["tanto"], intITAK = (int)r["itak"], strMEMO = (string)r["memo"],
                decTKOSU = (decimal)r["tkosu"], decTDKEI = (decimal)r["tdkei"], decTDKEIS = (decimal)r["tdkeis"], decTDKEIN = (decimal)r["tdkein"],
                decTUKEI = (decimal)r["tukei"], decTUKEIS = (decimal)r["tukeis"], decTUKEIN = (decimal)r["tukein"],
                decTAXKIN = (decimal)r["taxkin"], decSORYO = (decimal)r["soryo"], decNEBIKI = (decimal)r["nebiki"],
                decSKEI = (decimal)r["skei"], lngTEGATA = (long)r["tegata"], intTEDATE = (int)r["tedate"],
                decTESURYO = (decimal)r["tesuryo"], lngZAN = (long)r["zan"]
            };
            // bara 0 fills the ordinary lines and bara 1 the loose-item lines; mintM_Read_Max
            // counts only the ordinary ones.
            mudtM = fncLines(0);
            mudtMB = fncLines(1);
            mintM_Read_Max = mudtM.Length - 1;
            return true;
        }

        private Data_M[] fncLines(int intBara)
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM sitz_m WHERE " + C_KEY + " AND s_date = @p6 AND bara = @p7 ORDER BY gyo", fncKey(intBara));
            // Slot 0 stays empty so that rows map to indexes 1 to n; with no rows the array has
            // length 1 and the loop does not run.
            Data_M[] udt = new Data_M[dtb.Rows.Count + 1];
            for (int i = 1; i < udt.Length; i++)
            {
                DataRow r = dtb.Rows[i - 1];
                udt[i] = new Data_M
                {
                    intGYO = (int)r["gyo"], intBGYO = (int)r["bgyo"], intMKUBN = (int)r["mkubn"], lngJAN = (long)r["jan"],
                    intBUMON = (int)r["bumon"], intMAKER = (int)r["maker"], lngTANTO = (long)r["tanto"], intTAXKUBN = (int)r["taxkubn"],
                    intITAK = (int)r["itak"], intTOKUBAI = (int)r["tokubai"], intHAHOU = (int)r["hahou"], intZKOSIN = (int)r["zkosin"],
                    decKOSU = (decimal)r["kosu"], decDKIN = (decimal)r["dkin"], decDKINS = (decimal)r["dkins"], decDKINN = (decimal)r["dkinn"],
                    decUKIN = (decimal)r["ukin"], decUKINS = (decimal)r["ukins"], decUKINN = (decimal)r["ukinn"],
                    decDKEI = (decimal)r["dkei"], decDKEIS = (decimal)r["dkeis"], decDKEIN = (decimal)r["dkein"],
                    decUKEI = (decimal)r["ukei"], decUKEIS = (decimal)r["ukeis"], decUKEIN = (decimal)r["ukein"]
                };
            }
            return udt;
        }

        /// <summary>Deletes the slip of the key (header and lines); false when there was none.</summary>
        public bool FncSITZ_DATA_Del()
        {
            // Lines are deleted before the header, and only the header count decides the result.
            mobjDB.pfcExecute("DELETE FROM sitz_m WHERE " + C_KEY + " AND s_date = @p6", fncKey());
            return 0 < mobjDB.pfcExecute("DELETE FROM sitz_t WHERE " + C_KEY + " AND s_date = @p6", fncKey());
        }

        /// <summary>
        /// Writes mudtKey, mudtT, the lines of mudtM that are neither empty nor deleted, and mudtMB.
        /// With blnReplace the stored slip of the key is deleted first.
        /// </summary>
        public void FncSITZ_DATA_Put(bool blnReplace)
        {
            // When a transaction is open on the shared connection, the delete and the inserts
            // commit or roll back together.
            if (blnReplace) FncSITZ_DATA_Del();
            Data_T t = mudtT;
            // fncKey supplies p0 to p6 and the 19 header values bind as p7 to p25; a null memo is
            // stored as an empty string.
            mobjDB.pfcExecute("INSERT INTO sitz_t (kaisya, tenpo, kubn, siire, ddate, denp, s_date, cyouai, tanto, itak, memo, " +
                "tkosu, tdkei, tdkeis, tdkein, tukei, tukeis, tukein, taxkin, soryo, nebiki, skei, tegata, tedate, tesuryo, zan) VALUES " +
                "(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22, @p23, @p24, @p25)",
                fncKey(mudtKey.intCYOUAI, t.lngTANTO, t.intITAK, t.strMEMO ?? "", t.decTKOSU, t.decTDKEI, t.decTDKEIS, t.decTDKEIN,
                t.decTUKEI, t.decTUKEIS, t.decTUKEIN, t.decTAXKIN, t.decSORYO, t.decNEBIKI, t.decSKEI, t.lngTEGATA, t.intTEDATE, t.decTESURYO, t.lngZAN));
            subPutLines(mudtM, 0);
            subPutLines(mudtMB, 1);
        }

        private void subPutLines(Data_M[] udt, int intBara)
        {
            int intGYO = 0;
            for (int i = 1; udt != null && i < udt.Length; i++)
            {
                Data_M m = udt[i];
                // A line with neither an item code nor a department counts as empty; empty lines
                // and lines flagged for deletion are skipped without using up a number.
                if ((m.lngJAN == 0 && m.intBUMON == 0) || m.intchkDelete != 0) continue;
                intGYO++;
                // Every line is stored with the header's staff code (mudtT.lngTANTO), not its own
                // lngTANTO.
                mobjDB.pfcExecute("INSERT INTO sitz_m (kaisya, tenpo, kubn, siire, ddate, denp, s_date, bara, gyo, bgyo, mkubn, jan, bumon, maker, " +
                    "tanto, taxkubn, itak, tokubai, hahou, zkosin, " + C_LINE + ") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, " +
                    "@p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22, @p23, @p24, @p25, @p26, @p27, @p28, @p29, @p30, @p31, @p32)",
                    fncKey(intBara, intGYO, m.intBGYO, m.intMKUBN, m.lngJAN, m.intBUMON, m.intMAKER, mudtT.lngTANTO, m.intTAXKUBN, m.intITAK,
                    m.intTOKUBAI, m.intHAHOU, m.intZKOSIN, m.decKOSU, m.decDKIN, m.decDKINS, m.decDKINN, m.decUKIN, m.decUKINS, m.decUKINN,
                    m.decDKEI, m.decDKEIS, m.decDKEIN, m.decUKEI, m.decUKEIS, m.decUKEIN));
            }
        }
    }
}
