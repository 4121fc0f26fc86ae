namespace SetupWPF.Analytics
{
    public class GAEventDto
    {
        public string EventCategory { get; set; }
        public string EventAction { get; set; }
        public string EventLabel { get; set; }
    }
}
