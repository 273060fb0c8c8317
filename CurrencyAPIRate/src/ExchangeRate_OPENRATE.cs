namespace CurrencyAPIRate
{
    /// <summary>
    /// Response of openexchangerates.org latest.json, filled by JsonConvert. Property names are the
    /// JSON names.
    /// </summary>
    public class ExchangeRate_OPENRATE
    {
        public string disclaimer { get; set; }
        public string license { get; set; }
        public long timestamp { get; set; }
        public string @base { get; set; }
        public SYMBOL_RATES rates { get; set; }
    }

    /// <summary>
    /// Rates per currency code against the base. A class, because its members are set through the
    /// rates and conversion_rates properties. Codes absent from the JSON stay 0.
    /// </summary>
    public class SYMBOL_RATES
    {
        public double USD { get; set; }
        public double MUR { get; set; }
        public double AED { get; set; }
        public double AUD { get; set; }
        public double BDT { get; set; }
        public double CAD { get; set; }
        public double CHF { get; set; }
        public double CNY { get; set; }
        public double EUR { get; set; }
        public double GBP { get; set; }
        public double HKD { get; set; }
        public double INR { get; set; }
        public double JPY { get; set; }
        public double PKR { get; set; }
        public double RUB { get; set; }
        public double SEK { get; set; }
        public double SGD { get; set; }
        public double THB { get; set; }
    }
}
