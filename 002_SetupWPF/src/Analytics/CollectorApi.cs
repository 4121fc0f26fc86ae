using Newtonsoft.Json.Linq;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;

namespace SetupWPF.Analytics
{
    // Analytics events, posted to the collector by CollectorEvent (errors are logged there, never thrown).
    public class CollectorApi
    {
        public class EventParameters
        {
            public EventName EventName { get; set; }
            public string Category { get; set; }
            public string Action { get; set; }
            public string Label { get; set; }
            public JObject AnalyticalCustomData { get; set; }
        }

        public void Send(EventName eventName, string data = null)
        {
            var dto = CreateDto(eventName);
            dto.Data = data;
            new CollectorEvent().Send(dto);
        }

        public void Send(EventParameters parameters)
        {
            var dto = CreateDto(parameters.EventName);
            dto.Category = parameters.Category;
            dto.Action = parameters.Action;
            dto.Label = parameters.Label;
            dto.AnalyticalCustomData = parameters.AnalyticalCustomData;
            new CollectorEvent().Send(dto);
        }

        private static CollectorEventDto CreateDto(EventName eventName)
        {
            return new CollectorEventDto
            {
                EventName = eventName.ToString(),
                DeviceId = App.Get<DeviceManager>().GetIdentifier(),
                Version = ResourcesConfig.GetVersion(),
                BuildVersion = ResourcesConfig.GetBuildVersion()
            };
        }
    }
}
