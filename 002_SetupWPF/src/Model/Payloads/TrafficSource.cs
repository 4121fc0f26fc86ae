namespace SetupWPF.Model.Payloads
{
    // Where the install came from (ad campaign marks).
    public class TrafficSource
    {
        public string Source;
        public string Medium;
        public string Campaign;
        public string Content;
        public string Term;
    }
}
