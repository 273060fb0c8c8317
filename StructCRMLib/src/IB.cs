/*
 * Serializable records for introducing-broker commission setup and referral results; they hold no
 * logic, so every rule lives in their shapes. A sharing plan travels as a header
 * (IBNx_SHARING_PLAN, or IBNx_SHARING_PLAN_GET_SH when read back) with a list of
 * IBNx_SHARING_PLAN_INFO, each holding ten tier lists of IBNx_LVL_COMM_INFO. Referral results
 * travel either per level (IBNx_REFERAL_LVL_INFO, a list of levels each listing IBNx_REFERAL rows)
 * or as a master record plus a dictionary of row lists keyed by int (IB_REFERAL_CHART,
 * IB_REFERAL_CALC_CHART). Each member's wire name is its field name, so renaming one breaks
 * existing payloads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    /// <summary>
    /// Source must hold a defined member before this is serialized: the enum starts at 1, and
    /// DataContractSerializer rejects the default 0 because no EnumMember carries it.
    /// </summary>
    [DataContract]
    public class IBNx_ADM_SHARING_PLAN_ADD
    {
        [DataMember]
        public string SharingName;
        /// <summary>
        /// Written with (int)Source into tbl_IBSharing_Plan.Source, which
        /// IBNx_ADM_SHARING_PLAN_GET reads back as this enum.
        /// </summary>
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE Source;
    }

    [DataContract]
    public class IBNx_ADM_SHARING_PLAN_GET
    {
        [DataMember]
        public int SharingID;
        [DataMember]
        public string SharingName;
        /// <summary>
        /// Deserialization fills only the elements present and runs no constructor, so an omitted
        /// Source stays 0, which no member holds and which then cannot be serialized again.
        /// </summary>
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE Source;
        /// <summary>
        /// A string, not a DateTime, so its format is whatever the producer wrote; nothing here
        /// parses it.
        /// </summary>
        [DataMember]
        public string CreatedOn;
    }

    /// <summary>
    /// Each share comes as an int ID member and a double value member (Broker, Profit, Dept,
    /// WDraw), set independently, so nothing in the type keeps a pair in step; Commission and
    /// Timestamp are plain strings.
    /// </summary>
    [DataContract]
    public class IBNx_COMISSION
    {
        [DataMember]
        public int Broker_ShareID;
        [DataMember]
        public double Broker_Share;
        [DataMember]
        public int WDraw_ShareID;
        [DataMember]
        public int Dept_ShareID;
        [DataMember]
        public int Defailt;
        [DataMember]
        public string Commission;
        [DataMember]
        public int TradeBreak;
        [DataMember]
        public int Profit_ShareID;
        [DataMember]
        public double Profit_Share;
        [DataMember]
        public double Dept_Share;
        [DataMember]
        public double WDraw_Share;
        [DataMember]
        public string Timestamp;
    }

    [DataContract]
    public class IBNx_COMISSION_ADD_GET
    {
        /// <summary>
        /// Null when the sender omits the element; CommissionId sits outside it, so the id still
        /// travels without a body.
        /// </summary>
        [DataMember]
        public IBNx_COMISSION oCommmission;
        [DataMember]
        public int CommissionId;
    }

    /// <summary>
    /// One row of a tier list in IBNx_SHARING_PLAN_INFO: Val_Business is a double while Val_User is
    /// an int, so a user-count bound cannot hold a fraction.
    /// </summary>
    [DataContract]
    public class IBNx_LVL_COMM_INFO
    {
        [DataMember]
        public double Val_Business;
        /// <summary>
        /// A percentage: the engines divide it by 100, so it is a double.
        /// </summary>
        [DataMember]
        public double Comm;
        [DataMember]
        public int Val_User;
    }

    /// <summary>
    /// Referral figures as listed under one level in IBNx_REFERAL_LVL; its refer counts are ints
    /// and it has no ReferBy, so a row holds no link to the row above it.
    /// </summary>
    [DataContract]
    public class IBNx_REFERAL
    {
        [DataMember]
        public int MasterID;
        [DataMember]
        public double TotalBusiness;
        [DataMember]
        public double TotalLots;
        [DataMember]
        public int TotalRefer;
        [DataMember]
        public double SelfBusiness;
        [DataMember]
        public double SelfLots;
        [DataMember]
        public int SelfRefer;
        [DataMember]
        public string Master_Email;
        [DataMember]
        public string Master_Name;
    }

    /// <summary>
    /// The Total, Self and Direct figures here, refer counts included, are doubles, so copying them
    /// into the int counts of IBNx_REFERAL or IBNx_REFERAL_GET_INFO needs an explicit conversion.
    /// </summary>
    [DataContract]
    public class IBNx_REFERAL_GET
    {
        [DataMember]
        public int MasterID;
        [DataMember]
        public STATUS Status;
        [DataMember]
        public int CommissionID;
        /// <summary>
        /// A long: the chart walk boxes it into its frontier list and unboxes it as a long.
        /// </summary>
        [DataMember]
        public long ReferBy;
        [DataMember]
        public double TotalBusiness;
        [DataMember]
        public double TotalLots;
        [DataMember]
        public double TotalRefer;
        [DataMember]
        public double SelfBusiness;
        [DataMember]
        public double SelfLots;
        [DataMember]
        public double SelfRefer;
        [DataMember]
        public double DirectLots;
        [DataMember]
        public double DirectRefer;
        [DataMember]
        public double DirectBusiness;
        [DataMember]
        public string Commission;
    }

    /// <summary>
    /// Adds display fields (Name, Email, FormID, the Refer string and oCreated) to the referral
    /// figures; it is the element type of the lists in IB_REFERAL_CHART's dictionary.
    /// </summary>
    [DataContract]
    public class IBNx_REFERAL_GET_INFO
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public int MasterID;
        [DataMember]
        public STATUS Status;
        [DataMember]
        public int CommissionID;
        [DataMember]
        public int FormID;
        [DataMember]
        public double TotalBusiness;
        [DataMember]
        public double TotalLots;
        [DataMember]
        public int TotalRefer;
        [DataMember]
        public double SelfBusiness;
        [DataMember]
        public double SelfLots;
        [DataMember]
        public int SelfRefer;
        [DataMember]
        public long ReferBy;
        [DataMember]
        public string Commission;
        [DataMember]
        public string Refer;
        [DataMember]
        public TIMESTAMP_INFO oCreated;
    }

    /// <summary>
    /// Lvl is stored on each item, so a list of levels can be in any order or have gaps; find a
    /// level by Lvl, not by list index.
    /// </summary>
    [DataContract]
    public class IBNx_REFERAL_LVL
    {
        [DataMember]
        public int Lvl;
        [DataMember]
        public List<IBNx_REFERAL> lstReferal;
    }

    [DataContract]
    public class IBNx_REFERAL_LVL_INFO
    {
        [DataMember]
        public List<IBNx_REFERAL_LVL> lstRefer;
    }

    [DataContract]
    public class IBNx_SHARING_PLAN
    {
        [DataMember]
        public int SharingID;
        [DataMember]
        public int CommShareId;
        [DataMember]
        public int Level;
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE Source;
        [DataMember]
        public string SharingName;
    }

    [DataContract]
    public class IBNx_SHARING_PLAN_ADD
    {
        [DataMember]
        public List<IBNx_SHARING_PLAN_INFO> lstShare;
        [DataMember]
        public IBNx_SHARING_PLAN oSharing;
    }

    [DataContract]
    public class IBNx_SHARING_PLAN_GET
    {
        [DataMember]
        public IBNx_SHARING_PLAN_GET_SH oSharing;
        [DataMember]
        public List<IBNx_SHARING_PLAN_INFO> lstShare;
    }

    [DataContract]
    public class IBNx_SHARING_PLAN_GET_SH
    {
        [DataMember]
        public string CommShare;
        [DataMember]
        public int PERC_FIAT;
    }

    /// <summary>
    /// The ten tier lists are separate members rather than one indexed list, so code that walks
    /// them must name each field; a list the sender leaves out arrives as null, not empty.
    /// </summary>
    [DataContract]
    public class IBNx_SHARING_PLAN_INFO
    {
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission1;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission2;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission3;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission4;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission5;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission6;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission7;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission8;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission9;
        [DataMember]
        public List<IBNx_LVL_COMM_INFO> lstCommission10;
        [DataMember]
        public int SharingID;
        [DataMember]
        public int Level;
        /// <summary>
        /// Source, like Level and SharingID above, repeats header fields of IBNx_SHARING_PLAN on
        /// each entry; nothing in the types keeps them in step, and a Source left at 0 cannot be
        /// serialized.
        /// </summary>
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE Source;
    }

    [DataContract]
    public class IBNx_SUBID_FILTER_INFO
    {
        [DataMember]
        public int CommID;
    }

    [DataContract]
    public class IBNx_WALT_TRANS
    {
        [DataMember]
        public long MasterID;
        [DataMember]
        public long ReferBy;
        [DataMember]
        public double Amt;
        [DataMember]
        public string Remarks;
    }

    /// <summary>
    /// Each sharing ID (Brok, Wdraw, Dept) sits beside its own CommData value; oSource must hold a
    /// defined member before serialization, as 0 has none.
    /// </summary>
    [DataContract]
    public class IB_COMMISSION_DATA
    {
        [DataMember]
        public long Profile;
        [DataMember]
        public long Account;
        [DataMember]
        public DateTime dtTm;
        [DataMember]
        public double Lot;
        [DataMember]
        public double CommDataBrok;
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE oSource;
        [DataMember]
        public int SharingBrokID;
        [DataMember]
        public int SharingWdrawID;
        [DataMember]
        public double CommDataWdraw;
        [DataMember]
        public double CommDataDept;
        [DataMember]
        public int SharingDeptID;
    }

    [DataContract]
    public class IB_PKG_COMM_ADD
    {
        [DataMember]
        public int PkgID;
        [DataMember]
        public int CommID;
    }

    [DataContract]
    public class IB_PKG_COMM_GET
    {
        [DataMember]
        public int PkgID;
        [DataMember]
        public int CommID;
        [DataMember]
        public string Comm;
    }

    [DataContract]
    public class IB_PROFILE_ACCOUNT
    {
        /// <summary>
        /// A long, like IB_PROFILE_INFO.Profile, whose hashtable keys it is matched against.
        /// </summary>
        [DataMember]
        public long Profile;
        [DataMember]
        public long Account;
    }

    [DataContract]
    public class IB_PROFILE_INFO
    {
        [DataMember]
        public int CommID;
        /// <summary>
        /// A long: it is the key of ht_Profile_IB_Info, which is looked up with (long) keys.
        /// </summary>
        [DataMember]
        public long Profile;
        [DataMember]
        public long ReferBy;
        [DataMember]
        public STATUS Status;
    }

    [DataContract]
    public class IB_REFERAL_CALC_CHART
    {
        [DataMember]
        public IBNx_REFERAL_GET oMasterObj;
        [DataMember]
        public Dictionary<int, List<IBNx_REFERAL_GET>> dctReferredBy;
    }

    /// <summary>
    /// The dictionary serializes as a list of key/value entries and is null when absent; this chart
    /// pairs IBNx_REFERAL_GET_INFO lists with a CommissionPlan string, while IB_REFERAL_CALC_CHART
    /// holds bare IBNx_REFERAL_GET lists under the same master type.
    /// </summary>
    [DataContract]
    public class IB_REFERAL_CHART
    {
        [DataMember]
        public IBNx_REFERAL_GET oMasterObj;
        [DataMember]
        public Dictionary<int, List<IBNx_REFERAL_GET_INFO>> dctReferredBy;
        [DataMember]
        public string CommissionPlan;
    }

    [DataContract]
    public class IB_REFERAL_COMM_INFO
    {
        [DataMember]
        public double Comm;
        /// <summary>
        /// A DateTime, so an unset scan time serializes as DateTime.MinValue rather than being left
        /// out.
        /// </summary>
        [DataMember]
        public DateTime dtScan;
        [DataMember]
        public long Account;
        [DataMember]
        public long Profile;
        [DataMember]
        public long ReferBy;
        [DataMember]
        public int Lvl;
        [DataMember]
        public double Lot;
        [DataMember]
        public IBNx_COMMISSION_SOURCE_TYPE oSource;
        [DataMember]
        public double Dept;
    }
}
