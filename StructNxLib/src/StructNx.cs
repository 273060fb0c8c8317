using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    //--- identifies routing table action
    [DataContract]
    public enum EN_ROUTE_ACTION : int
    {
        /// <summary>
        /// Codes 0-4 change the request (delay it or clear SL/TP). Codes from 1001 decide how the
        /// request is handled (dealer, reject, requote, confirm, cancel). New actions should keep
        /// to the matching range.
        /// </summary>
        [EnumMember]
        ACTION_DELAY_TIME = 0,          //--- Задержка ответа брокера
        [EnumMember]
        ACTION_DELAY_TICK = 1,          //--- Задерджка ответа брокера в тиках
        [EnumMember]
        ACTION_CLEAR_TP = 2,            //--- Обнулить TP
        [EnumMember]
        ACTION_CLEAR_SL = 3,            //--- Обнуить SL
        [EnumMember]
        ACTION_CLEAR_SLTP = 4,          //--- Обнуить SL и TP
        [EnumMember]
        ACTION_DEALER = 1001,          //--- Создать запрос на котировку диллера
        [EnumMember]
        ACTION_DEALER_ONLINE = 1002,          //--- Передать клиенту котировку и создать запрос диллера
        [EnumMember]
        ACTION_REJECT = 1003,          //--- Отклонить сделку
        [EnumMember]
        ACTION_REQUOTE = 1004,          //--- Сделать переквотировку
        [EnumMember]
        ACTION_CONFIRM_CLIENT = 1005,          //--- Запросить подтверждение
        /// <summary>
        /// Both confirmation codes are kept. 1005 is the older code and 1006 is the one used on the
        /// client, so neither number can be reused.
        /// </summary>
        [EnumMember]
        ACTION_CONFIRM_MARKET = 1006,          //--- Запросить подтверждение рыночной цены 1005 = старый код, 1006 = что на клиенте
        [EnumMember]
        ACTION_CANCEL_ORDER = 1007,          //--- Удалить отложенный ордер
};

    //--- routing conditions
    [DataContract]
    public enum EN_ROUTE_CONDITION : int
    {
        /// <summary>
        /// Condition codes are grouped by thousands. Below 1000: request and order fields. 1000s:
        /// client account fields. 2000s: account money. 3000s: daily counters. 4000s: open
        /// positions and orders. 5000: symbol data. A new condition should take the next free code
        /// in its group.
        /// </summary>
        [EnumMember]
        CONDITION_DATETIME = 0,                             //--- Дата начала срабатывания условий
        [EnumMember]
        CONDITION_SYMBOL = 1,                             //--- Инструмент
        [EnumMember]
        CONDITION_VOLUME = 2,                             //--- Объем
        [EnumMember]
        CONDITION_MARKET_DEVIATION = 3,                             //--- Разница со сделкой на рынке в пунктах цены
        [EnumMember]
        CONDITION_TIME = 4,                             //--- Время начала срабатывания условий
        [EnumMember]
        CONDITION_WEEKDAY = 5,                             //--- День недели для срабатывания условий
        [EnumMember]
        CONDITION_COMMENT = 6,                             //--- комментарий ордера Имя  Функционал Описание
        [EnumMember]
        CONDITION_EXPERT = 7,                             //--- Магическое число, исторически Expert
        [EnumMember]
        CONDITION_SIGNAL = 8,                             //--- Признак источника сделки
        [EnumMember]
        CONDITION_DEALER_LOGIN = 9,                             //--- Принадлежность логина определённой группе
        [EnumMember]
        CONDITION_SOURCE_LOGIN = 10,                            //--- Логин клиента
        [EnumMember]
        CONDITION_MARKET_DEVIATION_SPR = 11,       //--- Разница в спредах от рыночной сделки в пунктах цены
        [EnumMember]
        CONDITION_GAP = 12,       //--- Defines that request price has a gap relative to previous bid {greater than specified symbol spread) 
        [EnumMember]
        CONDITION_PRICE = 13,       //--- Defines that price of new position(considering takefrofit and stoploss) is Profit or Loss
        [EnumMember]
        CONDITION_VALUE = 14,       //--- тип актива 
        [EnumMember]
        CONDITION_LOGIN = 1000,                        //--- Логин клиента
        [EnumMember]
        CONDITION_GROUP = 1001,                        //--- Группа клиента
        [EnumMember]
        CONDITION_COUNTRY = 1002,                        //--- Страна клиента
        [EnumMember]
        CONDITION_CITY = 1003,                        //--- Город пользователя
        [EnumMember]
        CONDITION_COLOR = 1004,                        //--- Блокировка счета пользователя
        [EnumMember]
        CONDITION_LEVERAGE = 1005,                        //--- Кредитное плечо пользователя
        [EnumMember]
        CONDITION_COMMENT_CLIENT = 1006,                        //--- Комментарий пользователя
        [EnumMember]
        CONDITION_ZIPCODE = 1007,                        //--- Почтовый индекс пользователя 
        [EnumMember]
        CONDITION_STATUS = 1008,                        //--- Статус пользователя
        [EnumMember]
        CONDITION_MARGIN = 2000,                        //--- Залоговый баланс
        [EnumMember]
        CONDITION_MARGIN_LEVEL = 2001,                        //--- Уровень маржи
        [EnumMember]
        CONDITION_MARGIN_FREE = 2002,                        //--- Свободная маржа
        [EnumMember]
        CONDITION_EQUITY = 2003,                        //--- Средства
        [EnumMember]
        CONDITION_BALANCE = 2004,                        //--- Баланс
        [EnumMember]
        CONDITION_PROFIT = 2005,                        //--- Нереализованная прибыль
        [EnumMember]
        CONDITION_DAILY_DEALS = 3000,                        //--- Количество сделок за день
        [EnumMember]
        CONDITION_DAILY_DEALS_PERIOD = 3001,                        //--- Количество сделок за день
        [EnumMember]
        CONDITION_DAILY_PROFIT = 3002,                        //--- Прибыток за предыдущий день
        [EnumMember]
        CONDITION_POSITION_VOLUME = 4000,                        //--- Общий объём открытых позиций клиента
        [EnumMember]
        CONDITION_POSITION_PROFIT = 4001,                        //--- Cуммарная нереализованная прибыль по открытым позициям клиента 
        [EnumMember]
        CONDITION_POSITION_AGE = 4002,                        //--- Возраст позиции
        [EnumMember]
        CONDITION_POSITION_MODIFY_TIME = 4003,                        //--- Время последнего изменения открытой позиции
        [EnumMember]
        CONDITION_POSITION_AVERAGE_TIME = 4004,                        //--- Среднее время существования позиций клиента
        [EnumMember]
        CONDITION_POSITION_TOTAL = 4005,                        //--- Количество открытых позиций клиента
        [EnumMember]
        CONDITION_POSITION_TOTAL_SYMBOL = 4006,                        //--- Количество открытых позиций клиента по заданному инструменту
        [EnumMember]
        CONDITION_ORDER_TOTAL = 4007,                        //--- Количество отложенных ордеров
        [EnumMember]
        CONDITION_ORDER_TOTAL_SYMBOL = 4008,                        //--- Количество отложенных ордеров по заданному инструменту
        [EnumMember]
        CONDITION_POSITION_SL_TOUCHED = 4009,                        //--- Уровень StopLoss позиции достигнут
        [EnumMember]
        CONDITION_POSITION_TP_TOUCHED = 4010,                        //--- Уровень TakeProfit позиции достигнут
        [EnumMember]
        CONDITION_ORDER_SL_TOUCHED = 4011,                        //--- Уровень StopLoss отложенного ордера достигнут
        [EnumMember]
        CONDITION_ORDER_TP_TOUCHED = 4012,                        //--- Уровень TakeProfit отложенного ордера достигнут
        [EnumMember]
        CONDITION_ORDER_ENTRY_IN = 4013,                        //--- Входящая сделка (вход в позицию)
        [EnumMember]
        CONDITION_ORDER_ENTRY_OUT = 4014,                        //--- Выходящая сделка (выход из позиции)
        [EnumMember]
        CONDITION_POSITION_VALUE = 4015,                        //--- тип активов позиции суммарная стоимость открытых позиций
        [EnumMember]
        CONDITION_SYMBOL_SPREAD = 5000                         //--- Spread
    };

    //--- type for rule
    [DataContract]
    public enum EN_CONDITION_RULE : int
    {
        /// <summary>
        /// Each rule compares the observed value Y (left side) against the configured data (right
        /// side). GREATER means Y &gt; data, not data &gt; Y.
        /// </summary>
        [EnumMember]
        RULE_EQ = 0,            //--- У == Data
        [EnumMember]
        RULE_NOT_EQ = 1,            //--- У != Данные
        [EnumMember]
        RULE_GREATER = 2,            //--- У > Данные
        [EnumMember]
        RULE_NOT_LESS = 3,            //--- Y >= Данные
        [EnumMember]
        RULE_LESS = 4,            //--- Y<Данные 
        [EnumMember]
        RULE_NOT_GREATER = 5,           //--- Y <= Данные 
    };


    //--- type for value
    [DataContract]
    public enum EN_CONDITION_TYPE : int
    {
        /// <summary>
        /// Tells how a condition's stored value is to be read and compared. TYPE_NONE (0) is also
        /// what an unset field holds.
        /// </summary>
        [EnumMember]
        TYPE_NONE = 0,
        [EnumMember]
        TYPE_STRING = 1,
        [EnumMember]
        TYPE_INT = 2,
        [EnumMember]
        TYPE_UINT = 3,
        [EnumMember]
        TYPE_DOUBLE = 4,
        [EnumMember]
        TYPE_COLOR = 5,
        [EnumMember]
        TYPE_MONEY = 6,
        [EnumMember]
        TYPE_VOLUME = 7,
        [EnumMember]
        TYPE_DATETIME = 8,
        [EnumMember]
        TYPE_LEVERAGE = 9,
        [EnumMember]
        TYPE_BOOL = 10,
        [EnumMember]
        TYPE_TIME = 11,
        [EnumMember]
        TYPE_WEEKDAY = 12,
    };

    //--- options to define suitable routes
    [DataContract]
    public enum EN_ROUTE_FLAGS : int
    {
        /// <summary>
        /// Values other than REQUEST_NONE and REQUEST_ALL are single powers of two, so route
        /// filters are combined with bitwise OR and tested with AND. For example, REQUEST_INSTANT |
        /// REQUEST_MARKET = 12. A new member must take an unused bit so it does not alias an
        /// existing one.
        /// </summary>
        [EnumMember]
        REQUEST_NONE = 0,                    //--- все в ноль - вообще не используем маршрутизацию
        /// <summary>
        /// Marked as unused, but the bit is still counted in REQUEST_ALL.
        /// </summary>
        [EnumMember]
        REQUEST_PRICE = 1,                    //--- НЕ ИСПОЛЬЗУЕТСЯ !!! Запрос цены
        [EnumMember]
        REQUEST_REQUEST = 2,                    //--- Запрос котировки ТС по рыночным ценам
        /// <summary>
        /// This number was earlier used under the name REQUEST_REQUOTE, so stored values of 4 mean
        /// instant execution.
        /// </summary>
        [EnumMember]
        REQUEST_INSTANT = 4,                    //--- Немедленное исполнение ОЛД Instant !!!! REQUEST_REQUOTE - имя ранее - совпадение по номеру
        [EnumMember]
        REQUEST_MARKET = 8,                    //--- Исполнение по Рыночным ценам, с попыткой учета ликвидности (Переиначить на исполнение по рынку - но в случае объемов)
        [EnumMember]
        REQUEST_EXCHANGE = 16,                   //--- Исполнение по Рыночным ценам, естественной ликвидности
        [EnumMember]
        REQUEST_PENDING = 32,                   //--- Метод работы с отложенными ордами
        [EnumMember]
        REQUEST_SLTP = 64,                   //--- Модификация Уровней SL и TP
        [EnumMember]
        REQUEST_MODIFY = 128,                  //--- Модификация отложенного ордера
        [EnumMember]
        REQUEST_REMOVE = 256,                  //--- Удаление отложенного ордера
        [EnumMember]
        REQUEST_ACTIVATE = 512,                  //--- Активация 
        [EnumMember]
        REQUEST_STOPLIMIT = 1024,                 //--- Stop Limit
        [EnumMember]
        REQUEST_SL = 2048,                 //--- Stop Loss 
        [EnumMember]
        REQUEST_TP = 4096,                 //--- Take Profit
        [EnumMember]
        REQUEST_STOPOUT_ORDER = 8192,                 //--- Stopout Отложенного ордера
        [EnumMember]
        REQUEST_STOPOUT_POSITION = 16384,                //--- Stopout Позиции
        [EnumMember]
        REQUEST_EXPIRATION = 32768,                //--- Истечение срока исполнения ожидаемого ордера
        [EnumMember]
        REQUEST_DEALER_POS_EXECUTE = 65536,                //--- Команда от Диллера - Исполнение позиции
        [EnumMember]
        REQUEST_DEALER_ORD_PENDING = 131072,               //--- Команда от Диллера - Создание отложенного ордера
        [EnumMember]
        REQUEST_DEALER_POS_MODIFY = 262144,               //--- Команда от Диллера - Модификация позиции
        [EnumMember]
        REQUEST_DEALER_ORD_MODIFY = 524288,               //--- Команда от Диллера - Модификация отложенного ордера
        [EnumMember]
        REQUEST_DEALER_ORD_REMOVE = 1048576,              //--- Команда от Диллера - Удаление отложенного ордера
        [EnumMember]
        REQUEST_DEALER_ORD_ACTIVATE = 2097152,              //--- Команда от Диллера - Актнивация отложенного ордера
        [EnumMember]
        REQUEST_DEALER_ORD_SLIMIT = 4194304,              //--- Команда от Диллера - Актнивация limit ордер
        [EnumMember]
        REQUEST_DEALER_CLOSE_BY = 8388608,              //--- Команда от Диллера - Закрытие встречной позиции
        [EnumMember]
        REQUEST_CLOSE_BY = 16777216,             //--- Закрытие встречной позиции
        /// <summary>
        /// REQUEST_ALL is 33554431, which is 2^25 - 1: every bit from 1 (REQUEST_PRICE) up to
        /// 16777216 (REQUEST_CLOSE_BY). A flag added above bit 24 is not covered until this value
        /// is raised to the next 2^n - 1.
        /// </summary>
        [EnumMember]
        REQUEST_ALL = 33554431
    };

    //--- groups commission
    [DataContract]
    public enum EN_GRP_COMMISSION : int
    {
        [EnumMember]
        COMM_STANDARD = 0,                    //--- стандартные комиссионные
        [EnumMember]
        COMM_AGENT = 1,                    //--- агентские комиссионные
        [EnumMember]
        COMM_FEE = 2                     //--- комиссионные по организации внесения/вывода средств
    };

    //--- commission charge modes
    [DataContract]
    public enum EN_GRP_COMM_CHARGE : int
    {
        [EnumMember]
        COMM_CHARGE_DAILY = 0,                    //--- ежедневное начисление
        [EnumMember]
        COMM_CHARGE_MONTHLY = 1,                    //--- ежемесячное начисление
        [EnumMember]
        COMM_CHARGE_INSTANT = 2                     //--- начисление немедленно
    };

    //--- commission calc modes
    [DataContract]
    public enum EN_COMM_MODE : int
    {
        /// <summary>
        /// Modes 0-4 apply when comm_type == 1 (fee commissions). Modes 5-7 apply to the other
        /// commission types. A mode has to be chosen from the range that matches the group's
        /// commission type.
        /// </summary>
        [EnumMember]
        COMM_MONEY_DEPOSIT = 0,     //--- методы подсчета comm_type == 1  ['FEE']
        [EnumMember]
        COMM_MONEY_SYMBOL_BASE = 1,     //--- фиксированная сумма валюты
        [EnumMember]
        COMM_MONEY_SYMBOL_PROFIT = 2,     //--- комиссионные на основе базовой валюты инструмента
        [EnumMember]
        COMM_MONEY_SYMBOL_MARGIN = 3,     //--- комиссионные на основе валюты прибыли инструмента
        [EnumMember]
        COMM_PIPS = 4,     //--- комиссионные на основе залоговой валюты инструмента
                           //--- модели расчета comm_type != 1
        [EnumMember]
        COMM_PERCENT = 5,     //--- проценты от цены базовой валюты
        [EnumMember]
        COMM_MONEY_SPECIFIED = 6,     //--- комиссионные на основе базовой валюты инструмента
        [EnumMember]
        COMM_PERCENT_PROFIT = 7      //--- проценты от цены валюты прибыли
    };


    //--- range commissions
    [DataContract]
    public enum EN_GRP_COMM_RANGE : int
    {
        /// <summary>
        /// Picks which measure the commission range thresholds are checked against: lots,
        /// deposit/withdrawal turnover, counter-deal volume turnover, position value in deposit
        /// currency, or deal profitability.
        /// </summary>
        [EnumMember]
        COMM_RANGE_VOLUME = 0,     //--- объём позиции в лотах (используется для небиржевых инструментов)
        [EnumMember]
        COMM_RANGE_OVERTURN_MONEY = 1,     //--- оборот по внесению/выводу (используется для типа "Комиссии по организации внесения/вывода денег")
        [EnumMember]
        COMM_RANGE_OVERTURN_VOLUME = 2,     //--- модуль оборота объёмов по встречным сделкам (используется для биржевых инструментов)
        [EnumMember]
        COMM_RANGE_VALUE = 3,     //--- стоимость позиции в валюте депозита (используется для небиржевых и биржевых инструментов, а также типа "Комиссии по организации внесения/вывода денег")
        [EnumMember]
        COMM_RANGE_PROFIT = 4      //--- комиссионные исходя из прибыльности сделок
    };

    //--- action commission calcs
    [DataContract]
    public enum EN_COMM_MODE_ACTION : int
    {
        [EnumMember]
        COMM_ACTION_ALL = 0,      //--- любая сделка
        [EnumMember]
        COMM_ACTION_BUY = 1,      //--- только покупка
        [EnumMember]
        COMM_ACTION_SELL = 2      //--- только продажа
    };

    //--- enter commission calcs
    [DataContract]
    public enum EN_COMM_MODE_ENTRY : int
    {
        [EnumMember]
        COMM_ENTRY_ALL = 0,      //--- любое
        [EnumMember]
        COMM_ENTRY_IN = 1,      //--- открытие сделки
        [EnumMember]
        COMM_ENTRY_OUT = 2      //--- закрытие сделки
    };

    //--- profit commission calcs
    [DataContract]
    public enum EN_COMM_MODE_PROFIT : int
    {
        [EnumMember]
        COMM_PROFIT_ALL = 0,      //--- любое
        [EnumMember]
        COMM_PROFIT_PROFIT = 1,      //--- прибыльная сделка
        [EnumMember]
        COMM_PROFIT_LOSS = 2      //--- убыточная сделка
    };

    //--- reason commission calcs
    [DataContract]
    public enum EN_COMM_REASON : int
    {
        /// <summary>
        /// Reason values are bits, so several sources can be combined in one mask. For example,
        /// CLIENT | MOBILE | WEB = 49. NONE (0) matches no bit.
        /// </summary>
        [EnumMember]
        COMM_REASON_FLAG_NONE = 0,                  //--- не применимо
        [EnumMember]
        COMM_REASON_FLAG_CLIENT = 1,                  //--- платформа клиента
        [EnumMember]
        COMM_REASON_FLAG_EXPERT = 2,                  //--- эксперт
        [EnumMember]
        COMM_REASON_FLAG_DEALER = 4,                  //--- дилер
        [EnumMember]
        COMM_REASON_FLAG_EXTERNAL_CLIENT = 8,                  //--- внешний клиент
        [EnumMember]
        COMM_REASON_FLAG_MOBILE = 16,                 //--- мобильная платформа
        [EnumMember]
        COMM_REASON_FLAG_WEB = 32,                 //--- веб платформа
        [EnumMember]
        COMM_REASON_FLAG_SIGNAL = 64,                 //--- сигналы
        /// <summary>
        /// COMM_REASON_FLAG_ALL is 127 = 1 + 2 + 4 + 8 + 16 + 32 + 64, the OR of every reason bit
        /// above. A new reason bit also has to be added here.
        /// </summary>
        [EnumMember]
        COMM_REASON_FLAG_ALL = 127                //--- любые
    };


    //--- codes of product delivery
    [DataContract]
    public enum EN_EXECUTION_MODE : int
    {
        //--- request execution 
        [EnumMember]
        EXECUTION_REQUEST = 0,   //--- Исполнение по Запросу - в случай наличия котировки требуемой, иначе увод на DEALER Рыночное исполнение
        [EnumMember]
        EXECUTION_INSTANT = 1,   //--- Исполнение посредством реквота  - в случай наличия котировки требуемой, иначе увод на DEALER
        [EnumMember]
        EXECUTION_MARKET = 2,   //--- Рыночное исполнение
        [EnumMember]
        EXECUTION_EXCHANGE = 3    //--- Биржевое исполнение
    };
    
    //--- codes of firewall behaviour
    [DataContract]
    public enum EN_FIREWALL_ACCESS : int
    {
        [EnumMember]
        BLOCK  = 0,   //--- block
        [EnumMember]
        PERMIT = 1,   //--- permit
        [EnumMember]
        PERMIT_ALWAYS = 2,   //--- always permit
    };

    //--- identifies deal direction
    [DataContract]
    public enum DEAL_IN_OUT : int
    {
        /// <summary>
        /// Deal direction: IN opens or adds to a position, OUT closes it.
        /// </summary>
        [EnumMember]
        IN=0,
        [EnumMember]
        OUT=1
        
    };


    //--- identifies balance operation types
    [DataContract]
    public enum DEBIT_CREDIT : int
    {
        /// <summary>
        /// Numbering starts at 1, so a zero (unset) value is neither DEBIT nor CREDIT.
        /// </summary>
        [EnumMember]
        DEBIT = 1,
        [EnumMember]
        CREDIT = 2
    };

    //--- identifies manager access rights
    [DataContract]
    public enum EN_MANAGER_RIGHT : uint
    {
        //--- Security and access rights for server administration terminal program
        [EnumMember]
        RIGHT_ADMIN = 0x00000000,
        [EnumMember]
        RIGHT_MANAGER = 0x00000001,
        [EnumMember]
        RIGHT_SRV_JOURNALS = 0x00000014,
        [EnumMember]
        RIGHT_SRV_REPORTS = 0x00000015,
        [EnumMember]
        RIGHT_CHARTS = 0x00000016,
        [EnumMember]
        RIGHT_EMAIL = 0x00000017,
        [EnumMember]
        RIGHT_ACCOUNTANT = 0x00000018,
        [EnumMember]
        RIGHT_ACC_READ = 0x00000019,
        [EnumMember]
        RIGHT_ACC_DETAILS = 0x0000001A,
        [EnumMember]
        RIGHT_ACC_MANAGER = 0x0000001B,
        [EnumMember]
        RIGHT_ACC_ONLINE = 0x0000001C,
        [EnumMember]
        RIGHT_TRADES_READ = 0x0000001D,
        [EnumMember]
        RIGHT_TRADES_MANAGER = 0x0000001E,
        [EnumMember]
        RIGHT_QUOTES = 0x0000001F,
        [EnumMember]
        RIGHT_RISK_MANAGER = 0x00000020,
        [EnumMember]
        RIGHT_REPORTS = 0x00000021,
        [EnumMember]
        RIGHT_NEWS = 0x00000022,
        [EnumMember]
        RIGHT_TRADES_DEALER = 0x00000025,
        [EnumMember]
        RIGHT_CFG_REPORTS = 0x00000026,
        [EnumMember]
        RIGHT_SYMBOL_DETAILS = 0x00000028,
        [EnumMember]
        RIGHT_TECHSUPPORT = 0x00000029,
        [EnumMember]
        RIGHT_TRADES_SUPERVISOR = 0x0000002A,
        [EnumMember]
        RIGHT_QUOTES_RAW = 0x0000002B,
        [EnumMember]
        RIGHT_MARKET = 0x0000002C,
        [EnumMember]
        RIGHT_GRP_DETAILS_MARGIN = 0x0000002D,
        [EnumMember]
        RIGHT_NOTIFICATIONS = 0x0000002E,
        [EnumMember]
        RIGHT_ACC_DELETE = 0x0000002F,
        [EnumMember]
        RIGHT_TRADES_DELETE = 0x00000030,
        [EnumMember]
        RIGHT_CONFIRM_ACTIONS = 0x00000031,
        [EnumMember]
        RIGHT_CFG_ECN = 0x00000032,
        [EnumMember]
        RIGHT_GRP_DETAILS_COMMISSION = 0x00000033,
        [EnumMember]
        RIGHT_SUBSCRIPTIONS_VIEW = 0x00000034,
        [EnumMember]
        RIGHT_SUBSCRIPTIONS_EDIT = 0x00000035,
        [EnumMember]
        RIGHT_ACC_TECHNICAL = 0x00000046,
        [EnumMember]
        RIGHT_ACC_TECHNICAL_MODIFY = 0x00000047,

        //--- Security and access rights for web client terminal program
        [EnumMember]
        RIGHT_CLIENTS_ACCESS            = 0x00000060,       //--- Managing clients access (read/modify/delete)
        [EnumMember]                                            
        RIGHT_CLIENTS_CREATE            = 0x00000061,       //--- Managing clients creation
        [EnumMember]                                            
        RIGHT_CLIENTS_EDIT              = 0x00000062,       //--- Editing clients information
        [EnumMember]                                           
        RIGHT_CLIENTS_DELETE            = 0x00000063,       //--- Deleting clients
    };

    //--- codes of margin calculation modes
    [DataContract]
    public enum EN_MARGIN_MODE : int
    {
        /// <summary>
        /// Worked example for retail mode: lot_size 100000 at price 1.1 with leverage 100 and
        /// margin_rate 1 gives 100000 * 1.1 / 100 * 1 = 1100 margin.
        /// </summary>
        [EnumMember]
        MARGIN_MODE_RETAIL = 0,      //--- calculated as (lot_size*lot_price)/leverage * margin_rate
        [EnumMember]
        MARGIN_MODE_EXCHANGE_DISCOUNT = 1,
        [EnumMember]
        MARGIN_MODE_RETAIL_HEDGED = 2
    };


    //--- options to calculate free margin with effect of current positions
    [DataContract]
    public enum EN_FREE_MARGIN_MODE : int
    {
        /// <summary>
        /// Selects whether unrealized results of open positions change free margin: none, all, only
        /// profits, or only losses.
        /// </summary>
        [EnumMember]
        FREE_MARGIN_NOT_USE_PL = 0,                   // Ignore current positions !!!! Important important
        [EnumMember]
        FREE_MARGIN_USE_PL = 1,                   // Take financial and non-financial results of current positions !!!! MetaTrader 5 option - Free_margin - Default
        [EnumMember]
        FREE_MARGIN_PROFIT = 2,                  // Take only profitable results into account
        [EnumMember]
        FREE_MARGIN_LOSS = 3                  // Take only loss results into account
    };

    //--- type of stopout
    [DataContract]
    public enum EN_SO_MODE : int
    {
        /// <summary>
        /// Tells how the stopout level is read: as a percentage, or as an amount of money.
        /// </summary>
        [EnumMember]
        STOPOUT_PERCENT = 0,    //--- в процентах
        [EnumMember]
        STOPOUT_MONEY = 1     //--- в деньгах
    };


    //----------------------- CUSTOM -------------------

    [DataContract]
    public struct COUPANx
    {
        /// <summary>
        /// Coupon definition. Whether Value is an amount, a percentage or a number of days depends
        /// on Type and Entry. As a struct, its strings start as null when it is created with
        /// default values.
        /// </summary>
        [DataMember]
        public double Value;            // ДС/BONUS срок действия дни
        [DataMember]
        public string Coupan;           // код купона
        [DataMember]
        public string Comment;          // комментарий
        [DataMember]
        public STATUS Status;           // Счета NONE = 0, REMOVE=-1, BLOCKED=2-пополнение счета WALLET_AUTO=0, PLAN=1,CARD/WALLET=2
        [DataMember]
        public SINGLE_MULTIPLE Entry;   //  Вход0-1 - 2 MULTIPLE
        /// <summary>
        /// 0 means Value is a percentage and 1 means a fixed number, per the field's note.
        /// </summary>
        [DataMember]
        public PERC_VALUE Type;         // 0 - проценты 1-число
        /// <summary>
        /// Minimum amount credited to the account when the coupon is applied.
        /// </summary>
        [DataMember]
        public double MinValue;         // минимальное вознаграждение - зачисление на счет минимальной суммы
        /// <summary>
        /// 0.0 here means no upper limit on profit.
        /// </summary>
        [DataMember]
        public double MaxProfit;        // максимальная прибыль без ограничения 0.0
    }

    /// <summary>
    /// Request to check a coupon code against an amount. Amount is the sum the discount is being
    /// asked for.
    /// </summary>
    [DataContract]
    public struct COUPANx_VALIDATE
    {
        [DataMember]
        public string Key;
        [DataMember]
        public double Amount;   // сумма на которую запрос скидки

        [DataMember]
        public string Code;
    }


    /// <summary>
    /// Result of a coupon check. DisAmt and Dis carry the discount and ID identifies the coupon.
    /// </summary>
    [DataContract]
    public struct COUPANx_VALIDATE_GET
    {
        [DataMember]
        public double   DisAmt;
        [DataMember]
        public double   Dis;
        [DataMember]
        public int      ID;

    }

    /// <summary>
    /// Coupon as read back, together with its ID and a timestamp string.
    /// </summary>
    [DataContract]
    public struct COUPANx_GET
    {
        [DataMember]
        public string   Timestamp;
        [DataMember]
        public int      CoupanID;
        [DataMember]
        public COUPANx  Coupan;
    }


    /// <summary>
    /// Coupon to be stored under CoupanID, with Key sent alongside it.
    /// </summary>
    [DataContract]
    public struct COUPANx_ADD
    {
        [DataMember]
        public string   Key ;
        [DataMember]
        public int      CoupanID;
        [DataMember]
        public COUPANx  Coupan;
    }

    /// <summary>
    /// Discount that was actually applied, and the ID of the coupon it came from.
    /// </summary>
    [DataContract]
    public struct COUPANx_APPLIED
    {
        [DataMember]
        public double Dis;
        [DataMember]
        public int    ID;
    }

    /// <summary>
    /// Parameter block passed with Key. The reserve fields carry no meaning in this code.
    /// </summary>
    [DataContract]
    public struct CPUx_PARAM
    {
        [DataMember]
        public string   Key;
        [DataMember]
        public int      Reserve1;
        [DataMember]
        public int      Reserve2;
        [DataMember]
        public string   Reserve3;
        [DataMember]
        public string   Reserve4;
    }

    [DataContract]
    public enum AUTO_MANUAL : int
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value is neither AUTO nor MANUAL and has to be
        /// treated as unset.
        /// </summary>
        [EnumMember]
        AUTO = 1,
        [EnumMember]
        MANUAL = 2
    };

    [DataContract]
    public enum ENABLE_DISABLE : int
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value is neither ENABLE nor DISABLE.
        /// </summary>
        [EnumMember]
        ENABLE = 1,
        [EnumMember]
        DISABLE = 2,
        [EnumMember]
        NONE = 0,
        Enable = ENABLE, ENABLED = ENABLE, ON = ENABLE, Selected = ENABLE,
        Disable = DISABLE, DISABLED = DISABLE, NotSelected = DISABLE
    };

    [DataContract]
    public enum BALANCE_CREDIT : short
    {
        /// <summary>
        /// NONE (0) is the default for an unset field, distinct from BALANCE and CREDIT.
        /// </summary>
        [EnumMember]
        NONE = 0,
        [EnumMember]
        BALANCE = 1,
        [EnumMember]
        CREDIT = 2,
        [EnumMember]
        CREDIT_DEPOSIT = 3,
        CREDIT_BALANCE = BALANCE, TYPE_DEPOSIT = BALANCE,
        TYPE_WRITEUP = CREDIT_DEPOSIT
    };

    [DataContract]
    public enum DEMO_LIVE : short
    {
        /// <summary>
        /// DEMO is 0, so an unset field reads as a demo account.
        /// </summary>
        [EnumMember]
        DEMO = 0,
        [EnumMember]
        LIVE = 1
    };

    [DataContract]
    public enum EN_COMM_VOL_TYPE : int
    {
        /// <summary>
        /// Chooses whether commission volume is measured per deal or per whole position.
        /// </summary>
        [EnumMember]
        COMM_TYPE_DEAL = 0,                 //--- методы расчета по объёму сделки
        [EnumMember]
        COMM_TYPE_VOLUME = 1,                  //--- методы расчета по объёму позиции            
    };

    [DataContract]
    public enum DEPT_SOURCE_INDEX : int
    {
        /// <summary>
        /// Index of the deposit source kind. The numbers run from 0 with no gaps.
        /// </summary>
        [EnumMember]
        BANK = 0,
        [EnumMember]
        CRYPTO = 1,
        [EnumMember]
        CASH = 2,
        [EnumMember]
        WALLET = 3,
        [EnumMember]
        GATEWAY = 4
    };

    [DataContract]
    public enum DEPOIST_WITDRAW : short
    {
        /// <summary>
        /// ALL (2) is a filter value meaning both directions, not a third kind of operation.
        /// </summary>
        [EnumMember]
        DEPOIST = 0,
        [EnumMember]
        WITDRAW = 1,
        [EnumMember]
        ALL = 2
    };

    [DataContract]
    public enum BUY_SELL : short
    {
        /// <summary>
        /// Same names and numbers as BUY_SELL_I, which is backed by int. The two must be changed
        /// together so that casts between them keep the same meaning.
        /// </summary>
        [EnumMember]
        BUY = 0,
        [EnumMember]
        SELL = 1,
        [EnumMember]
        OP_BUY_LIMIT = 2,
        [EnumMember]
        OP_SELL_LIMIT = 3,
        [EnumMember]
        OP_BUY_STOP = 4,
        [EnumMember]
        OP_SELL_STO = 5
    };

    [DataContract]
    public enum BUY_SELL_I : int
    {
        /// <summary>
        /// Int-backed twin of BUY_SELL. Keep the values identical.
        /// </summary>
        [EnumMember]
        BUY = 0,
        [EnumMember]
        SELL = 1,
        [EnumMember]
        OP_BUY_LIMIT = 2,
        [EnumMember]
        OP_SELL_LIMIT = 3,
        [EnumMember]
        OP_BUY_STOP = 4,
        [EnumMember]
        OP_SELL_STO = 5
    };

    /// <summary>
    /// Bank details linked to a profile by ProfileId. As a class, its string fields are null until
    /// they are set.
    /// </summary>
    [DataContract]
    public class TDK_BANK_INFO
    {
        [DataMember]
        public long ProfileId;
        [DataMember]
        public string BankName;
        [DataMember]
        public string AccountNo;
        [DataMember]
        public string AccountName;
        [DataMember]
        public string IFSC;
    }

    /// <summary>
    /// One-time passcode record for a profile. Code holds the passcode, and the type and source are
    /// given by the two enum fields.
    /// </summary>
    [DataContract]
    public class TDK_OTP_ADD
    {
        [DataMember]
        public long ProfileId;
        [DataMember]
        public TDK_OTP_TYPE oOTP_Type;
        [DataMember]
        public string Code;
        [DataMember]
        public TDK_OTP_SOURCE oSource;
    }
}
