/*
 * Serializable request naming two wallets, sWallet and dWallet, together with a Key and the Amt
 * and Fee doubles.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_INTERNAL_TRANSFER
    {

        [DataMember]
        public string Key;

        [DataMember]
        public string sWallet;

        [DataMember]
        public string dWallet;

        [DataMember]
        public double Amt;

        [DataMember]
        public double Fee;
    }
}
