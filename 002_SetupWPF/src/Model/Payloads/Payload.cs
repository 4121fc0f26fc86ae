using SetupWPF.Base.Extensions;

namespace SetupWPF.Model.Payloads
{
    public static class Payload
    {
        private static string _rawPayload;

        // Null when the setup carries no payload.
        public static PayloadData Data { get; private set; }

        // Set by InitializePayloadStep: first launch with the current ad.
        public static bool FirstUniqueLaunchWithCurrentAd { get; set; }

        public static bool PlayVideoOnInstall => Data != null && Data.PlayVideoOnInstall;

        public static bool PlaySoundOnStart => Data != null && Data.PlaySoundOnStart;

        // Parses the payload JSON; null or empty leaves no payload.
        public static void Load(string rawPayload)
        {
            Data = string.IsNullOrEmpty(rawPayload) ? null : rawPayload.DeserializeTo<PayloadData>();
            _rawPayload = Data == null ? null : rawPayload;
        }

        public static string RawPayload()
        {
            return _rawPayload ?? string.Empty;
        }
    }
}
