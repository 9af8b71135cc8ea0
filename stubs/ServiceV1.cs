// Stand-in for the host service's request types (Google.Hpe.Service.V1): the fields of a purchase
// request that this project reads.
namespace Google.Hpe.Service.V1
{
    public sealed class LaunchPurchaseRequest
    {
        public string ItemId { get; init; }

        public int ItemType { get; init; }

        public string OfferId { get; init; }

        public bool IsPointsSpendOffer { get; init; }

        public int SourcePid { get; init; }

        public long SourceWindowHandle { get; init; }

        public string AndroidDeviceId { get; init; }
    }
}
