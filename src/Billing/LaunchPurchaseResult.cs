/*
 * Values start at 1, so default(LaunchPurchaseResult), which is 0, matches no named member.
 */
namespace Google.Play.Games.Service.MibeRa.Billing
{
    public enum LaunchPurchaseResult
    {
        Success = 1,
        UserCancelled = 2,
        ItemUnavailable = 3,
        ItemAlreadyOwned = 4,
        NetworkError = 5,
        UnknownError = 6,
    }
}
