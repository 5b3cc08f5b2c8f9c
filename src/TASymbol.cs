/*
 * SQLite table row storing one ticker symbol under an auto-incremented integer key.
 */
using SQLite;

namespace XTradeAssistant
{
	class TASymbol
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public string tickerSymbol { get; set; }
	}
}
