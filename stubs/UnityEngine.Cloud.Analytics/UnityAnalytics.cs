// Stand-in for Unity Analytics (the Cloud.Analytics plugin): keeps every event in a list and
// writes it to the output with Debug.Log.

using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
    /// <summary>
    /// CustomEvent and Transaction each put their data in a new dictionary (null eventData gives an
    /// empty one), append it to events and log one line such as "Analytics: Transaction
    /// (productId=…, amount=…)", with values in the invariant culture; StartSDK only stores and
    /// logs the id.
    /// </summary>
    public static class UnityAnalytics
    {
        public class RecordedEvent
        {
            public string name;
            public Dictionary<string, object> data;
        }

        /// <summary>Every event sent, oldest first. Tests may clear it.</summary>
        public static readonly List<RecordedEvent> events = new List<RecordedEvent>();

        public static string projectId { get; private set; }

        public static void StartSDK(string appId)
        {
            projectId = appId;
            Debug.Log("Analytics started: " + appId);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Record(customEventName, eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData));
        }

        public static void Transaction(string productId, decimal amount, string currency,
            string receiptPurchaseData, string signature)
        {
            Record("Transaction", new Dictionary<string, object>
            {
                { "productId", productId },
                { "amount", amount },
                { "currency", currency },
                { "receiptPurchaseData", receiptPurchaseData },
                { "signature", signature }
            });
        }

        private static void Record(string name, Dictionary<string, object> data)
        {
            events.Add(new RecordedEvent { name = name, data = data });

            var line = new StringBuilder("Analytics: ");
            line.Append(name).Append(" (");
            string delimiter = string.Empty;
            foreach (KeyValuePair<string, object> pair in data)
            {
                line.Append(delimiter).Append(pair.Key).Append('=')
                    .Append(System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                delimiter = ", ";
            }
            line.Append(')');
            Debug.Log(line.ToString());
        }
    }
}
