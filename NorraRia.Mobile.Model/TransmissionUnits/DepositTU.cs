/*
 * Describes a deposit request for a client at a salon and builds the body that is sent to the
 * payment gateway.
 */
using Newtonsoft.Json;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class DepositTU
    {
        public int SalonId { get; set; }
        public int ClientId { get; set; }
        public int DepositPound { get; set; }
        public int DepositPercentage { get; set; }
        public int WhoShouldPayDeposits { get; set; }
        public AccessTokenTU AccessToken { get; set; }
        public string OrderId { get; set; }

        /// <summary>
        /// Newtonsoft writes this property to JSON under the lower-case name "amount".
        /// </summary>
        [JsonProperty("amount")]
        public int Amount { get; set; }

        /// <summary>
        /// Uses only its arguments and no instance fields. The amount is turned into a whole-number
        /// string, and the orderId passed in replaces the GUID the constructor made, even when it
        /// is null.
        /// </summary>
        public PaymentSenseDepositTU GetPaymentSenseModel(string gatewayUsername, string gatewayPassword, string orderId, int amount) => new PaymentSenseDepositTU
        {
            GatewayUsername = gatewayUsername,
            GatewayPassword = gatewayPassword,
            Amount = amount.ToString(),
            OrderId = orderId
        };
    }
}
