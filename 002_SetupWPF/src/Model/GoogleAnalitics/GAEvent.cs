using System.Linq;
using SetupWPF.Analytics;
using SetupWPF.Configuration;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Model.GoogleAnalitics
{
    // A Google Analytics event, posted to the collector's api/ga/event with the payload's GA client id.
    public class GAEvent
    {
        private readonly GAEventDto _dto = new GAEventDto();

        public GAEvent WithCategory(string category)
        {
            _dto.EventCategory = category;
            return this;
        }

        public GAEvent WithAction(GAEvents.Action action)
        {
            _dto.EventAction = action.ToString();
            return this;
        }

        public GAEvent WithLabel(GAEvents.Label label)
        {
            _dto.EventLabel = label.ToString();
            return this;
        }

        public void Send()
        {
            var apiHost = string.IsNullOrEmpty(Payload.Data?.CollectorApiUrl)
                ? ResourcesConfig.GetCollectorApiUrl()
                : Payload.Data.CollectorApiUrl;
            var data = new
            {
                ClientId = Payload.Data?.GoogleAnalyticsUUID?.FirstOrDefault(),
                _dto.EventCategory,
                _dto.EventAction,
                _dto.EventLabel
            };

            JsonPost.Send(apiHost, "api/ga/event", data);
        }
    }
}
