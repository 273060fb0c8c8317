/*
 * Holds two data contracts used around account opening; the code does not link them. One carries a
 * profile, package and currency choice with a tag, and the other carries an account number, an
 * opened flag and a message.
 */
using System.Web;

namespace STRUCT_MASTER
{
    // WORK - INS_USER_LEDGER_MASTER
    [System.Runtime.Serialization.DataContract]
    public class CMT_OPEN_ACCOUNT
    {
        /// <summary>
        /// Key is a bool here, unlike the string Key of CMT_ACCOUNT_INFO below, so it serializes as
        /// true or false.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Key;
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        [System.Runtime.Serialization.DataMember]
        public int PkgID;
        [System.Runtime.Serialization.DataMember]
        public string Currency;
        [System.Runtime.Serialization.DataMember]
        public string Tag;
    }

    // WORK - INS_USER_LEDGER_MASTER
    [System.Runtime.Serialization.DataContract]
    public class CMT_ACCOUNT_INFO
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public string Currency;
        /// <summary>
        /// AccountNo is a long. When the members are absent, AccountNo is 0 and isOpened is false.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long AccountNo;
        [System.Runtime.Serialization.DataMember]
        public bool isOpened;
        [System.Runtime.Serialization.DataMember]
        public string MSG_USER;
    }
}
