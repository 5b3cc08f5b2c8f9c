/*
 * SQLite table row describing one trade, keyed by an auto-incremented integer ID.
 */
using SQLite;
using System;

namespace XTradeAssistant
{
	class TATrade
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public DateTime Date { get; set; }
		public string Action { get; set; }
		public string Symbol { get; set; }
		public string Exchange { get; set; }
		/// <summary>
		/// Volume is kept as text, unlike the decimal Price and Total, so any arithmetic on it
		/// needs parsing first.
		/// </summary>
		public string Volume { get; set; }
		public decimal Price { get; set; }
		public string Currency { get; set; }
		public string Fee { get; set; }
		public string FeeCurrency { get; set; }
		public decimal Total { get; set; }
		public string ExchangeId { get; set; }
		public string Memo { get; set; }
		public string CustomerName { get; set; }
	}
}
