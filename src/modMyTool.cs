using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MT0302
{
    static class modMyTool
    {
        /// <summary>The number in a text such as "2026/12/14" (20261214) or "12,345"; 0 when there is none.</summary>
        public static int fncCheck_CInt(string strData)
        {
            return checked((int)fncCheck_CLng(strData));
        }

        public static long fncCheck_CLng(string strData)
        {
            string strWork = (strData ?? "").Replace("/", "").Replace(",", "").Trim();
            if (!Information.IsNumeric(strWork)) return 0;
            return Conversions.ToLong(Conversions.ToDecimal(strWork));
        }

        /// <summary>
        /// Checks an item code: digits only, and a JAN-8 or JAN-13 code must carry its check digit.
        /// Returns the number of digits, or -1 (with a message unless cancelling; none for a blank code).
        /// </summary>
        public static int fncCheckJAN_Tool(string strJAN, bool blnCancel)
        {
            string strMsg = "";
            strJAN = (strJAN ?? "").Trim();
            if (strJAN == "") return -1;
            if (strJAN.Length > 18 || !long.TryParse(strJAN, out long lngWork) || lngWork < 0)
                strMsg = "コードは数字で入力して下さい。";
            else if (strJAN.Length == 8 || strJAN.Length == 13)
            {
                int intSum = 0;
                for (int i = strJAN.Length - 2, intW = 3; i >= 0; i--, intW = 4 - intW)
                    intSum += (strJAN[i] - '0') * intW;
                if ((10 - intSum % 10) % 10 != strJAN[strJAN.Length - 1] - '0')
                    strMsg = "ＪＡＮコードのチェックデジットが違います。";
            }
            if (strMsg == "") return strJAN.Length;
            if (!blnCancel) MessageBox.Show(strMsg, "確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return -1;
        }

        /// <summary>Rounds to intKeta decimals: intMode 0 truncates, 1 rounds half up, 2 rounds up (away from zero).</summary>
        public static decimal fncRound(decimal decData, int intKeta, int intMode)
        {
            decimal decPow = (decimal)Math.Pow(10, intKeta);
            switch (intMode)
            {
                case 1: return Math.Round(decData, intKeta, MidpointRounding.AwayFromZero);
                case 2: return Math.Sign(decData) * Math.Ceiling(Math.Abs(decData) * decPow) / decPow;
                default: return Math.Truncate(decData * decPow) / decPow;
            }
        }

        /// <summary>The tax rate (%) of a department: the reduced rate for a reduced-rate department, else the standard rate.</summary>
        private static decimal fncGet税率(int intBUMON)
        {
            object objKeigen = modMT0302.gobjCommDB.pfcGetValue("SELECT keigen FROM bumon WHERE kaisya = @p0 AND cd = @p1", modMT0302.gintIni会社, intBUMON);
            return (objKeigen != null && Convert.ToInt32(objKeigen) == 1) ? modMT0302.gdecTAX軽減 : modMT0302.gdecTAX;
        }

        public static decimal fncGet税込額(decimal decKIN, int intRound, int intBUMON)
        {
            return fncRound(decKIN * (100 + fncGet税率(intBUMON)) / 100, 0, intRound);
        }

        public static decimal fncGet税抜額(decimal decKIN, int intRound, int intBUMON)
        {
            return fncRound(decKIN * 100 / (100 + fncGet税率(intBUMON)), 0, intRound);
        }
    }
}
