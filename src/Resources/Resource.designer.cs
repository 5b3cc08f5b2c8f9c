// Generated as the Android build generates it from Resources/layout/Main.axml.

namespace XTradeAssistant
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int BTCEditText = 0x7F080000;
            public const int calcButton = 0x7F080001;
            public const int clearButton = 0x7F080002;
            public const int currencySpinner = 0x7F080003;
            public const int CustEditText = 0x7F080004;
            public const int exchangeSpinner = 0x7F080005;
            public const int lastTextView = 0x7F080006;
            public const int messageTextView = 0x7F080007;
            public const int MKUP2EditText = 0x7F080008;
            public const int MKUPEditText = 0x7F080009;
            public const int priceButton = 0x7F08000A;
            public const int PriceEditText = 0x7F08000B;
            public const int SOVEditText = 0x7F08000C;
            public const int symbolSpinner = 0x7F08000D;
            public const int TotalEditText = 0x7F08000E;
            public const int updatedTextView = 0x7F08000F;
            public const int walletEditText = 0x7F080010;
        }

        public partial class Layout
        {
            public const int Main = 0x7F0B0000;
        }
    }
}
