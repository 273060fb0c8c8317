/*
 * Three data contract classes carry wallet figures as plain public fields with no logic of their
 * own. Only members marked DataMember go through data contract serialization, so any check on the
 * values is left to the code that fills or reads them. The first two pair an account string with a
 * DateTime stamp, while the third holds only numbers.
 */
using StructNxLib;
using System;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    /// <summary>
    /// The data contract serializer builds instances without running field initializers, so the
    /// zeros here apply only to objects made with new. A member missing from incoming data still
    /// ends up at its type default, which is 0 for the numbers, null for Account and
    /// DateTime.MinValue for dtTm.
    /// </summary>
    [DataContract]
    public class WLT_SNAP_TM
    {
        [DataMember]
        public int Login = 0;                                  // 4 bytes - Int
        [DataMember]
        public int DBInst = 0;                                 // 4 bytes - Int
        [DataMember]
        public string Account;
        [DataMember]
        public double Balance = 0;                             // 8 bytes - double
        [DataMember]
        public double Min_Bal = 0;                             // 8 bytes - double
        [DataMember]
        public double Max_Bal = 0;                             // 8 bytes - double
        [DataMember]
        public double Pending = 0;                             // 8 bytes - double
        [DataMember]
        public DateTime dtTm;                              // 8 bytes - date
        [DataMember]
        public double Dept = 0;                                // 8 bytes - double
        [DataMember]
        public double Wdraw = 0;                               // 8 bytes - double
    };

    [DataContract]
    public class WLT_CB_INFO
    {
        [DataMember]
        public int Login = 0;                                  // 4 bytes - Int
        [DataMember]
        public string Account;
        [DataMember]
        public double Min = 0;                                 // 8 bytes - double
        [DataMember]
        public double Max = 0;                                 // 8 bytes - double
        [DataMember]
        public double Bal = 0;                                 // 8 bytes - double
        [DataMember]
        public DateTime dtTm;                              // 8 bytes - date
    }
    /// <summary>
    /// No field has an initializer, but each still starts at 0 by language default, so an unset
    /// count and a real zero look the same.
    /// </summary>
    [DataContract]
    public class WLT_RET_USER_TRANS
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public double Busi;
        [DataMember]
        public double Lot;
        [DataMember]
        public int Refer;
        [DataMember]
        public int Dept_WDraw;
    }
}
