/*
 * Identity operations at the IPC level. Unlike the matching IGdsInterop methods, these return void
 * rather than IntPtr or bool, and GetAccessToken takes no separate scope count.
 */
using System;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    /// <summary>
    /// Provides IPC level Identity operations.
    /// </summary>
    public interface IIdentityInterop
    {
        void RemoveAccount(
            string accountId,
            RemoveAccountCallback removeAccountCallback,
            OnErrorCallback onErrorCallback);

        void ListAccounts(
            ListAccountsCallback listAccountCallback,
            OnErrorCallback onErrorCallback);

        void AddExternalAccount(
            String refreshToken,
            AddExternalAccountCallback addExternalAccountCallback,
            OnErrorCallback onErrorCallback);

        /// <summary>
        /// There is no count parameter here; IGdsInterop.GetAccessToken requires one alongside the
        /// array.
        /// </summary>
        void GetAccessToken(
            string accountId,
            string[] scopes,
            GetAccessTokenCallback getAccessTokenCallback,
            OnErrorCallback onErrorCallback);
    }
}
