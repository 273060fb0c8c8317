/*
 * Reads wallet balance snapshots and ledger rows from SQL Server through the shared oConnection,
 * and rebuilds running Balance and Pending totals row by row. Each method reopens the connection
 * through InitializeDB when it is not open, then runs its queries one after another, closing each
 * reader before the next command starts. GET_USER_LEDGER builds one account's page of ledger rows
 * and does not return it: it posts the rows to a remote endpoint through GET_USER_LEDGERCallback
 * and returns only that call's status text. GET_ADM_LEDGER does the same kind of work per currency
 * across accounts and returns the result, GET_WLT_ACCOUNT_SNAP reads the snapshots around a time
 * window, and GET_ADM_MINI_STATE_BY_TAG lists recent rows for the accounts cached under a tag.
 * Every method catches and logs its own exceptions, so a failed query leaves whatever was filled
 * in so far.
 */
using STRUCT_MASTER;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Finds the opening balance in the last snapshot strictly before Field2 and the closing
        /// balance in the first snapshot at or after Field3, both for the account in Field1. Fields
        /// with no matching snapshot, or with a NULL Balance, stay as the constructor set them.
        /// </summary>
        public CMT_WLT_ACCOUNT_SNAP GET_WLT_ACCOUNT_SNAP(CMT_WLT_PARAM oParam)
        {
            CMT_WLT_ACCOUNT_SNAP oResponse = new CMT_WLT_ACCOUNT_SNAP();
            try
            {

                // A null parameter returns an empty snapshot object rather than throwing.
                if (oParam == null)
                    return oResponse;

                // The connection is shared by all methods here, so it is reopened lazily before
                // the first query.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // Convert.ToDateTime throws on text it cannot parse; the catch below then logs it
                // and returns the still-empty response.
                string sAccount                 = oParam.Field1;
                DateTime dtOpen                 = Convert.ToDateTime(oParam.Field2);
                DateTime dtClose                = Convert.ToDateTime(oParam.Field3);

                // Descending order with TOP 1 picks the newest snapshot earlier than the open
                // time. The Pending column is selected but only Balance is read.
                string sSql = "select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] < @dtTime ";
                sSql += " and [Account] = @Account ";
                sSql += " order by [Timestamp] desc ";

                using (SqlCommand cmd = new SqlCommand(sSql, oConnection))
                {
                    // Only the two parameters used in the text are added; SqlCommand binds them by
                    // name.
                    cmd.Parameters.Add("@dtTime", dtOpen);
                    cmd.Parameters.Add("@Account", sAccount);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oResponse.Bal_Open = Convert.ToDouble(   reader.GetValue(0));
                        }
                    }
                }


                // Ascending order with >= picks the oldest snapshot taken at or after the close
                // time, so a snapshot stamped exactly at that time counts as the close.
                string sSql_Close = "select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] >= @dtTime ";
                sSql_Close += " and [Account] = @Account ";
                sSql_Close += " order by [Timestamp] asc ";

                using (SqlCommand cmd = new SqlCommand(sSql_Close, oConnection))
                {
                    cmd.Parameters.Add("@dtTime", dtClose);
                    cmd.Parameters.Add("@Account", sAccount);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oResponse.Bal_Close = Convert.ToDouble(reader.GetValue(0));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers cannot tell a failed read from an
                // account with no snapshots.
                oLogMsg.logMsg("GET_WLT_ACCOUNT_SNAP " + ex.Message.ToString(), StructNxLib.LogItemSeverity.error);
            }

            return oResponse;
        }


        /// <summary>
        /// Builds a page of ledger rows for one LoginId and Account over whole days, with a running
        /// Balance and Pending on each row, then hands the result to GET_USER_LEDGERCallback and
        /// returns that method's status string. The ledger data itself leaves only in the POST
        /// body. The callback runs even when the database part fails, so a partly filled or empty
        /// ledger can still be posted.
        /// </summary>
        public async Task<string> GET_USER_LEDGER(CMT_FILTER_LEDGER oFilter)
        {

            // The list is created before the try block so the callback always receives a non-null
            // lstLedger.
            CMT_USER_LEDGER_ALL oLedgerAll = new CMT_USER_LEDGER_ALL();
            oLedgerAll.lstLedger = new List<CMT_USER_LEDGER>();

            try
            {

                // If oFilter is null the first read of oFilter below throws inside the try, gets
                // logged, and the callback is still called with the null filter.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                DateTime dtFrom                 = Convert.ToDateTime(oFilter.dtFrom);
                // Any time of day on the From date becomes 00:00:01 of that day; with the strict >
                // test below, rows stamped at 00:00:00 or 00:00:01 of that day fall outside the
                // range.
                dtFrom                          = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);


                DateTime dtTo                   = Convert.ToDateTime(oFilter.dtTo);
                // The To date is pushed to 23:59:59 of its day and compared with <=, so rows in
                // that last second are inside and later fractions of the second are not.
                dtTo                            = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                double Balance                  = 0;
                double Pendng                   = 0;

                // The opening figures come from the newest snapshot strictly before the adjusted
                // From time; with none, both start at zero.
                string sql_LastSnap = "select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] < @dtTime ";
                sql_LastSnap += " and [Account] = @Account ";
                sql_LastSnap += "order by [Timestamp] desc ";

                using (SqlCommand cmd = new SqlCommand(sql_LastSnap, oConnection))
                {
                    // The SQL text has no @LoginId, so this parameter has no effect on the
                    // snapshot lookup.
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtTime", dtFrom);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                Balance     = Convert.ToDouble(reader.GetValue(0));
                                Pendng      = Convert.ToDouble(reader.GetValue(1));
                            }

                        }
                    }
                }


                // Opening figures are stored before any ledger row is applied, so they describe
                // the account at the start of the range.
                oLedgerAll.OpenBalance          = Balance;
                oLedgerAll.OpenPending          = Pendng;


                // Count covers every row in the range whatever its Status, while the list below
                // keeps only Confirmed and Pending rows, so Count can be larger than the rows a
                // caller can page through.
                string sql_Count                = "Select count(*) from tbl_UserLedger with (nolock) where [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and [CreatedOn] <= @dtTo  ";

                using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                {
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oLedgerAll.Count = Convert.ToInt32(reader.GetValue(0));

                        }
                    }
                }


                // When the page starts after row 1, the rows before it must be applied first so
                // the running totals on the first shown row are correct.
                if (oFilter.Initial > 0)
                {
                    // Example: Initial 11 gives TOP 10, which reads rows 1 to 10; Initial 1 gives
                    // TOP 0, which reads nothing.
                    int Inital                  = oFilter.Initial - 1;

                    // This ordering must match the ROW_NUMBER ordering in the page query below, or
                    // the skipped rows and the shown rows would not line up.
                    string sql_CorrectBal       = "SELECT TOP " + Inital.ToString() + " [Status], [Amount], [Debit_Credit] from tbl_UserLedger with (nolock) where " +
                                                  " [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and ";

                    sql_CorrectBal              += " [CreatedOn] <= @dtTo order by [CreatedOn] asc, [LedgerId] asc ";

                    using (SqlCommand cmd = new SqlCommand(sql_CorrectBal, oConnection))
                    {
                        cmd.Parameters.Add("@LoginId",      oFilter.Profile);
                        cmd.Parameters.Add("@Account",      oFilter.Account);
                        cmd.Parameters.Add("@dtFrom",       dtFrom);
                        cmd.Parameters.Add("@dtTo",         dtTo);


                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {

                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    CMT_STATUS Status                   = (CMT_STATUS)Convert.ToInt32((reader.GetValue(0)));
                                    double amount                       = Convert.ToDouble(reader.GetValue(1));
                                    CMT_DEBIT_CREDIT Trans_type         = (CMT_DEBIT_CREDIT)Convert.ToInt32((reader.GetValue(2)));

                                    // Only Confirmed rows move Balance and only Pending rows move
                                    // Pending; other statuses are read and ignored, as they are in
                                    // the page loop below.
                                    if (Status == CMT_STATUS.Confirmed || Status == CMT_STATUS.Pending)
                                    {

                                        if (Trans_type == CMT_DEBIT_CREDIT.Debit)
                                        {
                                            if (Status == CMT_STATUS.Confirmed)
                                                Balance = Balance - amount;

                                            if (Status == CMT_STATUS.Pending)
                                                Pendng  = Pendng - amount;
                                        }


                                        if (Trans_type == CMT_DEBIT_CREDIT.Credit)
                                        {
                                            if (Status == CMT_STATUS.Confirmed)
                                                Balance = Balance + amount;

                                            if (Status == CMT_STATUS.Pending)
                                                Pendng  = Pendng + amount;

                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                // ROW_NUMBER numbers the filtered rows from 1 by CreatedOn and then LedgerId, so
                // rows with the same timestamp keep a stable order between calls.
                string sql_Select  = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [CreatedOn] asc, [LedgerId] asc) RowNr, [LedgerId], [Status], [Amount], [Fee], [Debit_Credit], [Reference], Remarks_Trans, [CreatedOn] from tbl_UserLedger " +
                                     " with (nolock) " +
                                     " where [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and [CreatedOn] <= @dtTo";

                // MaxCount is used as the last row number, not as a page size: Initial 11 and
                // MaxCount 20 return rows 11 to 20, and Initial 0 behaves like Initial 1.
                sql_Select += " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();

                using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                {
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Column 0 is RowNr, so the reader's column indexes are one higher
                            // than their place among the ledger fields.
                            if (!reader.IsDBNull(0))
                            {
                                CMT_USER_LEDGER oLedgerID       = new CMT_USER_LEDGER();
                                oLedgerID.LedgerId              = Convert.ToInt32(reader.GetValue(1));
                                oLedgerID.Status                = (CMT_STATUS)Convert.ToInt32(reader.GetValue(2));

                                // Rows with other statuses are skipped entirely and do not appear
                                // in the list.
                                if (oLedgerID.Status == CMT_STATUS.Confirmed ||  oLedgerID.Status == CMT_STATUS.Pending)
                                {
                                    oLedgerID.Amount                = Convert.ToDouble(reader.GetValue(3));
                                    oLedgerID.Fee                   = Convert.ToDouble(reader.GetValue(4));
                                    oLedgerID.Trans_type            = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(5));
                                    oLedgerID.Reference             = Convert.ToString(reader.GetValue(6));
                                    oLedgerID.Remarks_Trans         = Convert.ToString(reader.GetValue(7));

                                    // CreatedOn goes out as text in a fixed 24-hour format rather
                                    // than as a DateTime.
                                    DateTime dtCreatedOn            = Convert.ToDateTime(reader.GetValue(8));
                                    oLedgerID.CreatedOn             = dtCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");


                                    // Example: opening Balance 100, a Confirmed Debit of 30 and
                                    // then a Pending Credit of 5 give rows showing 70/0 and then
                                    // 70/5 for Balance/Pending.
                                    if (oLedgerID.Trans_type == CMT_DEBIT_CREDIT.Debit)
                                    {
                                        if (oLedgerID.Status == CMT_STATUS.Confirmed)
                                            Balance     = Balance - oLedgerID.Amount;

                                        if (oLedgerID.Status == CMT_STATUS.Pending)
                                            Pendng      = Pendng - oLedgerID.Amount;
                                    }


                                    if (oLedgerID.Trans_type == CMT_DEBIT_CREDIT.Credit)
                                    {
                                        if (oLedgerID.Status == CMT_STATUS.Confirmed)
                                            Balance     = Balance + oLedgerID.Amount;

                                        if (oLedgerID.Status == CMT_STATUS.Pending)
                                            Pendng      = Pendng + oLedgerID.Amount;

                                    }

                                    // Each row carries the totals after its own amount is applied,
                                    // so the last row shows the closing figures for the page.
                                    oLedgerID.Balance           = Balance;
                                    oLedgerID.Pending           = Pendng;

                                    oLedgerAll.lstLedger.Add(oLedgerID);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged under the method name, and execution falls through to the callback with
                // whatever has been filled in.
                oLogMsg.logMsg("GET_USER_LEDGER " + ex.Message.ToString(), StructNxLib.LogItemSeverity.error);
            }


            // The caller gets the callback status text, not the ledger.
            string response = await GET_USER_LEDGERCallback(oFilter, oLedgerAll);
            return response;
        }

        /// <summary>
        /// Posts the ledger as JSON and turns the outcome into a short status string; transport
        /// errors are logged and leave the default text in place.
        /// </summary>
        private async Task<string> GET_USER_LEDGERCallback(CMT_FILTER_LEDGER oFilter, CMT_USER_LEDGER_ALL oLedgerAll)
        {
            // Stays as this text when anything throws, including a null oFilter or a failed
            // connection.
            string Callback = "Default value";
            try
            {
                // Callback_URL is appended unencoded as the value of the acc query parameter after
                // the fixed path on URL_Fenrivel.
                string url              = URL_Fenrivel + "apiGatway/get_usr_legr?acc=" + oFilter.Callback_URL;

                // A new HttpClient is created and disposed on each call.
                using (HttpClient httpClient = new HttpClient())
                {
                    // Serializar el objeto a JSON
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(oLedgerAll);  

                    // Crear el contenido de la solicitud con los datos serializados
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    // Realizar la solicitud POST
                    HttpResponseMessage response = await httpClient.PostAsync(url, content);

                    // Verificar si la solicitud fue exitosa
                    if (response.IsSuccessStatusCode)
                    {
                        Callback = "Send data Callback successful"; 
                    }
                    else
                    {
                        // A non-success reply is reported with its status code and not logged;
                        // only exceptions reach the log.
                        Callback = string.Format("POST Callback failed. Status code: {0}", response.StatusCode); 
                    }
                }
            }
            catch (Exception ex)
            {
                // The log label names PostCallbackAsync, not this method.
                oLogMsg.logMsg("PostCallbackAsync: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.error);
            }
            return Callback;
        }


        /// <summary>
        /// Builds a paged admin ledger for one currency across every account linked to it in
        /// tbl_User_Account_Lmt, together with the row count, the sums of Amount for Debit_Credit 2
        /// and for Debit_Credit 1, running Balance and Pending on each row, and Closing. Queries
        /// run in a fixed order on the shared connection, and each one's reader is closed before
        /// the next starts. Errors are logged and the partly filled response is returned.
        /// </summary>
        public CMT_USER_LEDGER_ADM_ALL GET_ADM_LEDGER(WLT_FILTER_INFO oFilter)
        {

            CMT_USER_LEDGER_ADM_ALL oResponse = new CMT_USER_LEDGER_ADM_ALL();
            oResponse.lstLedgerADM = new List<CMT_USER_LEDGER_ADM>();

            try
            {

                // A null filter returns the empty response with its list already created.
                if (oFilter == null)
                    return oResponse;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // From and To are widened to 00:00:01 and 23:59:59 the same way as in
                // GET_USER_LEDGER, but the queries below use a strict < on the To time.
                DateTime dtFrom                 = Convert.ToDateTime(oFilter.dtFrom);
                dtFrom                          = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);


                DateTime dtTo                   = Convert.ToDateTime(oFilter.dtTo);
                dtTo                            = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                double Balance                  = 0;
                double Pendng                   = 0;

                // Reserve1 carries the currency code; null becomes an empty string, which then
                // only matches account rows whose Currency is empty.
                string sCurrency                = oFilter.Reserve1 ?? "";

                // Unlike the user ledger, the opening figures come from the earliest currency
                // snapshot strictly after the From time, sorted ascending.
                string sql_LastSnap = "select top 1 Balance, Pending from tbl_WLT_Adm_Snap_TM with (nolock) where [Timestamp] > @dtTime ";
                sql_LastSnap += " and [Currency] = @Currency";
                sql_LastSnap += " ORDER BY [Timestamp] asc";
                using (SqlCommand cmd = new SqlCommand(sql_LastSnap, oConnection))
                {
                    cmd.Parameters.Add("@dtTime", dtFrom);
                    cmd.Parameters.Add("@Currency", sCurrency);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                Balance = Convert.ToDouble(reader.GetValue(0));
                                Pendng = Convert.ToDouble(reader.GetValue(1));
                            }

                        }
                    }
                }


                // These stay zero when no snapshot follows the From time.
                oResponse.OpenBalance       = Balance;
                oResponse.OpenPending       = Pendng;


                // The comma join with the Account and Currency conditions keeps only ledger rows
                // whose account is linked to this currency; an account linked twice to the same
                // currency would be counted twice.
                string sql_Count            = "Select count(*) from tbl_UserLedger oLedger with(nolock), tbl_User_Account_Lmt oUsrLmt with (nolock) where ";
                sql_Count += " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo and oUsrLmt.Account = oLedger.Account and oUsrLmt.Currency = @Currency";
                using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Currency", sCurrency);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oResponse.Count = Convert.ToInt32(reader.GetValue(0));

                        }
                    }
                }

                // Sums Amount over every status for rows with Debit_Credit 2 and stores it in
                // Dept; SUM over no rows gives NULL, so Dept is left as constructed.
                string sql_Debit            = "Select SUM(oLedger.[Amount]) from tbl_UserLedger oLedger with (nolock), tbl_User_Account_Lmt oUsrLmt with (nolock) where ";
                sql_Debit += " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo and oUsrLmt.Account = oLedger.Account and oUsrLmt.Currency = @Currency";
                sql_Debit += " and oLedger.[Debit_Credit] = 2 ";
                using (SqlCommand cmd = new SqlCommand(sql_Debit, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Currency", sCurrency);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oResponse.Dept = Convert.ToDouble(reader.GetValue(0));

                        }
                    }
                }


                // The same sum for Debit_Credit 1 goes to WDraw.
                string sql_Credit           = "Select SUM(oLedger.[Amount]) from tbl_UserLedger oLedger with (nolock), tbl_User_Account_Lmt oUsrLmt with (nolock) where ";
                sql_Credit += " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo and oUsrLmt.Account = oLedger.Account and oUsrLmt.Currency = @Currency";
                sql_Credit += " and oLedger.[Debit_Credit] = 1 ";

                using (SqlCommand cmd = new SqlCommand(sql_Credit, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Currency", sCurrency);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oResponse.WDraw = Convert.ToDouble(reader.GetValue(0));

                        }
                    }
                }

                // Column indexes below follow this select list with RowNr at 0: 1 LedgerId through
                // 14 CreatedOn, then 17 First and 19 Email from tbl_Users.
                string sql_Select      = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oLedger.CreatedOn asc, oLedger.LedgerId asc) RowNr, oLedger.[LedgerId], oLedger.[LoginId], oLedger.[Account], oLedger.[Status], oLedger.[Source], " +
                                         " oLedger.[TransType], oLedger.[Amount], oLedger.[Fee], oLedger.[Debit_Credit], oLedger.[Reference],oLedger.[Remarks_Client], oLedger.[Remarks_Admin], " +
                                         "oLedger.[Remarks_Trans], oLedger.[CreatedOn], oLedger.[ScheduledOn],  " +
                                         " oLedger.[ExchRate], oUser.First, oUser.Last, oUser.Email from tbl_UserLedger oLedger , tbl_Users oUser, tbl_User_Account_Lmt oUsrLmt ";
                sql_Select += " where oLedger.LoginId = oUser.ProfileID and oUsrLmt.Account = oLedger.Account and oUsrLmt.Currency = @Currency and ";
                sql_Select += " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo  ";
                // Paging is the same as in GET_USER_LEDGER, with MaxCount as the last row number;
                // no rows before Initial are applied, so running totals start from the opening
                // snapshot at whatever row the page begins on.
                sql_Select += " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();


                using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Currency", sCurrency);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {

                                // oTrans is created here because every field below is written
                                // through it.
                                CMT_USER_LEDGER_ADM oLedgerID       = new CMT_USER_LEDGER_ADM();
                                oLedgerID.oTrans                    = new CMT_USER_TRANS();

                                oLedgerID.oTrans.LedgerId           = Convert.ToInt32(reader.GetValue(1));
                                oLedgerID.oTrans.LoginId            = Convert.ToInt32(reader.GetValue(2));
                                oLedgerID.oTrans.Account            = Convert.ToString(reader.GetValue(3));
                                oLedgerID.oTrans.Status             = (CMT_STATUS)Convert.ToInt32(reader.GetValue(4));

                                // Only Confirmed and Pending rows are filled in and listed, so the
                                // page can hold fewer rows than the requested range.
                                if (oLedgerID.oTrans.Status == CMT_STATUS.Confirmed || oLedgerID.oTrans.Status == CMT_STATUS.Pending)
                                {
                                    oLedgerID.oTrans.Source             = (CMT_SOURCE)Convert.ToInt32(reader.GetValue(5));
                                    oLedgerID.oTrans.Trans_type         = (CMT_TRANS_TYPE)Convert.ToInt32(reader.GetValue(6));

                                    oLedgerID.oTrans.Amount             = Convert.ToDouble(reader.GetValue(7));
                                    oLedgerID.oTrans.Fee                = Convert.ToDouble(reader.GetValue(8));
                                    oLedgerID.oTrans.Trans_Source       = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(9));

                                    oLedgerID.oTrans.Reference          = Convert.ToString(reader.GetValue(10));
                                    oLedgerID.oTrans.Remarks_Client     = Convert.ToString(reader.GetValue(11));
                                    oLedgerID.oTrans.Remarks_Admin      = Convert.ToString(reader.GetValue(12));
                                    oLedgerID.oTrans.Remarks_Trans      = Convert.ToString(reader.GetValue(13));
                                    DateTime dtCreatedOn                = Convert.ToDateTime(reader.GetValue(14));
                                    oLedgerID.oTrans.CreatedOn          = dtCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                                    
                                    // Name gets only the value at index 17, the First column.
                                    oLedgerID.Name                      = Convert.ToString(reader.GetValue(17));
                                    oLedgerID.Email                     = Convert.ToString(reader.GetValue(19));


                                    // Trans_Source holds the Debit_Credit value, and that value
                                    // decides the sign, as in the user ledger.
                                    if (oLedgerID.oTrans.Trans_Source == CMT_DEBIT_CREDIT.Debit)
                                    {
                                        if (oLedgerID.oTrans.Status == CMT_STATUS.Confirmed)
                                            Balance     = Balance - oLedgerID.oTrans.Amount;

                                        if (oLedgerID.oTrans.Status == CMT_STATUS.Pending)
                                            Pendng      = Pendng - oLedgerID.oTrans.Amount;
                                    }


                                    if (oLedgerID.oTrans.Trans_Source == CMT_DEBIT_CREDIT.Credit)
                                    {
                                        if (oLedgerID.oTrans.Status == CMT_STATUS.Confirmed)
                                            Balance     = Balance + oLedgerID.oTrans.Amount;

                                        if (oLedgerID.oTrans.Status == CMT_STATUS.Pending)
                                            Pendng      = Pendng + oLedgerID.oTrans.Amount;

                                    }

                                    oLedgerID.Balance           = Balance;
                                    oLedgerID.Pending           = Pendng;

                                    // Closing is overwritten on each kept row, so it ends as the
                                    // Balance after the last row of the page, or stays as
                                    // constructed when no row is kept.
                                    oResponse.Closing           = Balance;

                                    oResponse.lstLedgerADM.Add(oLedgerID);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_LEDGER " + ex.Message.ToString(), StructNxLib.LogItemSeverity.error);
            }

            // Returned on both success and failure; on failure it holds whatever was filled before
            // the exception.
            return oResponse;
        }


        /// <summary>
        /// Returns up to 15 of the newest ledger rows, of any status, for the accounts cached under
        /// the tag in Field1, with names taken from the cached user table. Lookups use the
        /// in-memory ht_Tag_Accounts and ht_Wallet_Users tables rather than the database.
        /// </summary>
        public List<CMT_WLT_MINI_STATE> GET_ADM_MINI_STATE_BY_TAG(CMT_WLT_PARAM oParam)
        {

            List<CMT_WLT_MINI_STATE> lstResponse = new List<CMT_WLT_MINI_STATE>();

            try
            {

                if (oParam == null)
                    return lstResponse;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // Starts empty so an unknown tag leads straight to an empty list without touching
                // the database.
                string accounts                 = "";
                string tagname                  = oParam.Field1;


                // A null Field1 makes the Hashtable lookup throw ArgumentNullException, which is
                // caught, logged, and returns the empty list.
                if (ht_Tag_Accounts.Contains(tagname))
                {
                    CMT_WLT_CURR_ALL oAll           = (CMT_WLT_CURR_ALL)ht_Tag_Accounts[tagname];
                    accounts                        = oAll.Accounts;
                }


                // The Accounts text is placed directly into the SQL, so it must already be a valid
                // IN-list body apart from its last character.
                if (accounts.Length > 0)
                {
                    string sql_Select = "SELECT top 15 LoginID, Account, [Status], [Source], Debit_Credit, Amount FROM tbl_UserLedger with (nolock)";

                    // The last character is dropped; an Accounts string of 12 characters puts its
                    // first 11 inside IN (...).
                    if (accounts.Length > 0)
                        accounts = accounts.Substring(0, accounts.Length - 1);

                    // Newest first by CreatedOn, cut to 15 rows by TOP.
                    sql_Select += " where Account IN  (" + accounts + ") ORDER BY CreatedOn DESC";

                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {

                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {

                                    CMT_WLT_MINI_STATE oMiniState   = new CMT_WLT_MINI_STATE();
                                    int profileid                   = Convert.ToInt32(reader.GetValue(0));

                                    // Users missing from the cache leave Name as constructed
                                    // rather than failing the row.
                                    if (ht_Wallet_Users.Contains(profileid))
                                    {
                                        CMT_USER_INFO oUser         = (CMT_USER_INFO)ht_Wallet_Users[profileid];
                                        oMiniState.Name             = oUser.First + " " + oUser.Last;
                                    }

                                    oMiniState.Account              = Convert.ToString(reader.GetValue(1));
                                    // St, Sr and Ty are plain casts of the stored integers, so
                                    // values outside the enums still pass through unchanged.
                                    oMiniState.St                   = (CMT_STATUS)Convert.ToInt32(reader.GetValue(2));
                                    oMiniState.Sr                   = (CMT_SOURCE)Convert.ToInt32(reader.GetValue(3));
                                    oMiniState.Ty                   = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(4));
                                    oMiniState.Amt                  = Convert.ToDouble(reader.GetValue(5));

                                    lstResponse.Add(oMiniState);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The log label is GET_ADM_LEDGER_BY_TAG, so errors from this method appear under
                // that text.
                oLogMsg.logMsg("GET_ADM_LEDGER_BY_TAG " + ex.Message.ToString(), StructNxLib.LogItemSeverity.error);
            }

            // Rows read before an exception stay in the list and are returned.
            return lstResponse;
        }
    }
}
