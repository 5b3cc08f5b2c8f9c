/*
 * sqlite-net row classes for the local database, each with an integer key assigned on insert.
 * TASetting holds name-value pairs; a name may have several rows, as the exchange list does, or
 * act as one setting. TACurrency holds the currency codes shown in the currency spinner, and
 * TAExchange holds a name column.
 */
using SQLite;




namespace XTradeAssistant
{
    class TASetting
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string settingName { get; set; }

        public string settingValue { get; set; }

        public override string ToString()
        {
            return string.Format("[TASetting: ID={0}, settingName={1}, settingValue={2}]", ID, settingName, settingValue);
        }


    }

    class TAExchange
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string exchangeName { get; set; }

    }

    class TACurrency
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string currencyName { get; set; }

        public string currencyCode { get; set; }

        public override string ToString()
        {
            return string.Format("[TACurrency: ID={0}, currencyName={1}, currencyCode={2}]", ID, currencyName, currencyCode);
        }


    }
}
