/*
 * Reads a JSON purchase receipt in three layers, each parsed by MiniJSON from a string held in the
 * layer above. The outer object gives Store and TransactionID, and its "Payload" string is parsed
 * into a signature and an inner "json" string. That inner string becomes a dictionary that the
 * receipt properties read on demand. Nested objects must arrive as JSON strings, because each
 * layer calls ToString on the value before parsing it. A missing key throws in a constructor or
 * getter, except orderId.
 */
using System.Collections.Generic;

namespace Common.IAP
{
    public class ReceiptAndroidViewModel
    {
        public string Store { get; private set; }
        public string TransactionID { get; private set; }
        public PayloadViewModel Payload { get; private set; }

        public class PayloadViewModel
        {
            public ReceiptViewModel Receipt { get; private set; }
            public string Signature { get; private set; }

            /// <summary>
            /// Parses the payload string into its "signature" and its inner receipt JSON, which is
            /// handed on still as a string.
            /// </summary>
            public PayloadViewModel(string json)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
                Signature = dic["signature"].ToString();
                Receipt = new ReceiptViewModel(dic["json"].ToString());
            }

            public override string ToString()
            {
                return string.Format("[PayloadViewModel: Receipt={0}, Signature={1}]", Receipt, Signature);
            }
        }

        public class ReceiptViewModel
        {
            public string ReceiptFull { get; private set; }

            /// <summary>
            /// orderId is the only optional key: it gives null when absent, and ToString prints an
            /// empty string in that case.
            /// </summary>
            public string OrderId
            {
                get
                {
                    if (receiptDic.ContainsKey("orderId"))
                    {
                        return receiptDic["orderId"].ToString();
                    }
                    return null;
                }
            }

            public string PackageName
            {
                get
                {
                    return receiptDic["packageName"].ToString();
                }
            }

            public string ProductId
            {
                get
                {
                    return receiptDic["productId"].ToString();
                }
            }

            /// <summary>
            /// Convert.ToInt64 accepts either a parsed number or a numeric string, so both shapes
            /// of purchaseTime work.
            /// </summary>
            public long PurchaseTime
            {
                get
                {
                    return System.Convert.ToInt64(receiptDic["purchaseTime"]);
                }
            }


            public int PurchaseState
            {
                get
                {
                    return System.Convert.ToInt32(receiptDic["purchaseState"]);
                }
            }

            public string PurchaseToken
            {
                get
                {
                    return receiptDic["purchaseToken"].ToString();
                }
            }

            /// <summary>
            /// Set once by the constructor; every getter looks up its key on each read, so a
            /// missing field fails when it is read, not when the object is built.
            /// </summary>
            private Dictionary<string, object> receiptDic;

            public ReceiptViewModel(string json)
            {
                // Keeps the raw inner JSON text so it can be shown unchanged next to the parsed
                // fields.
                ReceiptFull = json;
                receiptDic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            }

            public override string ToString()
            {
                return string.Format("[ReceiptViewModel: Receipt={0}, OrderId={1}, PackageName={2}, ProductId={3}, PurchaseTime={4}, PurchaseState={5}, PurchaseToken={6}]", ReceiptFull, OrderId ?? string.Empty,
                                     PackageName, ProductId, PurchaseTime, PurchaseState, PurchaseToken);
            }

        }

        /// <summary>
        /// Entry point: parses the outer receipt, then builds the payload, which in turn builds the
        /// inner receipt.
        /// </summary>
        public ReceiptAndroidViewModel(string json)
        {
            Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            Store = dic["Store"].ToString();
            TransactionID = dic["TransactionID"].ToString();
            Payload = new PayloadViewModel(dic["Payload"].ToString());
        }

    }
}
