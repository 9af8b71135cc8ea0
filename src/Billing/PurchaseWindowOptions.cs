/*
 * Managed carrier for the source process id and window handle of a purchase. It holds the same two
 * values as the LaunchPurchaseWindowOptions struct.
 */
namespace Google.Play.Games.Service.MibeRa.Billing
{
    /// <summary>
    /// Holds necessary parameters for a LaunchPurchase call.
    /// </summary>
    public class PurchaseWindowOptions
    {
    
        public readonly int SourcePid;
        /// <summary>
        /// Stored as long, so a 64-bit handle fits regardless of process bitness.
        /// </summary>
        public readonly long SourceWindowHandle;

        public PurchaseWindowOptions(
            int sourcePid, 
            long sourceWindowHandle)
        {
            SourcePid = sourcePid;
            SourceWindowHandle = sourceWindowHandle;
        }
    }
}
