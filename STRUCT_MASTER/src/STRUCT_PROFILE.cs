/*
 * Declares contracts for account profile data. They cover balances, parameter carriers, geo, IP
 * and device access lists, PINs, wallet deposits, and authentication settings including time zone
 * and second-factor data. Every UserID here is Int64, unlike the int ids in the gateway contracts,
 * so a value passed between the two must fit in int range.
 */
using System;
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    #region CMT_BALANCE_WAL_PG
    [DataContract]
    public class CMT_RET_BAL_WAL_PG
    {
        /// <summary>
        /// Carries a Boolean and a message next to two balances. Each balance has its own currency
        /// string, so the account and wallet amounts may be in different currencies.
        /// </summary>
        [DataMember] public Boolean Ret;
        [DataMember] public String ERR_MSG;
        [DataMember] public Double Account_Bal;
        [DataMember] public String Account_Curr;
        [DataMember] public Double Wallet_Bal;
        [DataMember] public String Wallet_Curr;
        [DataMember] public String Wallet_Account;
    }
    #endregion
    /// <summary>
    ///  Profile
    /// </summary>


    #region CMT GET_PARAMETER
    [DataContract]
    public class CMT_GET_PARAM
    {
        [DataMember] public String Key;
        [DataMember] public Int64 UserID;
    }

    [DataContract]
    public class CMT_GET_PARAM_IP
    {
        [DataMember] public String Key;
        /// <summary>
        /// Same shape as CMT_GET_PARAM, but it addresses a single IP entry through UserIPID.
        /// </summary>
        [DataMember] public Int64 UserIPID;
    }
    #endregion

    #region CMT_POLICY

    [DataContract]
    public class CMT_SECURITY_GEO_ADD
    {
        [DataMember] public String Key;
        [DataMember] public CMT_SECURITY_GEO oInfo; // Refer below
    }

    [DataContract]
    public class CMT_SECURITY_GEO
    {
        [DataMember] public Int64 UserID;
        [DataMember] public String CreatedOn;
        [DataMember] public ENABLE_DISABLE oStatus;
        /// <summary>
        /// lstCountries holds country strings in whatever form the sender uses. The list is null if
        /// absent.
        /// </summary>
        [DataMember] public System.Collections.Generic.List<String> lstCountries;

    }

    #endregion

    #region Profile Security

    [DataContract]
    public class CMT_PROFILE_PASS_PIN
    {
        [DataMember] public String Key;
        [DataMember] public Int64 UserID;
        /// <summary>
        /// PassPin is Int64 while CMT_PASS_PIN.New_Pass is int, so a value above int range
        /// overflows if copied into New_Pass.
        /// </summary>
        [DataMember] public Int64 PassPin;

    }
    public class CMT_PROFILE_COUNTRY_IPADDR
    {
        [DataMember] public String Key;
        [DataMember] public Int64 UserID;
        [DataMember] public string AccessCountry;
        [DataMember] public string AccessIpAddr;

    }
    [DataContract]
    public class CMT_PASS_PIN
    {
        [DataMember] public int New_Pass;
        [DataMember] public Int64 UserID;
        [DataMember] public string Code;
    }

    #endregion

    #region CMT_PROFILE_GET
    /// <summary>
    ///  GET_PROFILE
    /// </summary>

    [DataContract]
    public class CMT_PROFILE_GET
    {
        [DataMember] public String Key;
        [DataMember] public Int64 UserID;

    }
    #endregion

    #region CMT_UAR_IP_ACCESS
    /// <summary>
    ///  Access Restriction by IP
    /// </summary>

    [DataContract]
    public class CMT_SECURITY_IP_ACCESS_ADD
    {
        [DataMember] public String  Key;
        [DataMember] public Int64   UserID;
        /// <summary>
        /// UserIPID appears both here and inside oInfo, and nothing in these types keeps the two
        /// equal.
        /// </summary>
        [DataMember] public Int64 UserIPID;
        [DataMember] public CMT_SECURITY_IP_ACCESS oInfo; // Refer below

    }

    /// <summary>
    /// Groups several CMT_SECURITY_IP_ACCESS entries under one UserID, without a Key.
    /// </summary>
    public class SECURITY_IP_ACCESS
    {
        [DataMember] public Int64 UserID;
        [DataMember] public System.Collections.Generic.List<CMT_SECURITY_IP_ACCESS> oInfo; // Refer below

    }


    [DataContract]
    public class CMT_SECURITY_IP_ACCESS
    {
        [DataMember] public Int64 UserIPID;
        [DataMember] public String CreatedOn;
        [DataMember] public String IPAddr;
    }


    #endregion

    #region CMT_Device_Access_
    /// <summary>
    ///  DEVICE_ACCESS_ADD
    /// </summary>


    [DataContract]
    public class CMT_SECURITY_DEVICE_ADD
    {
        [DataMember] public String Key;
        [DataMember] public Int64 UserID;
        /// <summary>
        /// IPAddr holds a list of CMT_SECURITY_DEVICE entries, not address strings.
        /// </summary>
        [DataMember] public System.Collections.Generic.List<CMT_SECURITY_DEVICE> IPAddr; // Refer below

    }

    [DataContract]
    public class CMT_SECURITY_DEVICE
    {
      
            [DataMember] public String CreatedOn;
            [DataMember] public String Access_Source;
            [DataMember] public String Access_Version;

    }

    [DataContract]
    public class CMT_SECURITY_DEVICE_ACCESS
    {
        /// <summary>
        /// Count is Int64 and is sent apart from oAccessDevice. Nothing ties it to the list length.
        /// </summary>
        [DataMember] public Int64 Count;
        [DataMember] public System.Collections.Generic.List<CMT_SECURITY_DEVICE> oAccessDevice; // Refer below
    }




    #endregion
    #region Wallet_Deposit
    [DataContract]
    public class CMT_PG_TO_WLT_WTP
    {
        [DataMember] public String Key;
        /// <summary>
        /// Profile is an int here but Int64 in the authentication types.
        /// </summary>
        [DataMember] public int Profile;
        [DataMember] public string Account_WLT;
        [DataMember] public Double Amount;
    }
    #endregion

    #region Authentication

    [DataContract]
    public class CMT_AUTHENTICATE_ADD
    {
        [DataMember] public String Key;
        /// <summary>
        /// oAuthenticaate is serialized under that exact spelling.
        /// </summary>
        [DataMember] public CMT_AUTHENTICATION oAuthenticaate;

    }
    [DataContract]
    public class CMT_AUTHENTICATE_GET
    {
        [DataMember] public String Key;
        [DataMember] public Int64 Profile;

    }

    /// <summary>
    /// Settings for one Profile: the MultipleLogin switch, the CMT_2FA_AUTHENTICATE data, a
    /// CMT_TIMEZN, and the Google_Secret and Time_Formate strings.
    /// </summary>
    [DataContract]
    public class CMT_AUTHENTICATION
    {
        [DataMember] public Int64 Profile;
        [DataMember] public ENABLE_DISABLE MultipleLogin;
        [DataMember] public CMT_2FA_AUTHENTICATE oAuthenticate;
        [DataMember] public CMT_TIMEZN Timezone;
        [DataMember] public String Google_Secret;
        [DataMember] public String Time_Formate;
    }

    [DataContract]
    public class CMT_TIMEZN
    {
        [DataMember] public int CountryZID;
        [DataMember] public String TimeZone;
        /// <summary>
        /// UTCPlus and UTC_DSPlus hold offsets as strings, so any arithmetic on them needs parsing
        /// first.
        /// </summary>
        [DataMember] public string UTCPlus;
        [DataMember] public string UTC_DSPlus;
    }

    #endregion

    #region CMT_AUTHENTICATION_VERIFY
    /// <summary>
    /// Repeats Profile, oAuthenticate and Google_Secret from CMT_AUTHENTICATION and adds the
    /// PinPass and Code strings.
    /// </summary>
    [DataContract]
    public class CMT_AUTHENTICATION_VERIFY
    {
        [DataMember] public Int64 Profile;
        [DataMember] public CMT_2FA_AUTHENTICATE oAuthenticate;
        [DataMember] public String Google_Secret;
        [DataMember] public String PinPass;
        [DataMember] public string Code;
    }
    #endregion

}
