/*
 * Parses an iOS receipt JSON with MiniJSON into store, transaction ID and receipt strings. Unlike
 * the Android receipt, the "Payload" value is kept as an opaque string and not parsed further. A
 * missing key throws.
 */
using System.Collections.Generic;

namespace Common.IAP
{
    public class ReceiptIOSViewModel
    {
        public string Store { get; private set; }
        public string TransactionID { get; private set; }
        public string Receipt { get; private set; }

        public ReceiptIOSViewModel(string json)
        {
            Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            Store = dic["Store"].ToString();
            TransactionID = dic["TransactionID"].ToString();
            Receipt = dic["Payload"].ToString();
        }

        public override string ToString()
        {
            return string.Format("[ReceiptIOSViewModel: Store={0}, TransactionID={1}, Receipt={2}]", Store, TransactionID, Receipt);
        }
    }
}
