/*
 * Fetches one supplier row by the company and code that the caller sets in mudtSIIRE[0]. It copies
 * the name, the tax and ordering settings and the billing partner code into that same element, and
 * the result tells whether the row existed.
 */
using System;
using System.Data;

namespace clsSIIRE
{
    /// <summary>仕入先マスタ: the row of mudtSIIRE[0].mintKAISYA / mintCD.</summary>
    public class mclsSIIRE
    {
        public struct Data
        {
            public int mintKAISYA;
            public int mintCD;
            public string mstrNM;
            public int mintSOUGAKU;
            public int mintTAXKUBN;
            public int mintTAXCOMP;
            public int mintHAKUBN;
            public int mintHAHOU;
            public int mintCYOUAI;
        }

        public Data[] mudtSIIRE = new Data[1];
        private clsCommDB.mclsCommDB mobjDB;

        public mclsSIIRE(clsCommDB.mclsCommDB objDB) { mobjDB = objDB; }

        public bool fnc仕入先_get()
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM siire WHERE kaisya = @p0 AND cd = @p1",
                mudtSIIRE[0].mintKAISYA, mudtSIIRE[0].mintCD);
            // With no row the method returns before touching the element, so its fields keep their
            // earlier values and a caller must test the result rather than the name.
            if (dtb.Rows.Count == 0) return false;
            DataRow r = dtb.Rows[0];
            mudtSIIRE[0].mstrNM = (string)r["nm"];
            mudtSIIRE[0].mintSOUGAKU = (int)r["sougaku"];
            mudtSIIRE[0].mintTAXKUBN = (int)r["taxkubn"];
            mudtSIIRE[0].mintTAXCOMP = (int)r["taxcomp"];
            mudtSIIRE[0].mintHAKUBN = (int)r["hakubn"];
            mudtSIIRE[0].mintHAHOU = (int)r["hahou"];
            mudtSIIRE[0].mintCYOUAI = (int)r["cyouai"];
            return true;
        }
    }
}
