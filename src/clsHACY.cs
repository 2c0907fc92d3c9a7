using System;
using System.Data;

namespace clsHACY
{
    /// <summary>
    /// 発注伝票: the lines (hacy_m) of the order slip in mudtKey, 1-based in mudtM, and the write-back
    /// of what was received against them.
    /// </summary>
    public class ClsHACY
    {
        public struct Key
        {
            public int intKAISYA;
            public int intS_DATE;
            public int intTENPO;
            public int intKUBN;
            public int intSIIRE;
            public int intDENP;
        }

        public struct Data_M
        {
            public int intS_DATE, intSIIRE, intGYO, intBUMON, intMAKER, intHAHOU, intITAK, intTAXKUBN, intNDATE;
            public long lngJAN, lngTANTO;
            public decimal decKOSU, decDKIN, decDKINS, decUKIN, decUKINS;
            public string strMEMO1;
            public int intSIDATE, intSIDENP, intchkDelete;
            public decimal decSIKOSU;
        }

        public Key mudtKey;
        public Data_M[] mudtM = new Data_M[1];
        public int mintKaisya;
        public int mintM_Read_Max;
        private clsCommDB.mclsCommDB mobjDB;

        public ClsHACY(clsCommDB.mclsCommDB objDB, int intKaisya) { mobjDB = objDB; mintKaisya = intKaisya; }

        /// <summary>
        /// Reads every line of the order slip of mudtKey (an order date or supplier of 0 matches any)
        /// into mudtM; the date and supplier of line 1 go into mudtKey. intMode 0 is the only mode.
        /// </summary>
        public bool FncHACYU_DATA_Get(int intMode)
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM hacy_m WHERE kaisya = @p0 AND tenpo = @p1 AND kubn = @p2 AND denp = @p3 " +
                "AND (@p4 = 0 OR s_date = @p4) AND (@p5 = 0 OR siire = @p5) ORDER BY s_date, siire, gyo",
                mintKaisya, mudtKey.intTENPO, mudtKey.intKUBN, mudtKey.intDENP, mudtKey.intS_DATE, mudtKey.intSIIRE);
            mintM_Read_Max = dtb.Rows.Count;
            mudtM = new Data_M[mintM_Read_Max + 1];
            for (int i = 1; i <= mintM_Read_Max; i++)
            {
                DataRow r = dtb.Rows[i - 1];
                mudtM[i] = new Data_M
                {
                    intS_DATE = (int)r["s_date"], intSIIRE = (int)r["siire"], intGYO = (int)r["gyo"], lngJAN = (long)r["jan"],
                    intBUMON = (int)r["bumon"], intMAKER = (int)r["maker"], lngTANTO = (long)r["tanto"], intHAHOU = (int)r["hahou"],
                    intITAK = (int)r["itak"], intTAXKUBN = (int)r["taxkubn"], decKOSU = (decimal)r["kosu"],
                    decDKIN = (decimal)r["dkin"], decDKINS = (decimal)r["dkins"], decUKIN = (decimal)r["ukin"], decUKINS = (decimal)r["ukins"],
                    intNDATE = (int)r["ndate"], strMEMO1 = (string)r["memo1"], intSIDATE = (int)r["sidate"],
                    decSIKOSU = (decimal)r["sikosu"], intSIDENP = (int)r["sidenp"], intchkDelete = (int)r["chk_delete"]
                };
            }
            if (0 < mintM_Read_Max)
            {
                mudtKey.intS_DATE = mudtM[1].intS_DATE;
                mudtKey.intSIIRE = mudtM[1].intSIIRE;
            }
            return true;
        }

        /// <summary>Writes the received date, quantity, slip number, staff and delete flag of mudtM back to the order lines.</summary>
        public void FncHACYU_SIIRE_Upd()
        {
            for (int i = 1; i <= mintM_Read_Max; i++)
            {
                Data_M m = mudtM[i];
                mobjDB.pfcExecute("UPDATE hacy_m SET sidate = @p0, sikosu = @p1, sidenp = @p2, tanto = @p3, chk_delete = @p4 " +
                    "WHERE kaisya = @p5 AND s_date = @p6 AND tenpo = @p7 AND kubn = @p8 AND siire = @p9 AND denp = @p10 AND gyo = @p11",
                    m.intSIDATE, m.decSIKOSU, m.intSIDENP, m.lngTANTO, m.intchkDelete,
                    mintKaisya, m.intS_DATE, mudtKey.intTENPO, mudtKey.intKUBN, m.intSIIRE, mudtKey.intDENP, m.intGYO);
            }
        }
    }
}
