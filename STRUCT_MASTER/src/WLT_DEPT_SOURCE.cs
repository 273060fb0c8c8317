/*
 * Defines two serializable shapes for a DEPT source. WLT_DEPT_SOURCE is the full form, with a
 * WLT_TRANS_SOURCE, name, fee, an int AUTO_MANUAL, base currency with exchange rate, processing
 * text, currency and seven Reserve strings. WLT_DEPT_SOURCE_INITIAL is the short form.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_DEPT_SOURCE
    {
        [DataMember]
        public WLT_TRANS_SOURCE Source;
        [DataMember]
        public string DeptName;
        [DataMember]
        public double Fee;
        [DataMember]
        public int AUTO_MANUAL;
        [DataMember]
        public string BaseCurr;
        [DataMember]
        public double ExchRate;
        [DataMember]
        public string Processing;
        [DataMember]
        public string Currency;
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        [DataMember]
        public string Reserve4;
        [DataMember]
        public string Reserve5;
        [DataMember]
        public string Reserve6;
        [DataMember]
        public string Reserve7;
       

    }

    /// <summary>
    /// Unlike the full form, this short form carries DeptSrcID itself; WLT_DEPT_SOURCE gets that ID
    /// only when wrapped in WLT_DEPT_SOURCE_GET.
    /// </summary>
    [DataContract]
    public class WLT_DEPT_SOURCE_INITIAL
    {
        [DataMember]
        public int DeptSrcID;
        [DataMember]
        public WLT_TRANS_SOURCE Source;
        [DataMember]
        public string DeptName;
    }
}
