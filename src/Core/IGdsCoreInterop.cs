using Google.Hpe.Utils;
using System;

namespace Google.Play.Games.Service.MibeRa.Core
{
    public interface IGdsCoreInterop
    {
        /// <summary>
        /// Requests a health check from the Desktop Services Daemon.
        /// </summary>
        /// <param name="healthCheckRequestId">An id which can be used for debugging purposes.</param>
        /// <param name="healthCallback">The callback invoked to when the health check completes.</param>
        /// <param name="onErrorCallback">The callback invoked when the health check fails.</param>
        void CheckHealth(String healthCheckRequestId, HealthCallback healthCallback, OnErrorCallback onErrorCallback);

        /// <summary>
        /// Reports only completion or error; the success callback has no payload.
        /// </summary>
        void AcceptGpgPolicies(AcceptGpgPoliciesCallback acceptGpgPoliciesCallback, OnErrorCallback onErrorCallback);
    }
}
