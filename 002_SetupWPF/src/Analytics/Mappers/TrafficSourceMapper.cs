using SetupWPF.Model.Payloads;

namespace SetupWPF.Analytics.Mappers
{
    public static class TrafficSourceMapper
    {
        public static MarketingDataDto ToMarketingDataDto(this TrafficSource source)
        {
            return new MarketingDataDto
            {
                Source = source.Source,
                Medium = source.Medium,
                Campaign = source.Campaign,
                Content = source.Content,
                Term = source.Term
            };
        }
    }
}
