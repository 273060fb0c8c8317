/*
 * User profile contract that nests the address and contact contracts of this namespace along with
 * user type, authentication, timestamps and several status values. CMT_USER_ADDR and
 * CMT_USER_CONTACT each carry their own LoginID, separate from the one here, so nothing keeps the
 * three equal. The whole graph is serialized as one object, and nested members that were never
 * assigned are written as null.
 */
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_USER_INFO
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_INFO
    {         
        [System.Runtime.Serialization.DataMember]
        public int LoginID;
        [System.Runtime.Serialization.DataMember]
        public int Stage;
        [System.Runtime.Serialization.DataMember]
        public int WorkSpaceID;
        [System.Runtime.Serialization.DataMember]
        public string First;
        [System.Runtime.Serialization.DataMember]
        public string Last;
        /// <summary>
        /// DOB is a string, so no date is parsed or validated here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string DOB;
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_ADDR oAddr;
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_CONTACT oContact;
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_TYPE oUserType;
        /// <summary>
        /// ReferBy, Source, AccontType and ReferCommId are plain ints that are 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int ReferBy;
        [System.Runtime.Serialization.DataMember]
        public int Source;
        [System.Runtime.Serialization.DataMember]
        public TIMESTAMP_INFO oTimestamp;
        /// <summary>
        /// LastLogin uses the same kind of nested timestamp object as oTimestamp but is filled
        /// separately.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public StructNxLib.TIMESTAMP_INFO LastLogin;
        [System.Runtime.Serialization.DataMember]
        public string ReferCode;
        /// <summary>
        /// Login and KYC status are two separate CMT_STATUS values and can differ.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status_Login;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status_KYC;
        /// <summary>
        /// Trans, Trans_Debit and Trans_Credit are three independent ENABLE_DISABLE values, and
        /// nothing here makes the debit or credit setting depend on Trans.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ENABLE_DISABLE Trans;
        [System.Runtime.Serialization.DataMember]
        public ENABLE_DISABLE Trans_Debit;
        [System.Runtime.Serialization.DataMember]
        public ENABLE_DISABLE Trans_Credit;
        [System.Runtime.Serialization.DataMember]
        public int AccontType;
        [System.Runtime.Serialization.DataMember]
        public int ReferCommId;
        [System.Runtime.Serialization.DataMember]
        public string Profile_Image;
        [System.Runtime.Serialization.DataMember]
        public CMT_AUTHENTICATION oAuth;
    }
}
