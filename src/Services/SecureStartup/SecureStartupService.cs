using System;
using System.Configuration;
using System.Net.Http;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.Registry;

namespace MPO_Editor.Services.SecureStartup
{
    /// <summary>
    /// Reads the time from the network time source whose address is the TimeSourceAddress entry
    /// of App.config's appSettings: the Date header of its HTTP answer. The local clock is never
    /// used. The reading ConnectionAvaiable makes is kept, so one start reads the time once.
    /// </summary>
    public class SecureStartupService : ISecureStartupService, IService
    {
        private const string TIME_SOURCE_SETTING = "TimeSourceAddress";
        private const string DEFAULT_TIME_SOURCE = "http://www.stereo-viewer.example";

        // Bounded, so a start without a connection does not hang.
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private static DateTime? _sourceTime;

        /// <summary>
        /// True only when the time source answers.
        /// </summary>
        public static bool ConnectionAvaiable()
        {
            _sourceTime = ReadSourceTime();
            return _sourceTime.HasValue;
        }

        /// <summary>
        /// The time ConnectionAvaiable read, else a new reading from the source. When neither gives
        /// one there is no trusted time: a first start (no trial record yet) gets the earliest
        /// time, so the expiry it writes has already passed, and a later start gets the latest
        /// time, so the stored expiry reads as passed.
        /// Neither starts nor extends a trial, and nothing is thrown into the caller.
        /// </summary>
        public DateTime GetUTCDateTime()
        {
            var sourceTime = _sourceTime ?? ReadSourceTime();
            if (sourceTime.HasValue)
                return sourceTime.Value;

            return string.IsNullOrEmpty(RegistryManager.ReadHandlerResult()) ? DateTime.MinValue : DateTime.MaxValue;
        }

        private static DateTime? ReadSourceTime()
        {
            try
            {
                var address = ConfigurationManager.AppSettings[TIME_SOURCE_SETTING];
                if (string.IsNullOrEmpty(address))
                    address = DEFAULT_TIME_SOURCE;

                using (var request = new HttpRequestMessage(HttpMethod.Head, address))
                using (var response = Client.Send(request))
                {
                    // Any answer carries the server's Date header, whatever its status.
                    return response.Headers.Date?.UtcDateTime;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
