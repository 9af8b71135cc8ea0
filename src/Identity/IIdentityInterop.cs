using System;
using Google.Play.Games.Utils.Exceptions;
using Google.Play.Games.Utils.Monads;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    public enum BssIdentityErrorCode
    {
        /// <summary>
        /// The names come from the protobuf enum definitions.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("BSS_IDENTITY_ERROR_CODE_OK")]
        Ok = 0,
        [global::Google.Protobuf.Reflection.OriginalName("BSS_IDENTITY_ERROR_CODE_EMPTY_REFRESH_TOKEN")]
        EmptyRefreshToken = 1000,
    }
    public enum AddAccountSource
    {
        /// <summary>Source unknown</summary>
        [global::Google.Protobuf.Reflection.OriginalName("ADD_ACCOUNT_SOURCE_UNKNOWN")]
        Unknown = 0,

        /// <summary>Account imported from AccountsStorage</summary>
        [global::Google.Protobuf.Reflection.OriginalName("ADD_ACCOUNT_SOURCE_ACCOUNTS_STORAGE")]
        AccountsStorage = 1,

        /// <summary>Account from BssIdentityAccountMonitor subscription</summary>
        [global::Google.Protobuf.Reflection.OriginalName("ADD_ACCOUNT_SOURCE_IDENTITY_ACCOUNT_MONITOR")]
        IdentityAccountMonitor = 2,
    }

    /// <summary>
    /// Provides IPC level Identity operations.
    /// </summary>
    public interface IIdentityInterop
    {
        /// <summary>
        /// Unlike IGdsInterop, these calls return nothing; results arrive only through callbacks.
        /// </summary>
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
        /// There is no scope count here, unlike the IGdsInterop call that takes the same scopes.
        /// </summary>
        void GetAccessToken(
            string accountId,
            string[] scopes,
            GetAccessTokenCallback getAccessTokenCallback,
            OnErrorCallback onErrorCallback);
    }
}
