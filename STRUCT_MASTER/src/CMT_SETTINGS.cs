/*
 * Settings tree for the wire: a root object holds a Key, one URL configuration object and a list
 * of per-country entries. Each country entry carries its own currency list, an all-currencies
 * switch and two CMT_ACTIVATION_INITIAL values. The whole graph serializes together. Because
 * DataMember emits default values unless told otherwise, any nested member left null is written as
 * null rather than skipped.
 */
using System.Collections.Generic;
using System.Web;
using STRUCT_MASTER;
using StructNxLib;
namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_SETTINGS
    /// 
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_SETTINGS
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public CMT_SETTINGS_URL_CONFIG oURL_Config;
        /// <summary>
        /// Each country is its own list entry, and nothing here stops two entries from naming the
        /// same Country.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<CMT_SETTING_COUNTRY> lstCountry;
    }

    /// <summary>
    /// CMT_SETTINGS_URL_CONFIG
    /// 
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_SETTINGS_URL_CONFIG
    {
        [System.Runtime.Serialization.DataMember]
        public string URL_Reset;
        /// <summary>
        /// Plain int that is 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int WL_Source_Sender_Receipt;
    }

    /// <summary>
    /// CMT_SETTING_COUNTRY
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_SETTING_COUNTRY
    {
        [System.Runtime.Serialization.DataMember]
        public string Country;
        /// <summary>
        /// oAllCurr is kept beside lstCurrency, and nothing in this class ties the switch to the
        /// list's contents.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ENABLE_DISABLE oAllCurr;
        [System.Runtime.Serialization.DataMember]
        public List<string> lstCurrency;
        [System.Runtime.Serialization.DataMember]
        public CMT_ACTIVATION_INITIAL oLogin;
        [System.Runtime.Serialization.DataMember]
        public CMT_ACTIVATION_INITIAL oKYC;
    }
}
