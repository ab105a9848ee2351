/*
 * Is the JSON and data-contract body for a payment gateway sale, with camel-case field names.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class PaymentSenseDepositTU
    {
        /// <summary>
        /// Fills in the fixed currency code, the transaction type and the description, and makes a
        /// new GUID order id; an object initializer that sets OrderId afterwards replaces that
        /// GUID.
        /// </summary>
        public PaymentSenseDepositTU()
        {
            CurrencyCode = "826";
            TransactionType = "SALE";
            OrderId = Guid.NewGuid().ToString();
            OrderDescription = "TESTING";
        }

        [DataMember(Name = "gatewayUsername"), JsonProperty("gatewayUsername")]
        public string GatewayUsername { get; set; }

        [JsonProperty("gatewayPassword"), DataMember(Name = "gatewayPassword")]
        public string GatewayPassword { get; set; }

        [JsonProperty("currencyCode"), DataMember(Name = "currencyCode")]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Sent as a string, not as a number.
        /// </summary>
        [JsonProperty("amount"), DataMember(Name = "amount")]
        public string Amount { get; set; }

        [JsonProperty("transactionType"), DataMember(Name = "transactionType")]
        public string TransactionType { get; set; }

        [JsonProperty("orderId"), DataMember(Name = "orderId")]
        public string OrderId { get; set; }

        [JsonProperty("orderDescription"), DataMember(Name = "orderDescription")]
        public string OrderDescription { get; set; }
    }
}
