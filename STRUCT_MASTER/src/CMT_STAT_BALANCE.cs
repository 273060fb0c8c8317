/*
 * Serializable set of four doubles named Min, Max, Dept and WDraw, each left at zero when absent
 * from the incoming data.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_STAT_BALANCE
    {
        [DataMember]
        public double Min;
        [DataMember]
        public double Max;
        [DataMember]
        public double Dept;
        [DataMember]
        public double WDraw;
    }
}
