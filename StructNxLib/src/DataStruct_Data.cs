using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace StructNxLib
{
   /// <summary>
   /// Every class here is a wire contract for DataContractSerializer. Each data member is sent
   /// under its field name, so renaming a field, or changing its type, breaks clients that still
   /// use the old name or type. No member sets Order, so members are written in ordinal
   /// alphabetical order of their names, not in source order.
   /// </summary>
   [DataContract]
   public class MQ_OPEN_POS
   {
      /// <summary>
      /// No member in this file sets IsRequired. When an incoming message omits a field, it keeps
      /// its default: 0 for numbers, null for strings and lists.
      /// </summary>
      [DataMember]
      public Int64 Acc;

      [DataMember]
      public Int64 Tkt;

      [DataMember]
      public String Sy;

      [DataMember]
      public TIMESTAMP_INFO dtOp;

      [DataMember]
      public BUY_SELL oBS;

      [DataMember]
      public Double Lt;

      [DataMember]
      public Double Cr_P;

      [DataMember]
      public Double Op_P;

      [DataMember]
      public Double SL_P;

      [DataMember]
      public Double TP_P;

      [DataMember]
      public Double Sw;

      [DataMember]
      public String Cm;

      [DataMember]
      public Double Pr;
   }

   [DataContract]
   public class CLOSED
   {
      /// <summary>
      /// Ticket is Int32 while DealId and MT4Account are Int64. A value above Int32.MaxValue
      /// (2147483647) cannot be carried in Ticket, so widening it is a contract change for every
      /// client.
      /// </summary>
      [DataMember]
      public Int32 Ticket;

      [DataMember]
      public Int64 DealId;

      [DataMember]
      public Int32 ManagerIndex;

      [DataMember]
      public Int32 MT4_MT5;

      [DataMember]
      public Int32 PositionId;

      [DataMember]
      public Int32 Trade_Balance;

      [DataMember]
      public OPEN_CLOSE uTradeFlag;

      [DataMember]
      public Int64 MT4Account;

      [DataMember]
      public String Symbol;

      [DataMember]
      public BUY_SELL oBSFlag;

      [DataMember]
      public Double Lot;

      [DataMember]
      public Double Open_Price;

      /// <summary>
      /// The open time is carried twice, as Open_Time text and as Open_Time_Sec. Nothing here keeps
      /// the two in step, so whoever fills one must fill the other.
      /// </summary>
      [DataMember]
      public String Open_Time;

      [DataMember]
      public Double Open_Time_Sec;


      [DataMember]
      public Double Close_Price;

      /// <summary>
      /// Close time is carried in three forms: Close_Time, Close_Time_Sec and Close_Time_MSSec. As
      /// with the open time, the producer is responsible for keeping them consistent.
      /// </summary>
      [DataMember]
      public String Close_Time;

      [DataMember]
      public Double Close_Time_Sec;

      [DataMember]
      public Double Close_Time_MSSec;


      [DataMember]
      public Double Timestamp;

      [DataMember]
      public Double Stop_Loss;

      [DataMember]
      public Double Target_Price;

      [DataMember]
      public Double Profit;

      [DataMember]
      public Double Commission;

      [DataMember]
      public Int32 Reason;

      [DataMember]
      public Double Taxes;

      [DataMember]
      public Double Swap;

      [DataMember]
      public String Comment;
   }

   [DataContract]
   public class TRANS_RECEIPT
   {
      /// <summary>
      /// The member name MT4Accont is part of the wire contract as spelled. Correcting the spelling
      /// changes the serialized element name and breaks existing peers.
      /// </summary>
      [DataMember]
      public Int64 MT4Accont;

      [DataMember]
      public Int32 Ticket;

      [DataMember]
      public Double Balance;

      [DataMember]
      public Double Equity;

      [DataMember]
      public Double Credit;

      [DataMember]
      public Double Margin;

      [DataMember]
      public Double FreeMargin;

      /// <summary>
      /// ERR_MSG and ADM_MSG are plain strings. Either may arrive null when the sender did not set
      /// it, so readers should not assume an empty string.
      /// </summary>
      [DataMember]
      public String ERR_MSG;

      [DataMember]
      public String ADM_MSG;
   }

   [DataContract]
   public class MT_LOGIN_ADM
   {
      /// <summary>
      /// Key is the validation value that other request types point back to through their seealso
      /// references. It travels in clear alongside AC and PWD within this contract.
      /// </summary>
      [DataMember]
      public String Key;

      [DataMember]
      public Int64 AC;

      [DataMember]
      public String PWD;
   }

   [DataContract]
   public class MT_ONLINE_USERS
   {
      [DataMember]
      public Int64 AC;

      [DataMember]
      public String GP;

      [DataMember]
      public String NM;

      [DataMember]
      public String CY;

      [DataMember]
      public String Ct;

      [DataMember]
      public String Tm;

      [DataMember]
      public String Ip;

      [DataMember]
      public Double Bl;

      [DataMember]
      public Double Eq;

      [DataMember]
      public String Cu;
   }

   [DataContract]
   public class MT_EXPOSURE
   {
      [DataMember]
      public String Symbol;

      [DataMember]
      public Double Vol;

      [DataMember]
      public Double Rate;

      [DataMember]
      public Double USD;

      [DataMember]
      public Double Net;

      [DataMember]
      public Double VolClnt;
   }

   [DataContract]
   public class MT_USER_EDIT
   {
      [DataMember]
      public Int64 AC;

      [DataMember]
      public String NF;

      [DataMember]
      public String NL;

      [DataMember]
      public String E;

      [DataMember]
      public String P;

      [DataMember]
      public String A;

      [DataMember]
      public String C;

      [DataMember]
      public String S;

      [DataMember]
      public String CY;

      [DataMember]
      public String Z;

      [DataMember]
      public Int32 LV;


      [DataMember]
      public Int32 MI;

      [DataMember]
      public ENABLE_DISABLE oEA;

      [DataMember]
      public ENABLE_DISABLE oEP;

      [DataMember]
      public ENABLE_DISABLE oET;
   }

   [DataContract]
   public class MT_USER_ACC_SNAP
   {
      /// <summary>
      /// A null lstAcc and an empty lstAcc serialize differently. Consumers should handle both
      /// cases.
      /// </summary>
      [DataMember]
      public List<MT_USER_ACC> lstAcc;
   }

   [DataContract]
   public class MT_USER_ACC
   {
      [DataMember]
      public Int64 AC;

      [DataMember]
      public String Ft;

      [DataMember]
      public Double AB;

      [DataMember]
      public Double AE;
   }

   [DataContract]
   public class MT_USERS
   {
      [DataMember]
      public Int64 AC;

      [DataMember]
      public String NF;

      [DataMember]
      public String NL;

      [DataMember]
      public String E;


      [DataMember]
      public String P;

      [DataMember]
      public String A;

      [DataMember]
      public String C;

      [DataMember]
      public String S;

      [DataMember]
      public String CY;

      [DataMember]
      public String Z;

      [DataMember]
      public Int32 LV;

      [DataMember]
      public String GP;


      [DataMember]
      public ENABLE_DISABLE oEA;

      [DataMember]
      public ENABLE_DISABLE oEP;

      [DataMember]
      public ENABLE_DISABLE oET;

      /// <summary>
      /// oE_API appears only here and not in MT_USER_EDIT. That edit contract therefore cannot
      /// carry this flag.
      /// </summary>
      [DataMember]
      public ENABLE_DISABLE oE_API;


      [DataMember]
      public Double AB;

      [DataMember]
      public Double ACr;

      [DataMember]
      public Double AE;

      [DataMember]
      public Double AM;

      [DataMember]
      public Double AMf;

      [DataMember]
      public Double FPl;

      [DataMember]
      public Double ACo;


      [DataMember]
      public String Re;

      [DataMember]
      public String LA;

      [DataMember]
      public String LIP;

      [DataMember]
      public String CM;

      [DataMember]
      public String Com;


   }

   [DataContract]
   public class POSITION
   {
      [DataMember]
      public Int64 PosID;

      [DataMember]
      public Int64 OrdID;

      [DataMember]
      public Int64 Deal;

      [DataMember]
      public String Symbol;

      [DataMember]
      public Double Lot; 

      [DataMember]
      public Double Open;

      [DataMember]
      public Double Close; 

      [DataMember]
      public Double OpenTm; 

      [DataMember]
      public Double CloseTm;

      [DataMember]
      public Double PL;

      [DataMember]
      public Double SL;

      [DataMember]
      public Double TP;

      [DataMember]
      public Double SWAP;

      [DataMember]
      public Double CHARGES;
   }

   [DataContract]
   public class MQ_SYMBOL_Q
   {
      [DataMember]
      public String Symbol;

      [DataMember]
      public String Info;

      [DataMember]
      public Int32 Contract;

      [DataMember]
      public Int32 Digit;

      [DataMember]
      public Int32 Level;
   }

   [DataContract]
   public class MQ_SYMBOL
   {
      [DataMember]
      public String Desc;

      [DataMember]
      public String Symbol;

      [DataMember]
      public Double Spread;
      
      [DataMember]
      public Int32 Spread_Diff;
      
      [DataMember]
      public Double Swap_Long;
     
      [DataMember]
      public Double Swap_Short;
     
      [DataMember]
      public Double Tick_Size;
      
      [DataMember]
      public Double Tick_Value;
      
      [DataMember]
      public Int32 Digit; 
      
      [DataMember]
      public Int32 ContractSize;
   }

   [DataContract]
   public class MQ_ADM_SEC_SYMBOLS
   {
      /// <summary>
      /// The member name Secrity is part of the wire contract as spelled. Renaming it breaks
      /// existing peers.
      /// </summary>
      [DataMember]
      public String Secrity;

      [DataMember]
      public List<MQ_ADM_SECU_INFO> lstSecu;

   }

   [DataContract]
   public class MQ_ADM_SECU
   {
      [DataMember]
      public List<String> lstSecu;
   }

   [DataContract]
   public class MQ_ADM_SECU_INFO
   {
      [DataMember]
      public String Symbol;

      [DataMember]
      public String Desc;
   }

   [DataContract]
   public class MQ_ADM_SECU_SYMBOL
   {
      [DataMember]
      public List<String> lstSecu;

      /// <summary>
      /// The space inside the generic brackets has no effect, because the element type is
      /// MQ_ADM_SYMBOL.
      /// </summary>
      [DataMember]
      public List< MQ_ADM_SYMBOL> lstSymbols;
   }


   [DataContract]
   public class MQ_ADM_SYMBOL_v2
   {
      [DataMember]
      public string sy;

      [DataMember]
      public string Sh;

      [DataMember]
      public string Dc;

      [DataMember]
      public string Ic;

      /// <summary>
      /// The DataMember attribute on the next line, separated from it by a blank line, still
      /// applies to CntSize. The same holds for Ex below; attributes attach across blank lines.
      /// </summary>
      [DataMember]
      public UInt32 Dts;
      [DataMember]

      public Int32  CntSize;

      [DataMember]
      public EnCalcMode  CTy;
      [DataMember]

      public EN_EXECUTION_MODE Ex;
   }

   [DataContract]
   public class MQ_ADM_SYMBOL
   {
      /// <summary>
      /// sy                 
      /// </summary>
      [DataMember]
      public String sy;

      /// <summary>
      /// Vendor Specific Path
      /// </summary>
      [DataMember]
      public String SymbolPath;

      [DataMember]
      public String Desc;

      /// <summary>
      /// MQ_ADM_SYMBOL stores Digits as UInt32 and Contractsize as Double. MQ_SYMBOL, by contrast,
      /// uses Int32 for both Digit and ContractSize. Code that maps between the two must convert
      /// these types, and negative or fractional values do not survive the conversion.
      /// </summary>
      [DataMember]
      public UInt32 Digits;

      [DataMember]
      public EnCalcMode CalcType;

      [DataMember]
      public EN_EXECUTION_MODE Execution;

      [DataMember]
      public EN_TRADE_MODE Trade;

      [DataMember]
      public Double Contractsize;

      [DataMember]
      public Double Tickvalue;

      [DataMember]
      public Double Ticksize;
   }


   [DataContract]
   public class MQ_ADM_SYMBOL_COM_ADD
   {
      [DataMember]
      public Int32 Flag;

      /// <summary>
      /// The type of oSymbolInfo is not declared in this file. Its contract must be known to the
      /// serializer for this class to serialize.
      /// </summary>
      [DataMember]
      public MQ_ADM_SYMBOL_COM oSymbolInfo;
   }

  [DataContract]
   public class MQ_DEL_DEAL_PARAM
   {
      /// <summary>                        
      /// Validation key <seealso cref="MT_LOGIN_ADM.Key"/>.   
      /// </summary>
      [DataMember]
      public String Key;

      /// <summary>
      /// Account
      /// </summary>
      [DataMember]
      public Int64 Account;

      /// <summary>
      /// Deal ID
      /// </summary>
      [DataMember]
      public Int64 DealID;

      /// <summary>
      /// Acting MID
      /// </summary>
      [DataMember]
      public Int32 MID;
   }

   [DataContract]
   public class MQ_MGR_TRANS_HIS
   {
      /// <summary>
      /// Time
      /// </summary>
      [DataMember]
      public String Tm;

      /// <summary>
      /// Amount
      /// </summary>
      [DataMember]
      public Double Amount;

      /// <summary>
      /// Deal Id
      /// </summary>
      [DataMember]
      public Int64 DealID;

      /// <summary>
      /// Balance or Credit. 
      /// </summary>
      [DataMember]
      public BALANCE_CREDIT oBal_Cre;

   }

   [DataContract]
   public class MQ_MGR_ORDER
   {
      /// <summary>
      /// Time
      /// </summary>
      [DataMember]
      public String Tm;

      /// <summary>
      /// Order Id
      /// </summary>
      [DataMember]
      public Int64 OiD;

      /// <summary>
      /// Position Id
      /// </summary>
      [DataMember]
      public Int64 PiD;

      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      ///  Buy or Sell. <seealso cref="BUY_SELL"/>.
      /// </summary>
      [DataMember]
      public Int32 BS_CR;

      /// <summary>
      /// In or Out. <seealso cref="DEAL_IN_OUT"/>.   
      /// </summary>
      [DataMember]
      public DEAL_IN_OUT oINT;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vo;

      /// <summary>
      /// Volume closed
      /// </summary>
      [DataMember]
      public Double Vc;

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double Pr;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// TP
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Comment
      /// </summary>
      [DataMember]
      public String Cmt;

      /// <summary>
      /// State
      /// </summary>
      [DataMember]
      public Int32 State;
   }

   [DataContract]
   public class MQ_MGR_DEAL
   {
      /// <summary>
      /// Time
      /// </summary>
      [DataMember]
      public String Tm;

      /// <summary>
      /// Deal Id
      /// </summary>
      [DataMember]
      public Int64 DiD;

      /// <summary>
      /// Order Id
      /// </summary>
      [DataMember]
      public Int64 OiD;

      /// <summary>
      /// Position Id
      /// </summary>
      [DataMember]
      public Int64 PiD;

      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      ///  Buy or Sell. <seealso cref="BUY_SELL"/>.
      /// </summary>
      [DataMember]
      public Int32 BS_CR;

      /// <summary>
      /// In or Out. <seealso cref="DEAL_IN_OUT"/>.   
      /// </summary>
      [DataMember]
      public DEAL_IN_OUT oINT;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vo;

      /// <summary>
      /// Volume closed
      /// </summary>
      [DataMember]
      public Double Vc;

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double Pr;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// TP
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Profit
      /// </summary>
      [DataMember]
      public Double Po;

      /// <summary>
      /// Comment
      /// </summary>
      [DataMember]
      public String Cmt;

      /// <summary>
      /// Fee
      /// </summary>
      [DataMember]
      public Double Fe;

      /// <summary>
      /// Swap
      /// </summary>
      [DataMember]
      public Double Sw;
   }

   [DataContract]
   public class MQ_ADM_POS_AT
   {
      /// <summary>
      /// Account
      /// </summary>
      [DataMember]
      public Int64 Ac;

      /// <summary>
      /// List of positions
      /// </summary>
      [DataMember]
      public List<MQ_ADM_POS> lstPos;



   }

   [DataContract]
   public class MQ_ADM_PENDING_POS
   {
      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      /// Time initiate
      /// </summary>
      [DataMember]
      public String TmO;

      /// <summary>
      /// Login
      /// </summary>
      [DataMember]
      public Int64 L;

      /// <summary>
      /// Order Id
      /// </summary>
      [DataMember]
      public Int64 Ord;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double V;

      /// <summary>
      /// Volume Close
      /// </summary>
      [DataMember]
      public Double Vc;

      /// <summary>
      /// Buy/Sell
      /// </summary>
      [DataMember]
      public Int32 BS;

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double P;

      /// <summary>
      /// Price trigger
      /// </summary>
      [DataMember]
      public Double PTr;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// TP
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Swap
      /// </summary>
      [DataMember]
      public Double Sw;

      /// <summary>
      /// Reason
      /// </summary>
      [DataMember]
      public Int32 Re;

      /// <summary>
      /// Comment
      /// </summary>
      [DataMember]
      public String Cm;
   }

   [DataContract]
   public class MQ_ADM_POS
   {
      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      /// Time initiate
      /// </summary>
      [DataMember]
      public String TmO;

      /// <summary>
      /// Time closed
      /// </summary>
      [DataMember]
      public String TmC;

      /// <summary>
      /// Login
      /// </summary>
      [DataMember]
      public Int64 L;

      /// <summary>
      /// Position Id
      /// </summary>
      [DataMember]
      public Int64 Pos; 

      /// <summary>
      /// Order Id
      /// </summary>
      [DataMember]
      public Int64 Ord; 

      /// <summary>
      /// Deal Id
      /// </summary>
      [DataMember]
      public Int64 Del;

      /// <summary>
      /// Buy/Sell
      /// </summary>
      [DataMember]
      public Int32 BS;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double V; 

      /// <summary>
      /// Volume Close
      /// </summary>
      [DataMember]
      public Double Vc;

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double P;

      /// <summary>
      /// Price Close
      /// </summary>
      [DataMember]
      public Double PC;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// TP
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Swap
      /// </summary>
      [DataMember]
      public Double Sw;

      /// <summary>
      /// Commission
      /// </summary>
      [DataMember]
      public Double Com;

      /// <summary>
      /// Fee
      /// </summary>
      [DataMember]
      public Double Fe;

      /// <summary>
      /// Reason
      /// </summary>
      [DataMember]
      public Int32 Re;
      
      /// <summary>
      /// Profit
      /// </summary>
      [DataMember]
      public Double Pr;

      /// <summary>
      /// Comment
      /// </summary>
      [DataMember]
      public String Cm;
   }

   [DataContract]
   public class MT_TRD_RESP
   {
      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;      // Symbol

      /// <summary>
      /// Account number
      /// </summary>
      [DataMember]
      public Int64 AC;

      /// <summary>
      /// Position Id
      /// </summary>
      [DataMember]
      public Int64 PiD;      // Position ID

      /// <summary>
      /// Close Deal Id
      /// </summary>
      [DataMember]
      public Int64 DiD;

      /// <summary>
      /// Open Order Id
      /// </summary>
      [DataMember]
      public Int64 OiD;

      /// <summary>
      /// Trd type
      /// </summary>
      [DataMember]
      public String TT;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vl;      // Executed volume.

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double Pr;      // Executed price.
   }

   [DataContract]
   public class MT_TRD_POS_RESP
   {
      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;      // Symbol

      /// <summary>
      /// Account number
      /// </summary>
      [DataMember]
      public Int64 AC;

      /// <summary>
      /// Position Id
      /// </summary>
      [DataMember]
      public Int64 PiD;

      /// <summary>
      /// DealOpen Id
      /// </summary>
      [DataMember]
      public Int64 DOiD;

      /// <summary>
      /// DealClose Id
      /// </summary>
      [DataMember]
      public Int64 DCiD;

      /// <summary>
      /// OrderOpen Id
      /// </summary>
      [DataMember]
      public Int64 OOiD;

      /// <summary>
      /// OrderClose Id
      /// </summary>
      [DataMember]
      public Int64 OCiD;

      /// <summary>
      /// Time Open
      /// </summary>
      [DataMember]
      public String OTm;

      /// <summary>
      /// Time Close
      /// </summary>
      [DataMember]
      public String Ctm;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vl;      // Executed volume.

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double Pr;      // Executed price.

   }

   [DataContract]
   public class MT_TRD_POS_REQ
   {
      /// <summary>
      /// Account number
      /// </summary>
      [DataMember]
      public Int64 AC;            

      /// <summary>
      /// Outstanding requests-responses id.
      /// </summary>
      [DataMember]
      public Int32 ORe;

      /// <summary>
      /// Close Position id
      /// </summary>
      [DataMember]
      public Int32 CT;

      /// <summary>
      /// Acting MID
      /// </summary>
      [DataMember]
      public Int32 MI;          
      
      /// <summary>
      /// Buy/Sell
      /// </summary>
      [DataMember]
      public Int32 BS;          

      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      /// Open Comment
      /// </summary>
      [DataMember]
      public String CmO;

      /// <summary>
      /// Close Comment
      /// </summary>
      [DataMember]
      public String CmC;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vl;

      /// <summary>
      /// Price Open
      /// </summary>
      [DataMember]
      public Double PrO;

      /// <summary>
      /// Price Close
      /// </summary>
      [DataMember]
      public Double PrC;

      /// <summary>
      /// Profit expected
      /// </summary>
      [DataMember]
      public Double Pro;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// Tp
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Time Open
      /// </summary>
      [DataMember]
      public String OTm;

      /// <summary>
      /// Time Close
      /// </summary>
      [DataMember]
      public String CTm;
   }

   [DataContract]
   public class MT_TRD_REQ
   {
      /// <summary>
      /// Account number
      /// </summary>
      [DataMember]
      public Int64 AC;                 

      /// <summary>
      /// Outstanding requests-responses id.
      /// </summary>
      [DataMember]
      public Int32 ORe;                

      /// <summary>
      /// Position id
      /// </summary>
      [DataMember]
      public Int64 CT;                 
    
      /// <summary>
      /// Acting MID
      /// </summary>
      [DataMember]
      public Int32 MI;

      /// <summary>
      /// Open Close flag
      /// </summary>
      [DataMember]
      public Int32 OC;

      /// <summary>
      /// Buy/Sell 
      /// </summary>
      [DataMember]
      public Int32 BS;

      /// <summary>
      /// Symbol
      /// </summary>
      [DataMember]
      public String Sy;

      /// <summary>
      /// Comment
      /// </summary>
      [DataMember]
      public String Cm;

      /// <summary>
      /// Volume
      /// </summary>
      [DataMember]
      public Double Vl;

      /// <summary>
      /// Price
      /// </summary>
      [DataMember]
      public Double Pr;

      /// <summary>
      /// Profit
      /// </summary>
      [DataMember]
      public Double Po;

      /// <summary>
      /// SL
      /// </summary>
      [DataMember]
      public Double SL;

      /// <summary>
      /// Tp
      /// </summary>
      [DataMember]
      public Double TP;

      /// <summary>
      /// Time
      /// </summary>
      [DataMember]
      public String TT;

     }

   [DataContract]
   public class MQ_ADM_POD_PARAM
   {
      /// <summary>
      /// Returning Account Parameter
      /// </summary>
      [DataMember]
      public Int64 Account;

      /// <summary>
      /// Date From
      /// </summary>
      [DataMember]
      public String dtFrom;

      /// <summary>
      /// Date To
      /// </summary>
      [DataMember]
      public String dtTo;

      /// <summary>
      /// Acting Manager
      /// </summary>
      [DataMember]
      public Int32 ManagerIndex;

   }

   [DataContract]
   public class MQ_MGR_DATA_REQ_BY_ID
   {
      [DataMember]
      public String Key;

  
      [DataMember]
      public Int32 ManagerIndex;
   }

   [DataContract]
   public class MQ_MGR_DATA_REQ_BY_MID
   {
      [DataMember]
      public String Key;

  
      /// <summary>
      /// ManagerID
      /// </summary>
      [DataMember]
      public Int32 ManagerID;
   }

   [DataContract]
   public class MQ_MGR_DATA_REQ_BY_TAG
   {
      [DataMember]
      public String Key;

   
      /// <summary>
      /// ManagerID
      /// </summary>
      [DataMember]
      public Int32 ManagerID;

      /// <summary>
      ///  Unhashed client id.
      /// </summary>
      [DataMember]
      public String Tag;
   }

   [DataContract]
   public class MQ_MGR_DATA_REQ_BY_GRP
   {
      [DataMember]
      public String Key;
    
      /// <summary>
      /// List of unique group names.
      /// </summary>
      [DataMember]
      public List<String> lstGrp;


   }

   [DataContract]
   public class MQ_MGR_GRP_SYMBOL
   {
      /// <summary>
      /// Security file name
      /// </summary>
      [DataMember]
      public String Secu;

      /// <summary>
      /// Symbol Name
      /// </summary>
      [DataMember]
      public String Symbol;
   }

}
