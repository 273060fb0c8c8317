/*
 * Serializable summary holding three double totals named Dept, WDraw and ITC.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_WLT_ADM_DW
    {
        [DataMember]
        public double Dept;
        [DataMember]
        public double WDraw;
        [DataMember]
        public double ITC;
    }
}
