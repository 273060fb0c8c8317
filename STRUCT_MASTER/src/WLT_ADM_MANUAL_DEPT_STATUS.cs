/*
 * Serializable status change for the entry identified by PayID, carrying a StructNxLib STATUS,
 * Remarks, a TransRef and an Amt.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_ADM_MANUAL_DEPT_STATUS
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int PayID;

        [DataMember]
        public STATUS oStatus;
        [DataMember]
        public string Remarks;
        [DataMember]
        public string TransRef;
        [DataMember]
        public double Amt;


    }
}
