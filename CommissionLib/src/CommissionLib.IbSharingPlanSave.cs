/*
 * Stores and loads multi-level IB sharing plans in the tbl_IBSharing_Lvl table through the class's
 * shared oConnection. The save path first counts the rows already stored for a sharing ID. It then
 * opens a transaction, deletes those rows and inserts one row per plan entry and level, packing up
 * to ten commission triples per level into the text columns Leve1 to Leve10 as
 * "Comm,Val_User,Val_Business". The load path selects the rows for one SharingID, or every row
 * when the ID is not positive, and passes each non-empty Leve column to ParseCommissionLevel. Both
 * methods call InitializeDB when the connection is not open, catch exceptions, log them through
 * oLogMsg and return their result object.
 */
using System;
using CoreLib = LoggerNxLib.LoggerNxLib;
using System.Data.SqlClient;
using System.Data;
using StructCRMLib;
using StructNxLib;
using System.Collections.Generic;
using MailerNxLib;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// Saves a sharing plan by replacing every stored row for oSharing.CommShareId with one row
        /// per level and per entry of lstShare. The delete and the inserts run as separate commands
        /// in one transaction, so a failure part-way rolls back the earlier statements.
        /// </summary>
        public Ret_BOOL ADD_IBNx_SHARING_PLAN(IBNx_SHARING_PLAN_ADD oSharingAdd)
        {
            // Created before the try so that the catch block and the final return both reach the
            // same object.
            Ret_BOOL oRes = new Ret_BOOL();
            // Declared outside the try so the catch can roll back. It stays null when the failure
            // comes before BeginTransaction, and then no rollback is attempted.
            SqlTransaction oTrans = null;

            try
            {
                // Result stays false only if nothing was deleted or inserted. Any delete or insert
                // sets it to true, and an exception after that point resets it to false.
                oRes.Result = false;
                // A null request returns Result false without touching the database.
                if (oSharingAdd == null)
                    return oRes;

                // The reader, the delete and the inserts below all need an open connection.
                // InitializeDB is called only when the shared connection reports a state other
                // than Open.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                // Holds the number of rows already stored for this CommShareId. Its only use is to
                // decide whether the delete runs.
                int count = 0;
                // This count runs before the transaction begins and uses nolock, so it is not part
                // of the transaction and reads without taking shared locks.
                string sql = "select count(*) from tbl_IBSharing_Lvl with (nolock)  where [SharingID] =@CommShare ";
                // This command gets no Transaction because oTrans does not exist yet.
                using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                {
                    // If oSharing is null, this line throws before any transaction exists, so the
                    // catch returns Result false and skips the rollback.
                    cmd.Parameters.Add("@CommShare", oSharingAdd.oSharing.CommShareId);

                    // The reader is disposed at the end of this using block. It must be closed
                    // before BeginTransaction and the later commands, because a SqlConnection
                    // allows only one open reader at a time unless MARS is enabled.
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {

                        // COUNT(*) without GROUP BY returns exactly one row, so Read succeeds here
                        // and only the null guard below can leave count at 0.
                        if (rdr.Read())
                        {

                            if (!rdr.IsDBNull(0))
                                count = Convert.ToInt32(rdr.GetValue(0));


                        }
                    }
                }

                // Every command after this point must have its Transaction set to oTrans.
                // SqlClient rejects a command on a connection with a pending local transaction
                // unless the command is enlisted in it.
                oTrans = oConnection.BeginTransaction();
                // When no rows exist, the delete is skipped and Result stays false until an insert
                // succeeds.
                if (count > 0)
                {
                    // Removes every level row for this sharing ID, so the save is a full replace
                    // rather than a merge with the stored rows.
                    string sql1 = " DELETE FROM tbl_IBSharing_Lvl  where [SharingID] =@CommShare ";
                    using (SqlCommand cmd = new SqlCommand(sql1, oConnection))
                    {
                        // Without this line, ExecuteNonQuery throws because oTrans is pending on
                        // the connection.
                        cmd.Transaction = oTrans;
                        // Uses the same CommShareId as the count and the later inserts, so all
                        // three statements address the same set of rows.
                        cmd.Parameters.Add("@CommShare", oSharingAdd.oSharing.CommShareId);

                        cmd.ExecuteNonQuery();
                        // A delete followed by no inserts still commits and reports success with
                        // the delete message. This happens when lstShare is null, lstShare is
                        // empty, or Level is below 1.
                        oRes.Result = true;
                        oRes.MSG_USER = "Commisison Deleted successfully ";
                    }

                }


                // A null lstShare means there is nothing to insert, but the delete is still
                // committed.
                if (oSharingAdd.lstShare != null)
                {
                    // Example: a lstShare with 3 entries and an oSharing.Level of 2 gives 3 × 2 =
                    // 6 inserts. They are ordered entry by entry, with level 1 then level 2 for
                    // each entry.
                    for (int i = 0; i < oSharingAdd.lstShare.Count; i++)
                    {
                        // j runs from 1 to oSharing.Level and is stored as LevelIndex. Only j
                        // values 1 to 10 match a branch below, so a higher Level inserts rows
                        // whose ten columns are all empty strings.
                        for (int j = 1; j <= oSharingAdd.oSharing.Level; j++)
                        {
                            // The ten column values start empty for every row. A column stays
                            // empty when the level's list has fewer entries than that column's
                            // position.
                            string LVL1 = "";
                            string LVL2 = "";
                            string LVL3 = "";
                            string LVL4 = "";
                            string LVL5 = "";
                            string LVL6 = "";
                            string LVL7 = "";
                            string LVL8 = "";
                            string LVL9 = "";
                            string LVL10 = "";


                            // The same plan entry is read once per level. Each level reads its own
                            // list: lstCommission1 when j is 1, up to lstCommission10 when j is
                            // 10.
                            IBNx_SHARING_PLAN_INFO oPlan = oSharingAdd.lstShare[i];

                            // Each row carries the sharing ID, the level index j, the plan-wide
                            // source and ten packed commission strings for columns Leve1 to
                            // Leve10.
                            string sql2 = "Insert into tbl_IBSharing_Lvl ([SharingID], [LevelIndex],[SharingSource], [Leve1], [Leve2], [Leve3], [Leve4], [Leve5], [Leve6], [Leve7], [Leve8], [Leve9], [Leve10])";
                            sql2 += " values (@CommShare,@Level,@Source,@Level1,@Level2,@Level3,@Level4,@Level5,@Level6,@Level7,@Level8,@Level9,@Level10)";
                            // A new command is built for every row, so each row gets a fresh
                            // parameter set and no parameter names clash with the previous row's.
                            using (SqlCommand cmd = new SqlCommand(sql2, oConnection))
                            {
                                // Required for the same reason as on the delete. Without it this
                                // insert throws and the whole save rolls back.
                                cmd.Transaction = oTrans;
                                // Only the branch whose number equals j runs. The list it reads
                                // must not be null; otherwise the NullReferenceException rolls
                                // back everything saved so far.
                                if (j == 1)
                                {
                                    // Entry k of the list goes to column Leve(k+1) as
                                    // "Comm,Val_User,Val_Business", and each part is formatted
                                    // with ToString. Example: entries whose parts print as 5, 2, 3
                                    // and 4, 1, 3 set LVL1 to "5,2,3" and LVL2 to "4,1,3", and
                                    // LVL3 to LVL10 stay empty.
                                    for (int k = 0; k < oPlan.lstCommission1.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission1[k];

                                        // Each LVL variable is still empty here, so += acts as
                                        // plain assignment. Each k matches exactly one of the ten
                                        // branches.
                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        // Index 9 is the last position that is stored. A list with
                                        // 11 entries loses its 11th entry because no branch
                                        // matches k = 10.
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();


                                    }
                                }

                                // Same packing as level 1, but it reads lstCommission2.
                                if (j == 2)
                                {
                                    for (int k = 0; k < oPlan.lstCommission2.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission2[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();


                                    }
                                }

                                // Same packing, reading lstCommission3 for the third level row.
                                if (j == 3)
                                {
                                    for (int k = 0; k < oPlan.lstCommission3.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission3[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();


                                    }
                                }

                                // Same packing, reading lstCommission4.
                                if (j == 4)
                                {
                                    for (int k = 0; k < oPlan.lstCommission4.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission4[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();

                                    }
                                }

                                // Same packing, reading lstCommission5.
                                if (j == 5)
                                {
                                    for (int k = 0; k < oPlan.lstCommission5.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission5[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                    }
                                }
                                // Same packing, reading lstCommission6.
                                if (j == 6)
                                {
                                    for (int k = 0; k < oPlan.lstCommission6.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission6[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();

                                    }
                                }
                                // Same packing, reading lstCommission7.
                                if (j == 7)
                                {
                                    for (int k = 0; k < oPlan.lstCommission7.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission7[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                    }
                                }

                                // Same packing, reading lstCommission8.
                                if (j == 8)
                                {
                                    for (int k = 0; k < oPlan.lstCommission8.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission8[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                    }
                                }

                                // Same packing, reading lstCommission9.
                                if (j == 9)
                                {
                                    for (int k = 0; k < oPlan.lstCommission9.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission9[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                    }
                                }
                                // Level 10 is the last level with a list. Any j above 10 falls
                                // through every branch.
                                if (j == 10)
                                {
                                    for (int k = 0; k < oPlan.lstCommission10.Count; k++)
                                    {
                                        IBNx_LVL_COMM_INFO oComm = oPlan.lstCommission10[k];

                                        if (k == 0)
                                            LVL1 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 1)
                                            LVL2 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 2)
                                            LVL3 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 3)
                                            LVL4 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 4)
                                            LVL5 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 5)
                                            LVL6 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 6)
                                            LVL7 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 7)
                                            LVL8 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 8)
                                            LVL9 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                        if (k == 9)
                                            LVL10 += oComm.Comm.ToString() + "," + oComm.Val_User.ToString() + "," + oComm.Val_Business.ToString();
                                    }
                                }


                                // Each parameter takes its SQL type from the .NET value. The ten
                                // level strings are never null, so an unused column stores an
                                // empty string rather than NULL.
                                cmd.Parameters.Add("@CommShare", oSharingAdd.oSharing.CommShareId);
                                // j, the level index from 1 to oSharing.Level, is stored as
                                // LevelIndex.
                                cmd.Parameters.Add("@Level", j);
                                // Source is taken from oSharing, so every row of one save gets the
                                // same value. The load path reads it back as an int and casts it
                                // to IBNx_COMMISSION_SOURCE_TYPE.
                                cmd.Parameters.Add("@Source", oSharingAdd.oSharing.Source);
                                cmd.Parameters.Add("@Level1", LVL1);
                                cmd.Parameters.Add("@Level2", LVL2);
                                cmd.Parameters.Add("@Level3", LVL3);
                                cmd.Parameters.Add("@Level4", LVL4);
                                cmd.Parameters.Add("@Level5", LVL5);
                                cmd.Parameters.Add("@Level6", LVL6);
                                cmd.Parameters.Add("@Level7", LVL7);
                                cmd.Parameters.Add("@Level8", LVL8);
                                cmd.Parameters.Add("@Level9", LVL9);
                                cmd.Parameters.Add("@Level10", LVL10);


                                // All rows are committed together. If a later row fails, the rows
                                // already inserted and the earlier delete are rolled back.
                                cmd.ExecuteNonQuery();
                                // Set after each successful insert. If a later insert throws, the
                                // catch resets it to false.
                                oRes.Result = true;
                                // Overwrites the delete message, so a save that both deletes and
                                // inserts reports this text.
                                oRes.MSG_USER = "Sharing Plan Added Successfully";


                            }
                        }
                    }


                }



                // The commit runs once, after the delete and all the inserts. When nothing was
                // deleted or inserted, it commits an empty transaction and Result stays false.
                oTrans.Commit();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The caller has to check Result, which is
                // false whenever the save did not complete.
                oRes.Result = false;
                // Replaces any earlier success message, since the delete or some inserts may
                // already have run before the exception.
                oRes.MSG_USER = "Sharing Plan not saved";
                // Only ex.Message is logged, prefixed with the method name; the stack trace is not
                // recorded.
                oLogMsg.logMsg("ADD_IBNx_SHARING_PLAN(): " + ex.Message, LogItemSeverity.Error);
                // oTrans is null when the failure came before BeginTransaction, for example in the
                // count query or from a null oSharing.
                if (oTrans != null)
                {
                    // A failing rollback is caught and logged on its own, so it cannot escape the
                    // method or replace the original error in the log.
                    try { oTrans.Rollback(); }
                    catch (Exception exRb) { oLogMsg.logMsg("ADD_IBNx_SHARING_PLAN(): " + exRb.Message, LogItemSeverity.Error); }
                }


            }
            // On an exception, the result object is returned with Result false.
            return oRes;

        }

        /// <summary>
        /// Loads sharing plan rows. The rows are filtered by the SharingID taken from
        /// oParam.Reserve1 when it is positive; otherwise every row of the table is returned. Each
        /// row becomes one IBNx_SHARING_PLAN_INFO in lstShare, and errors are logged and the partly
        /// filled result is returned.
        /// </summary>
        public IBNx_SHARING_PLAN_GET GET_IBNx_SHARING_PLAN(TRX_IN_PARAM oParam)
        {
            // A null oParam returns this object with oSharing and lstShare as the constructor
            // leaves them. Every other call replaces both before querying.
            IBNx_SHARING_PLAN_GET oRes = new IBNx_SHARING_PLAN_GET();

            try
            {
                if (oParam == null)
                    return oRes;
                // Both are replaced before any database work, so a caller that passed a non-null
                // oParam gets a non-null oSharing and lstShare even when the query fails.
                oRes.oSharing = new IBNx_SHARING_PLAN_GET_SH();
                oRes.lstShare = new List<IBNx_SHARING_PLAN_INFO>();

                // The reader below needs an open connection. InitializeDB is called only when the
                // shared connection is not Open.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                // Reserve1 goes through Convert.ToInt32. A value that does not convert throws, the
                // exception is logged, and lstShare stays empty. A result of 0 or less drops the
                // WHERE clause.
                int id = Convert.ToInt32(oParam.Reserve1);
                string sql = "Select [CommShareId], [SharingID], [LevelIndex], [SharingSource], [Leve1], [Leve2], [Leve3], [Leve4], [Leve5], [Leve6], [Leve7], [Leve8], [Leve9], [Leve10] from tbl_IBSharing_Lvl ";
                // nolock reads without shared locks, so rows from a save whose transaction is
                // still open can appear in the result.
                sql = sql + " with (nolock) ";
                // Example: a Reserve1 of 12 adds WHERE [SharingID] = @SharingID with the value 12,
                // while a Reserve1 of 0 selects the whole table.
                if (id > 0)
                    sql = sql + " where [SharingID] = @SharingID";

                using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                {
                    // The parameter is added only when the WHERE clause names it, matching the
                    // condition above.
                    if (id > 0)
                        cmd.Parameters.Add("@SharingID", id);

                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        // No ORDER BY is used, so items reach lstShare in whatever order the
                        // server returns the rows.
                        while (rdr.Read())
                        {
                            // Column 0 is CommShareId. A row where it is NULL is skipped and adds
                            // nothing to lstShare.
                            if (!rdr.IsDBNull(0))
                            {
                                IBNx_SHARING_PLAN_INFO oItem = new IBNx_SHARING_PLAN_INFO();

                                // The item's SharingID gets the CommShareId column, while the
                                // table's SharingID column goes to oRes.oSharing.CommShare below.
                                oItem.SharingID = Convert.ToInt32(rdr["CommShareId"]);
                                // LevelIndex is the j value written by the save path.
                                oItem.Level = Convert.ToInt32(rdr["LevelIndex"]);
                                oItem.Source = (IBNx_COMMISSION_SOURCE_TYPE)Convert.ToInt32(rdr["SharingSource"]);
                                // lstCommission1 gets a fresh list before the loop, so it exists
                                // even when Leve1 is empty. lstCommission2 to lstCommission10 are
                                // created below only if they are still null when their column has
                                // text.
                                oItem.lstCommission1 = new List<IBNx_LVL_COMM_INFO>();
                                // Overwritten by every row, so it ends up holding the SharingID of
                                // the last row read. With a positive id, all the rows share that
                                // value.
                                oRes.oSharing.CommShare = Convert.ToString(rdr["SharingID"]);
                                // Each column Leve{n} of the row feeds list lstCommission{n}, so
                                // one row adds at most one entry to each of the ten lists.
                                for (int level = 1; level <= 10; level++)
                                {
                                    // A NULL column reads as DBNull, whose ToString is the empty
                                    // string, so the check below skips NULL and empty columns
                                    // alike.
                                    string levelVal = rdr[string.Format("Leve{0}", level)].ToString();

                                    if(!string.IsNullOrEmpty(levelVal))
                                    {
                                        // level is always between 1 and 10 here, so exactly one
                                        // case runs and no default is needed.
                                        switch (level)
                                        {
                                            
                                            case 1:
                                                if (oItem.lstCommission1 == null)
                                                    oItem.lstCommission1 = new List<IBNx_LVL_COMM_INFO>();
                                                // ParseCommissionLevel receives the packed column
                                                // text as written by the save path, and its return
                                                // value is appended to the list.
                                                oItem.lstCommission1.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 2:
                                                if (oItem.lstCommission2 == null)
                                                    oItem.lstCommission2 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission2.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 3:
                                                if (oItem.lstCommission3 == null)
                                                    oItem.lstCommission3 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission3.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 4:
                                                if (oItem.lstCommission4 == null)
                                                    oItem.lstCommission4 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission4.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 5:
                                                if (oItem.lstCommission5 == null)
                                                    oItem.lstCommission5 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission5.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 6:
                                                if (oItem.lstCommission6 == null)
                                                    oItem.lstCommission6 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission6.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 7:
                                                if (oItem.lstCommission7 == null)
                                                    oItem.lstCommission7 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission7.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 8:
                                                if (oItem.lstCommission8 == null)
                                                    oItem.lstCommission8 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission8.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 9:
                                                if (oItem.lstCommission9 == null)
                                                    oItem.lstCommission9 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission9.Add(ParseCommissionLevel(levelVal));
                                                break;
                                            case 10:
                                                if (oItem.lstCommission10 == null)
                                                    oItem.lstCommission10 = new List<IBNx_LVL_COMM_INFO>();
                                                oItem.lstCommission10.Add(ParseCommissionLevel(levelVal));
                                                break;
                                          
                                        }
                                    }

                                }
                             
                                // The item is added only after all ten columns are read. An
                                // exception in the middle of a row loses that item but keeps the
                                // items added before it.
                                oRes.lstShare.Add(oItem);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged. The caller still gets oRes, which may be empty or
                // partly filled.
                oLogMsg.logMsg("GET_IBNx_SHARING_PLAN: " + ex.Message, LogItemSeverity.Error);
            }
            // The same object is returned on every path, so the result is never null.
            return oRes;
        }





    }


}
