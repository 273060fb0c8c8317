/*
 * Payment and messaging enums live in Struct_Master, a namespace C# keeps apart from STRUCT_MASTER
 * because of the case difference, so code that uses both needs both using directives; none of
 * these enums has a zero member.
 */
using System.Runtime.Serialization;

namespace Struct_Master
{
    [DataContract]
    public enum PY_TRANS_FILTER_TYPE
    {
        [EnumMember]
        STATUS = 1,
        [EnumMember]
        REFER = 2
    }

    [DataContract]
    public enum PY_TRANS_STATUS
    {
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        APPROVED = 2,
        [EnumMember]
        REJECTED = 3,
        [EnumMember]
        PROGRESS = 4
    }

    [DataContract]
    public enum WHTS_STATUS
    {
        [EnumMember]
        OTP_UN_VERIFIED = 1,
        [EnumMember]
        OTP_VERIFIED = 2
    }
}
