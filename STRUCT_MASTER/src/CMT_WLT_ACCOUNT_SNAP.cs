/*
 * Serializable snapshot of one account string with its opening and closing balances as doubles.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_WLT_ACCOUNT_SNAP
    {
        [DataMember]
        public string Acc;

        [DataMember]
        public double Bal_Open;

        [DataMember]
        public double Bal_Close;
    }
}
