/*
 * Looks up one department by the company and code that a caller first writes into mudtBUMON[0],
 * and copies the name and two setting fields from the row into that same element.
 */
using System;
using System.Data;

namespace clsBUMON
{
    /// <summary>部門マスタ: the row of mudtBUMON[0].mintKAISYA / mintCD.</summary>
    public class mclsBUMON
    {
        public struct Data
        {
            public int mintKAISYA;
            public int mintCD;
            public string mstrNM;
            public int mintIKUBN;
            public int mintSIRTAX;
        }

        public Data[] mudtBUMON = new Data[1];
        private clsCommDB.mclsCommDB mobjDB;

        public mclsBUMON(clsCommDB.mclsCommDB objDB) { mobjDB = objDB; }

        public bool fnc部門_get()
        {
            DataTable dtb = mobjDB.pfcGetTable("SELECT * FROM bumon WHERE kaisya = @p0 AND cd = @p1",
                mudtBUMON[0].mintKAISYA, mudtBUMON[0].mintCD);
            // When there is no row the element is left untouched, so its earlier values stay.
            if (dtb.Rows.Count == 0) return false;
            mudtBUMON[0].mstrNM = (string)dtb.Rows[0]["nm"];
            mudtBUMON[0].mintIKUBN = (int)dtb.Rows[0]["ikubn"];
            mudtBUMON[0].mintSIRTAX = (int)dtb.Rows[0]["sirtax"];
            return true;
        }
    }
}
