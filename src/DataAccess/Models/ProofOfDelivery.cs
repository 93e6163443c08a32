/*
 * Proof of delivery for an order: a POD value, POD comments and a signature held as a base64
 * string. The constructor stores all three as given.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ProofOfDelivery : SyradexBase
    {
        public ProofOfDelivery()
        {
        }

        public ProofOfDelivery(string pod, string podComments, string base64EncodedSignature)
        {
            this.pod = pod;
            this.podComments = podComments;
            this.base64EncodedSignature = base64EncodedSignature;
        }

        public string pod { get; set; }
        public string podComments { get; set; }
        public string base64EncodedSignature { get; set; }
    }
}
