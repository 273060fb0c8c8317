/*
 * Reads and maintains affiliate commission plans, and reads affiliate user details and wallet
 * balances, all through the shared oConnection using parameterized SQL. Each public method takes
 * an id from Reserve1 or a plan object, calls InitializeDB when the connection is not open, and
 * runs its commands one after another. Each method catches every exception, logs it through
 * oLogMsg and returns whatever result it had built so far. The delete and default-setting methods
 * count matching rows first and act only when the count is positive; the add method uses a count
 * by name to choose between INSERT and UPDATE. Reward lists are stored as comma-joined text by
 * ADD_ADM_AFL_COMMISSION and split back into integers by GET_ADM_AFL_COMMISSION.
 */
using StructCRMLib;
using System;
using System.Collections.Generic;
using StructNxLib;
using System.Data.SqlClient;
namespace CommissionLib 
{
	public partial class CommissionLib 
	{
		/// <summary>
		/// Returns one affiliate's profile and referral totals for the profile id in Reserve1. It
		/// returns an empty AFL_USER_INFO when the parameter is null, the id is missing or not
		/// positive, no joined row exists, or the first name is NULL.
		/// </summary>
		public StructCRMLib.AFL_USER_INFO GET_AFL_USER_INFO(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			StructCRMLib.AFL_USER_INFO oRet = new StructCRMLib.AFL_USER_INFO();
			try 
			{
				// The result object is created before the try, so every early return and every
				// caught exception still hands back a non-null object.
				if (oParam == null) return oRet;
				// Every method here reopens the shared connection this way before issuing
				// commands, so a dropped connection is restored on the next call.
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				// Profile stays 0 for a null or empty Reserve1, and the query below is then
				// skipped. Non-numeric text makes Convert.ToInt32 throw a FormatException, which
				// the catch logs.
				int Profile = 0;
				if (oParam != null)
                {
					if (oParam.Reserve1 != null)
                    {
						if (oParam.Reserve1.Length > 0) Profile = Convert.ToInt32(oParam.Reserve1);
					} 
				}
				if (Profile > 0) 
				{
					// Uses an implicit inner join: a user appears only if tbl_IBReferal has a row
					// whose MasterId equals the user's ProfileId. The nolock hints let the read
					// see uncommitted rows.
					string sqlstr = "select oUsr.[First], oUsr.[Last], oUsr.[Email], oUsr.[Phone], oUsr.[ReferCode], oRefer.TotalBusiness, oRefer.TotalLots, oRefer.TotalRefer, oRefer.SelfBusiness, ";
					sqlstr += " oRefer.SelfLots, oRefer.DirectBusiness, oRefer.Directlot, oRefer.DirectRefer,oRefer.CommissionPlan, oUsr.Usercode, oUsr.Addr, oUsr.[City], oUsr.[State], ";
					sqlstr += " oUsr.[Zipcode], oUsr.[Country], oUsr.[CreatedOn]  from tbl_Users oUsr with (nolock), tbl_IBReferal oRefer with (nolock) where ";
					sqlstr += " oRefer.[MasterId] = oUsr.ProfileId and oUsr.[ProfileID] = @Profile ";
					using (SqlCommand oCommand = new SqlCommand(sqlstr, oConnection))
					{
						oCommand.Parameters.Add("@Profile", Profile); 
						using (SqlDataReader oReader = oCommand.ExecuteReader())
						{
							// Only the first row is read; if several referral rows matched, the
							// rest are ignored.
							if (oReader.Read())
							{
								// Only the first column is checked for NULL. A NULL in any numeric
								// or date column makes Convert throw, and the fields already
								// copied stay on the returned object.
								if (!oReader.IsDBNull(0))
								{
									oRet.First = Convert.ToString(oReader.GetValue(0));
									oRet.Last = Convert.ToString(oReader.GetValue(1));
									oRet.Email = Convert.ToString(oReader.GetValue(2));
									oRet.Phone = Convert.ToString(oReader.GetValue(3));
									oRet.ReferCode = Convert.ToString(oReader.GetValue(4));
									oRet.T_Business = Convert.ToDouble(oReader.GetValue(5));
									oRet.T_Lot = Convert.ToDouble(oReader.GetValue(6));
									oRet.T_Refer = Convert.ToDouble(oReader.GetValue(7));
									oRet.S_Business = Convert.ToDouble(oReader.GetValue(8));
									oRet.S_Lot = Convert.ToDouble(oReader.GetValue(9));
									oRet.D_Business = Convert.ToDouble(oReader.GetValue(10));
									oRet.D_Lot = Convert.ToDouble(oReader.GetValue(11));
									oRet.D_Refer = Convert.ToDouble(oReader.GetValue(12));
									oRet.CommissionPlan = Convert.ToInt32(oReader.GetValue(13));
									// The plan name defaults to GOLD and is replaced only when
									// ht_Commission holds an entry for the user's plan id.
									// Example: plan 4 with no entry gives GOLD; plan 4 with an
									// entry named Silver gives Silver.
									oRet.Commission = "GOLD";
									if (ht_Commission.Contains(oRet.CommissionPlan))
                                    {
										StructCRMLib.AFL_COMISSION_PLAN_GET oCommComp = (StructCRMLib.AFL_COMISSION_PLAN_GET)ht_Commission[oRet.CommissionPlan];
										oRet.Commission = oCommComp.oCommmission.Commission;
                                    }
									oRet.UserCode = Convert.ToString(oReader.GetValue(14));
									oRet.Addr = Convert.ToString(oReader.GetValue(15));
									oRet.City = Convert.ToString(oReader.GetValue(16));
									oRet.State = Convert.ToString(oReader.GetValue(17));
									oRet.Zipcode = Convert.ToString(oReader.GetValue(18));
									oRet.Country = Convert.ToString(oReader.GetValue(19));
									// The creation time is converted through GET_TIMESTAMP before
									// it is stored, rather than kept as a DateTime.
									DateTime oCreatedOn = Convert.ToDateTime(oReader.GetValue(20));
									oRet.oUsrCreated = GET_TIMESTAMP(oCreatedOn);
								}
							}
						}
					}
				} 
			}
			catch (Exception oErr) 
			{
				// The log tag names the method so failures can be traced; the caller receives no
				// error, only the partly or wholly empty result.
				oLogMsg.logMsg("GET_AFL_USER_INFO " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			}
			return oRet;
		}
		/// <summary>
		/// Lists commission plans: all rows when Reserve1 is empty or not positive, otherwise only
		/// the plan whose CommissionId equals the parsed value. The variable is named Profile but
		/// holds a commission id here.
		/// </summary>
		public List<StructCRMLib.AFL_COMISSION_PLAN_GET> GET_ADM_AFL_COMMISSION(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			List<StructCRMLib.AFL_COMISSION_PLAN_GET> aRet = new List<StructCRMLib.AFL_COMISSION_PLAN_GET>();
			try 
			{
				if (oParam == null) return aRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				int Profile = 0;
				if (oParam != null) 
				{
					if (oParam.Reserve1 != null)
                    {
						if (oParam.Reserve1.Length > 0) Profile = Convert.ToInt32(oParam.Reserve1);
					} 
				}
				// Column order matters because the reader below reads by position: 0 is the name,
				// 25 CreatedOn, 26 Default, 27 Rewards and 28 CommissionId.
				string sqlstr = "Select [CommissionName], [EligibleMin], [EligibleMax], [Validate_T_Busi], [Validate_T_Cap], [Validate_D_Refer], [TradeBreak], [Broker_Share_ID], ";
				sqlstr += " [Broker_Share_Type], [Broker_Share], [Profit_Share_ID], [Profit_Share_Type], [Profit_Share], [Dept_Share_ID], [Dept_Share_Type], [Dept_Share], ";
				sqlstr += " [WDraw_Share_ID], [WDraw_Share_Type], [WDraw_Share], [Invest_Share_ID], [Invest_Share_Type], [Invest_Share], [Holding_Share_ID], [Holding_Share_Type], ";
				sqlstr += " [Holding_Share], [CreatedOn], [Default], [Rewards], CommissionId from tbl_AFL_Commission_Plan with (nolock) ";
				// The WHERE clause and its parameter are added under the same condition, so the
				// SQL text and the parameter list always agree.
				if (Profile > 0) sqlstr += " where CommissionId = @Comm ";

				using (SqlCommand oCommand = new SqlCommand(sqlstr, oConnection))
				{
					if (Profile > 0) oCommand.Parameters.Add("@Comm", Profile);
					using (SqlDataReader oReader = oCommand.ExecuteReader()) 
					{
						while (oReader.Read()) 
						{
							// Rows with a NULL name are skipped entirely. Any other NULL numeric
							// column throws, which ends the loop, and the plans collected so far
							// are returned.
							if (!oReader.IsDBNull(0)) 
							{
								StructCRMLib.AFL_COMISSION_PLAN_GET oGetCommPlan = new StructCRMLib.AFL_COMISSION_PLAN_GET();
								oGetCommPlan.oCommmission = new StructCRMLib.AFL_COMISSION();
								oGetCommPlan.oCommmission.Commission = Convert.ToString(oReader.GetValue(0));
								oGetCommPlan.oCommmission.Min_Amt = Convert.ToDouble(oReader.GetValue(1));
								oGetCommPlan.oCommmission.Max_Amt = Convert.ToDouble(oReader.GetValue(2));
								oGetCommPlan.oCommmission.Validate_T_Busi = Convert.ToDouble(oReader.GetValue(3));
								oGetCommPlan.oCommmission.Validate_T_Cap = Convert.ToDouble(oReader.GetValue(4));
								oGetCommPlan.oCommmission.Validate_D_Refer = Convert.ToDouble(oReader.GetValue(5));
								oGetCommPlan.oCommmission.TradeBreak = Convert.ToInt32(oReader.GetValue(6));
								oGetCommPlan.oCommmission.Broker_ShareID = Convert.ToInt32(oReader.GetValue(7));
								// Stored integers are cast straight to AFL_SHARING_TYPE. A value
								// with no named member still converts, because enum casts in C# do
								// not check range.
								oGetCommPlan.oCommmission.BrokingType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(8));
								oGetCommPlan.oCommmission.Broker_Share = Convert.ToDouble(oReader.GetValue(9));
								oGetCommPlan.oCommmission.Profit_ShareID = Convert.ToInt32(oReader.GetValue(10));
								oGetCommPlan.oCommmission.ProfitType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(11));
								oGetCommPlan.oCommmission.Profit_Share = Convert.ToDouble(oReader.GetValue(12));
								oGetCommPlan.oCommmission.Dept_ShareID = Convert.ToInt32(oReader.GetValue(13));
								oGetCommPlan.oCommmission.DeptType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(14));
								oGetCommPlan.oCommmission.Dept_Share = Convert.ToDouble(oReader.GetValue(15));
								oGetCommPlan.oCommmission.WDraw_ShareID = Convert.ToInt32(oReader.GetValue(16));
								oGetCommPlan.oCommmission.WdrawType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(17));
								oGetCommPlan.oCommmission.WDraw_Share = Convert.ToDouble(oReader.GetValue(18));
								oGetCommPlan.oCommmission.Invest_ShareID = Convert.ToInt32(oReader.GetValue(19));
								oGetCommPlan.oCommmission.InvestType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(20));
								oGetCommPlan.oCommmission.Invest_Share = Convert.ToDouble(oReader.GetValue(21));
								oGetCommPlan.oCommmission.Holding_ShareID = Convert.ToInt32(oReader.GetValue(22));
								oGetCommPlan.oCommmission.HoldingType = (StructCRMLib.AFL_SHARING_TYPE)Convert.ToInt32(oReader.GetValue(23));
								oGetCommPlan.oCommmission.Holding_Share = Convert.ToDouble(oReader.GetValue(24));
								DateTime oCreatedTime  = Convert.ToDateTime(oReader.GetValue(25));
								oGetCommPlan.oCommmission.Default = (StructNxLib.ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(26));
								// CommissionID is read from column 28 and placed on the wrapper,
								// not on the inner plan.
								oGetCommPlan.CommissionID = Convert.ToInt32(oReader.GetValue(28));
								
								// The Rewards text is split on commas and empty pieces are
								// skipped. Example: "3,5,,7" gives 3, 5 and 7, and an empty string
								// gives an empty list. A piece that is not an integer throws and
								// ends the whole read.
								oGetCommPlan.oCommmission.lstRewards = new List<int>();
								string oRawValues = Convert.ToString(oReader.GetValue(27));
								string[] oTempVal = oRawValues.Split(',');
								for (int i = 0; i < oTempVal.Length; i++) 
								{
									if (oTempVal[i].Length > 0) 
									{
										int oValues = Convert.ToInt32(oTempVal[i]);
										oGetCommPlan.oCommmission.lstRewards.Add(oValues);
									} 
								} 
								aRet.Add(oGetCommPlan);
							}
						}
					}
				}
			} 
			catch (Exception oErr) 
			{
				// The log tag here differs from the method name, so search for GET_AFL_COMMISSION
				// when tracing this method's errors.
				oLogMsg.logMsg("GET_AFL_COMMISSION " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return aRet;
		} // GET_ADM_AFL_COMMISSION
		/// <summary>
		/// Marks one plan as default by setting its Default column to 1 after checking that the id
		/// exists. Other plans' Default values are left as they are; UPD_ADM_COMM_PLAN_DEFAULT is
		/// the variant that also resets the others.
		/// </summary>
		public StructNxLib.Ret_BOOL UPD_ADM_AFL_COMM_PLAN_DEFAULT(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
			oRet.Result = false;
			try 
			{
				if (oParam == null) return oRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				int CommissionID = 0;
				if (oParam != null) 
				{
					if (oParam.Reserve1 != null)
                    {
						if (oParam.Reserve1.Length > 0) CommissionID = Convert.ToInt32(oParam.Reserve1);
					}
				}
				int iCount = 0;
				// The count reader is disposed by its using block before the update runs; a
				// SqlConnection without multiple active result sets allows only one open reader at
				// a time.
				string strSel = "Select count(*) from tbl_AFL_Commission_Plan with (nolock) where [CommissionId] = @CommissionId ";
				using(SqlCommand oCommand = new SqlCommand(strSel, oConnection))
				{
					oCommand.Parameters.Add("@CommissionId", CommissionID); 
					using (SqlDataReader oReader = oCommand.ExecuteReader())
					{
						if (oReader.Read())
						{
							if (!oReader.IsDBNull(0)) iCount = Convert.ToInt32(oReader.GetValue(0));
						}
					}
				}
				// An id of 0 (empty Reserve1) or an id with no row gives a count of 0, and the
				// method falls through to the failure message with Result still false.
				if (iCount > 0) {
					string strIns = "Update tbl_AFL_Commission_Plan set [Default] = @Default where [CommissionId] = @CommissionId ";
					using (SqlCommand oCommand = new SqlCommand(strIns, oConnection))
					{ 
						oCommand.Parameters.Add("@CommissionId", CommissionID); 
						// A literal 1 binds to the Add(string, object) overload and becomes the
						// value. A literal 0 would convert implicitly to SqlDbType and create a
						// typed parameter with no value.
						oCommand.Parameters.Add("@Default", 1);
						oCommand.ExecuteNonQuery();
						oRet.Result = true;
						oRet.MSG_USER = "AFL Commission Status Updated";
					}
				} 
				else 
				{
					oRet.MSG_USER = "Invalid Commission Plan " + CommissionID.ToString();
					oLogMsg.logMsg("UPD_ADM_COMM_PLAN_DEFAULT " + oRet.MSG_USER, StructNxLib.LogItemSeverity.ERR);
				}
			} 
			catch (Exception oErr) 
			{
				oLogMsg.logMsg("UPD_ADM_COMM_PLAN_DEFAULT " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return oRet;
		}// UPD_ADM_AFL_COMM_PLAN_DEFAULT
		/// <summary>
		/// Saves a plan keyed by its name: it inserts a new row when no plan has that name, and
		/// otherwise updates the existing row's amounts, share settings and rewards. Result is true
		/// once the command runs, on either path.
		/// </summary>
		public StructNxLib.Ret_BOOL ADD_ADM_AFL_COMMISSION(StructCRMLib.AFL_COMISSION_PLAN_ADD oAFLComm) 
		{
			StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
			oRet.Result = false;
			try 
			{
				if (oAFLComm == null) return oRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				// A new plan becomes the default only when no stored plan has Default = 1 at the
				// time of the call. Example: with an empty table the first plan added is stored as
				// Enable, and later ones as Disable.
				StructNxLib.ENABLE_DISABLE Default = StructNxLib.ENABLE_DISABLE.Disable;
				int iDefCommID = 0;
				string strIDefCommID = "Select count(*) from tbl_AFL_Commission_Plan with (nolock) where [Default] = 1 ";
				using (SqlCommand oDefCommand = new SqlCommand(strIDefCommID, oConnection))
				{
					using (SqlDataReader oReader = oDefCommand.ExecuteReader())
					{
						if (oReader.Read())
						{
							if (!oReader.IsDBNull(0)) iDefCommID = Convert.ToInt32(oReader.GetValue(0));
						}
					}
				}
				if (iDefCommID <= 0) Default = StructNxLib.ENABLE_DISABLE.Enable;

				int iCount = 0;
				// Existence is decided by CommissionName, not by id, so adding a plan with an
				// existing name updates that plan instead of creating a second one.
				string strSel = "Select count(*) from tbl_AFL_Commission_Plan with (nolock) where [CommissionName] = @Commisison ";
				using(SqlCommand oCommand = new SqlCommand(strSel, oConnection))
				{
					oCommand.Parameters.Add("@Commisison", oAFLComm.oCommmission.Commission); 
					using (SqlDataReader oReader = oCommand.ExecuteReader())
					{
						if (oReader.Read())
						{
							if (!oReader.IsDBNull(0)) iCount = Convert.ToInt32(oReader.GetValue(0));
						}
					}
				}
				string strIns = "Insert into tbl_AFL_Commission_Plan([CommissionName], [EligibleMin], [EligibleMax], [Validate_T_Busi], [Validate_T_Cap], ";
				strIns += "[Validate_D_Refer], [TradeBreak], [Broker_Share_ID], [Broker_Share_Type], [Broker_Share], [Profit_Share_ID], [Profit_Share_Type],";
				strIns += "[Profit_Share], [Dept_Share_ID], [Dept_Share_Type], [Dept_Share], [WDraw_Share_ID], [WDraw_Share_Type], [WDraw_Share], [Invest_Share_ID],";
				strIns += "[Invest_Share_Type], [Invest_Share], [Holding_Share_ID], [Holding_Share_Type], [Holding_Share], [CreatedOn], [Default], [Rewards] ) values (";
				strIns += " @Commisison, @EMin, @EMax, @V_T_Busi, @V_T_Cap, @V_D_Refer, @TradeBreak, @Broker_Share_ID, @Broker_Share_Type, @Broker_Share, ";
				strIns += " @Profit_Share_ID, @Profit_Share_Type, @Profit_Share, @Dept_Share_ID, @Dept_Share_Type, @Dept_Share, @WDraw_Share_ID, @WDraw_Share_Type, ";
				strIns += " @WDraw_Share, @Invest_Share_ID, @Invest_Share_Type, @Invest_Share, @Holding_Share_ID, @Holding_Share_Type, @Holding_Share, @CreatedOn, @Default, @Rewards) ";
				// The UPDATE text sets neither CreatedOn nor Default, so an existing plan keeps
				// its original creation time and default flag. The extra parameters added below
				// are simply not referenced by it.
				if (iCount > 0) {
					strIns = "Update tbl_AFL_Commission_Plan set [EligibleMin] = @EMin, [EligibleMax] = @EMax, [Validate_T_Busi] = @V_T_Busi, [Validate_T_Cap] = @V_T_Cap, ";
					strIns += "[Validate_D_Refer] = @V_D_Refer, [TradeBreak] = @TradeBreak, [Broker_Share_ID] = @Broker_Share_ID, [Broker_Share_Type] = @Broker_Share_Type, ";
					strIns += "[Broker_Share] = @Broker_Share, [Profit_Share_ID] = @Profit_Share_ID, [Profit_Share_Type] = @Profit_Share_Type, [Profit_Share] = @Profit_Share, ";
					strIns += " [Dept_Share_ID] = @Dept_Share_ID, [Dept_Share_Type] = @Dept_Share_Type, [Dept_Share] = @Dept_Share, [WDraw_Share_ID] = @WDraw_Share_ID, ";
					strIns += "[WDraw_Share_Type] = @WDraw_Share_Type, [WDraw_Share] = @WDraw_Share, [Invest_Share_ID] = @Invest_Share_ID, [Invest_Share_Type] = @Invest_Share_Type, ";
					strIns += " [Invest_Share] = @Invest_Share, [Holding_Share_ID] = @Holding_Share_ID, [Holding_Share_Type] = @Holding_Share_Type, [Holding_Share] = @Holding_Share, ";
					strIns += " [Rewards]  = @Rewards where [CommissionName] = @Commisison ";
				}
				// Both statement texts share one parameter list, so every parameter name must be
				// spelled the same way in the INSERT and UPDATE strings.
				using (SqlCommand oCommand = new SqlCommand(strIns, oConnection))
				{ 
					oCommand.Parameters.Add("@Commisison", oAFLComm.oCommmission.Commission); 
					oCommand.Parameters.Add("@EMin", oAFLComm.oCommmission.Min_Amt);
					oCommand.Parameters.Add("@EMax", oAFLComm.oCommmission.Max_Amt);
					oCommand.Parameters.Add("@V_T_Busi", oAFLComm.oCommmission.Validate_T_Busi);
					oCommand.Parameters.Add("@V_T_Cap", oAFLComm.oCommmission.Validate_T_Cap);
					oCommand.Parameters.Add("@V_D_Refer", oAFLComm.oCommmission.Validate_D_Refer);
					oCommand.Parameters.Add("@TradeBreak", oAFLComm.oCommmission.TradeBreak);
					oCommand.Parameters.Add("@Broker_Share_ID", oAFLComm.oCommmission.Broker_ShareID);
					oCommand.Parameters.Add("@Broker_Share_Type", oAFLComm.oCommmission.BrokingType);
					oCommand.Parameters.Add("@Broker_Share", oAFLComm.oCommmission.Broker_Share);
					oCommand.Parameters.Add("@Profit_Share_ID", oAFLComm.oCommmission.Profit_ShareID);
					oCommand.Parameters.Add("@Profit_Share_Type", oAFLComm.oCommmission.ProfitType);
					oCommand.Parameters.Add("@Profit_Share", oAFLComm.oCommmission.Profit_Share);
					oCommand.Parameters.Add("@Dept_Share_ID", oAFLComm.oCommmission.Dept_ShareID);
					oCommand.Parameters.Add("@Dept_Share_Type", oAFLComm.oCommmission.DeptType);
					oCommand.Parameters.Add("@Dept_Share", oAFLComm.oCommmission.Dept_Share);
					oCommand.Parameters.Add("@WDraw_Share_ID", oAFLComm.oCommmission.WDraw_ShareID);
					oCommand.Parameters.Add("@WDraw_Share_Type", oAFLComm.oCommmission.WdrawType);
					oCommand.Parameters.Add("@WDraw_Share", oAFLComm.oCommmission.WDraw_Share);
					oCommand.Parameters.Add("@Invest_Share_ID", oAFLComm.oCommmission.Invest_ShareID);
					oCommand.Parameters.Add("@Invest_Share_Type", oAFLComm.oCommmission.InvestType);
					oCommand.Parameters.Add("@Invest_Share", oAFLComm.oCommmission.Invest_Share);
					oCommand.Parameters.Add("@Holding_Share_ID", oAFLComm.oCommmission.Holding_ShareID);
					oCommand.Parameters.Add("@Holding_Share_Type", oAFLComm.oCommmission.HoldingType);
					oCommand.Parameters.Add("@Holding_Share", oAFLComm.oCommmission.Holding_Share);
					// The creation time is stored in UTC.
					DateTime dCurrent = DateTime.Now.ToUniversalTime();
					oCommand.Parameters.Add("@CreatedOn", dCurrent);
					oCommand.Parameters.Add("@Default", (int)Default);
					// The list is joined with a trailing comma after each value, and the last
					// comma is cut off. Example: 3, 5, 7 becomes "3,5,7,", then "3,5,7"; an empty
					// list stays "". GET_ADM_AFL_COMMISSION reads this format back.
					string strRewards = "";
					for (int i = 0; i < oAFLComm.oCommmission.lstRewards.Count; i++) 
					{
						int iValues = oAFLComm.oCommmission.lstRewards[i];
						strRewards += iValues.ToString() + ",";
					}
					if (strRewards.Length > 0) strRewards = strRewards.Substring(0, strRewards.Length - 1);
					oCommand.Parameters.Add("@Rewards", strRewards);
					oCommand.ExecuteNonQuery();
					oRet.Result = true;
					oRet.MSG_USER = "Commission Plan added successfully ";
				}
			} 
			catch (Exception oErr) 
			{
				oLogMsg.logMsg("ADD_AFL_COMMISSION " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return oRet;
		} // ADD_ADM_AFL_COMMISSION
		/// <summary>
		/// Deletes one plan by the id in Reserve1 after confirming that a row exists. When no row
		/// exists it logs and returns false with a message.
		/// </summary>
		public StructNxLib.Ret_BOOL DEL_ADM_AFL_COMMISSION(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
			oRet.Result = false;
			try 
			{
				if (oParam == null) return oRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				// Unlike the other methods, this one converts Reserve1 without a length check. A
				// null string gives 0, which matches no row; empty or non-numeric text throws and
				// is logged by the catch.
				int CommissionID = Convert.ToInt32(oParam.Reserve1);
				int iCount = 0;
				string strSel = "Select count(*) from tbl_AFL_Commission_Plan with (nolock) where [CommissionId] = @CommissionId ";
				using(SqlCommand oCommand = new SqlCommand(strSel, oConnection))
				{
					oCommand.Parameters.Add("@CommissionId", CommissionID); 
					using (SqlDataReader oReader = oCommand.ExecuteReader())
					{
						if (oReader.Read())
						{
							if (!oReader.IsDBNull(0)) iCount = Convert.ToInt32(oReader.GetValue(0));
						}
					}
				}
				if (iCount > 0) 
				{
					// The delete runs only after the count shows at least one row. The count reads
					// with nolock, so it may count a row that is not yet committed.
					string strIns = "delete from tbl_AFL_Commission_Plan  where [CommissionId] = @CommissionId ";
					using (SqlCommand oCommand = new SqlCommand(strIns, oConnection))
					{ 
						oCommand.Parameters.Add("@CommissionId", CommissionID); 
						oCommand.ExecuteNonQuery();
						oRet.Result = true;
						oRet.MSG_USER = "AFL Commission deleted successfully ";
					}
				} 
				else 
				{
					oRet.MSG_USER = "Failed to delete commission package " + CommissionID.ToString();
					oLogMsg.logMsg("DEL_ADM_AFL_COMMISSION " + oRet.MSG_USER, StructNxLib.LogItemSeverity.ERR);
				}
			} 
			catch (Exception oErr) 
			{
				oLogMsg.logMsg("DEL_ADM_AFL_COMMISSION " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return oRet;
		} // DEL_ADM_AFL_COMMISSION
		/// <summary>
		/// Lists the balance, tag and account of each account row for the login id in Reserve1. It
		/// returns an empty list for a null parameter, an empty or non-positive id, or no matching
		/// rows.
		/// </summary>
		public List<StructCRMLib.AFL_USER_WLT_BAL> GET_AFL_WLT_BAL(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			List<StructCRMLib.AFL_USER_WLT_BAL> oRet = new List<StructCRMLib.AFL_USER_WLT_BAL>();
			try 
			{
				if (oParam == null) return oRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				int Profile = 0;
				if (oParam != null) 
				{
					if (oParam.Reserve1 != null)
                    {
						if (oParam.Reserve1.Length > 0) Profile = Convert.ToInt32(oParam.Reserve1);
                    } 
				}
				if (Profile > 0) 
				{
					string sqlstr = " Select Balance, Tag, Account from tbl_User_Account_Lmt with (nolock) where LoginId = @Profile ";
					using (SqlCommand oCommand = new SqlCommand(sqlstr, oConnection))
					{
						oCommand.Parameters.Add("@Profile", Profile);
						using (SqlDataReader oReader = oCommand.ExecuteReader())
						{
							while (oReader.Read())
							{
								// Rows with a NULL balance are skipped; NULL tag or account text
								// is converted by Convert.ToString rather than rejected.
								if (!oReader.IsDBNull(0))
								{
									StructCRMLib.AFL_USER_WLT_BAL oGetUsrLimit = new StructCRMLib.AFL_USER_WLT_BAL();
									oGetUsrLimit.Bal = Convert.ToDouble(oReader.GetValue(0));
									oGetUsrLimit.Tag = Convert.ToString(oReader.GetValue(1));
									oGetUsrLimit.Account = Convert.ToString(oReader.GetValue(2));
									oRet.Add(oGetUsrLimit);
								}
							}
						}
					}
				}
			}
			catch (Exception oErr) 
			{
				oLogMsg.logMsg("GET_AFL_WLT_BAL " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return oRet;
		} // GET_AFL_WLT_BAL
		/// <summary>
		/// Makes one plan the only default: it sets Default to 1 on the chosen plan, sets Default
		/// to 2 on every other plan, and stores the chosen id in DefID. Nothing changes if the id
		/// is not found.
		/// </summary>
		public StructNxLib.Ret_BOOL UPD_ADM_COMM_PLAN_DEFAULT(StructCRMLib.TRX_IN_PARAM oParam) 
		{
			StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
			oRet.Result = false;
			try 
			{
				if (oParam == null) return oRet;
				if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
				int CommissionID = 0;
				if (oParam != null) 
				{
					if (oParam.Reserve1 != null)
                    {
						if (oParam.Reserve1.Length > 0) CommissionID = Convert.ToInt32(oParam.Reserve1);
					}
				}
				int iCount = 0;
				string strSel = "Select count(*) from tbl_AFL_Commission_Plan with (nolock) where [CommissionId] = @CommissionId ";
				using(SqlCommand oCommand = new SqlCommand(strSel, oConnection))
				{
					oCommand.Parameters.Add("@CommissionId", CommissionID); 
					using (SqlDataReader oReader = oCommand.ExecuteReader())
					{
						if (oReader.Read())
						{
							if (!oReader.IsDBNull(0)) iCount = Convert.ToInt32(oReader.GetValue(0));
						}
					}
				}
				if (iCount > 0) {
					string strIns = "Update tbl_AFL_Commission_Plan set [Default] = @Default where [CommissionId] = @CommissionId ";
					using (SqlCommand oCommand = new SqlCommand(strIns, oConnection))
					{ 
						oCommand.Parameters.Add("@CommissionId", CommissionID); 
						oCommand.Parameters.Add("@Default", 1);
						oCommand.ExecuteNonQuery();
						// DefID is set right after the first update succeeds and before the other
						// plans are reset.
						DefID = CommissionID;
						oRet.Result = true;
						oRet.MSG_USER = "AFL Commission Status Updated";
					}
					// The second update uses <>, so it touches every row except the chosen one.
					// The final state does not depend on the order of the two updates.
					string strIns2 = "Update tbl_AFL_Commission_Plan set [Default] = @Default where [CommissionId] <> @CommissionId ";
					using (SqlCommand oCommand = new SqlCommand(strIns2, oConnection))
					{ 
						oCommand.Parameters.Add("@CommissionId", CommissionID); 
						// A literal 2 binds to the object overload of Add just as the 1 above
						// does, so it is stored as the value.
						oCommand.Parameters.Add("@Default", 2);
						oCommand.ExecuteNonQuery();
						oRet.Result = true;
						oRet.MSG_USER = "AFL Commission Status Updated";
					}
				} 
				else 
				{
					oRet.MSG_USER = "Invalid Commission Plan " + CommissionID.ToString();
					oLogMsg.logMsg("UPD_ADM_COMM_PLAN_DEFAULT " + oRet.MSG_USER, StructNxLib.LogItemSeverity.ERR);
				}
			} 
			catch (Exception oErr) 
			{
				oLogMsg.logMsg("UPD_ADM_COMM_PLAN_DEFAULT " + oErr.Message.ToString(), StructNxLib.LogItemSeverity.ERR);
			} return oRet;
		}// UPD_ADM_COMM_PLAN_DEFAULT
	} // class CommissionLib
} // namespace CommissionLib
