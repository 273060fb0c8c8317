/*
 * Plain DataContract structs carry mail settings and reference-generation settings through
 * serialization. SMTP_INFO holds server connection values, MAIL_TEMPLATE a stored message with
 * copy lists, MAILER_PARAM one send request's recipients and template values, and GENERATE_REF_CFG
 * pairs a REF_TYPE with a length and a status. Being structs, they copy on assignment, but copies
 * still share the same List and Hashtable objects.
 */
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace StructNxLib {
	[DataContract]
	public struct SMTP_INFO
	{
		[DataMember]
		public string Server;
		[DataMember]
		public int Port;
		[DataMember]
		public int PartnerId;
		[DataMember]
		public string UserName;
		[DataMember]
		public string Password;
		[DataMember]
		public bool EnableSSL;
		[DataMember]
		public int Timeout;
	};

	[DataContract]
	public struct MAIL_TEMPLATE
	{
		[DataMember]
		public int MailID;
		[DataMember]
		public int DealerId;
		[DataMember]
		public string MailType;
		[DataMember]
		public string MailSubject;
		[DataMember]
		public string MailBody;
		[DataMember]
		public string MailTemplate;
		[DataMember]
		public List<string> lstCc;
		[DataMember]
		public List<string> lstBcc;
		[DataMember]
		public List<string> lstTemplate;
	};

	[DataContract]
	public struct MAILER_PARAM
	{
		[DataMember]
		public int Dealer;
		[DataMember]
		public int GroupId;
		[DataMember]
		public string MailType;
		[DataMember]
		public string Attachment;
		[DataMember]
		public Hashtable htTemplate;
		[DataMember]
		public List<string> lstCc;
		[DataMember]
		public List<string> lstTo;
		[DataMember]
		public List<string> lstBcc;
	};

	[DataContract]
	public struct GENERATE_REF_CFG
	{
		/// <summary>
		/// REF_TYPE aliases compare equal to their primaries, e.g. NUMERIC and NUM_SHORT both equal
		/// NUMERIC_SHORT (5).
		/// </summary>
		[DataMember]
		public REF_TYPE oType;

		[DataMember]
		public int Len;

		[DataMember]
		public ENABLE_DISABLE oStatus;
	};
}
