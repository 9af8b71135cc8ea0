/*
 * PC id interop: fetches the PC id through a string callback, and binds an unsigned 64-bit
 * emulator id to an account.
 */
using Google.Hpe.Utils;
using System;

namespace Google.Play.Games.Service.MibeRa.PcId
{
    public interface IGdsPcIdInterop
    {
        void GetPcId(GetPcIdCallback getPcIdCallback, OnErrorCallback onErrorCallback);

        void SetEmulatorId(
            string accountId,
            UInt64 androidId,
            OnSuccessCallback onSuccessCallback,
            OnErrorCallback onErrorCallback);
    }
}
