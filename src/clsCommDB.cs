/*
 * Wraps the one PostgreSQL connection that every query of the program runs on; the constructor
 * opens it. Each helper builds its command through fncCommand, which binds the values by position
 * as p0, p1 and so on. Between pfcBeginTrans and pfcEndTrans, mtrn is set and every command joins
 * that transaction. The slip counter is advanced by a single upsert, so the read and the increment
 * happen in one statement.
 */
using System;
using System.Data;
using Npgsql;

namespace clsCommDB
{
    /// <summary>
    /// The common database class behind modMT0302.gobjCommDB: one PostgreSQL connection, queries
    /// with their values as parameters @p0, @p1, ... in the given order, and the slip number counter.
    /// </summary>
    public class mclsCommDB
    {
        public NpgsqlConnection mcon;
        public NpgsqlTransaction mtrn;
        public int mintKaisya;
        public int mintSirtzSEQ_999;

        public mclsCommDB(string strConnect, int intKaisya)
        {
            mintKaisya = intKaisya;
            mcon = new NpgsqlConnection(strConnect);
            mcon.Open();
        }

        private NpgsqlCommand fncCommand(string strSQL, object[] objPrm)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, mcon, mtrn);
            for (int i = 0; i < objPrm.Length; i++)
                cmd.Parameters.AddWithValue("p" + i.ToString(), objPrm[i] ?? DBNull.Value);
            return cmd;
        }

        public DataTable pfcGetTable(string strSQL, params object[] objPrm)
        {
            DataTable dtb = new DataTable();
            using (NpgsqlCommand cmd = fncCommand(strSQL, objPrm))
            using (NpgsqlDataReader rdr = cmd.ExecuteReader())
                dtb.Load(rdr);
            return dtb;
        }

        public object pfcGetValue(string strSQL, params object[] objPrm)
        {
            using (NpgsqlCommand cmd = fncCommand(strSQL, objPrm))
                return cmd.ExecuteScalar();
        }

        public int pfcExecute(string strSQL, params object[] objPrm)
        {
            using (NpgsqlCommand cmd = fncCommand(strSQL, objPrm))
                return cmd.ExecuteNonQuery();
        }

        public void pfcBeginTrans() { mtrn = mcon.BeginTransaction(); }

        public void pfcEndTrans(bool blnCommit)
        {
            if (blnCommit) mtrn.Commit(); else mtrn.Rollback();
            // Clearing mtrn makes later commands run outside any transaction until the next
            // pfcBeginTrans.
            mtrn = null;
        }

        /// <summary>Takes the next slip number (1 to 999999, then 1 again) into mintSirtzSEQ_999.</summary>
        public void pfcGetSirtzSEQ_999()
        {
            mintSirtzSEQ_999 = Convert.ToInt32(pfcGetValue(
                "INSERT INTO sirtz_seq (kaisya, seq) VALUES (@p0, 1) ON CONFLICT (kaisya) DO UPDATE SET seq = " +
                "CASE WHEN sirtz_seq.seq >= 999999 THEN 1 ELSE sirtz_seq.seq + 1 END RETURNING seq", mintKaisya));
        }
    }
}
