namespace SetupWPF
{
    public static class AppSettings
    {
        private static long _requiredDiskSpaceAmountMb = 820;

        /// <summary>
        /// Required disk space amount in MB
        /// </summary>
        public static long RequiredDiskSpaceAmountMb 
        { 
            get => _requiredDiskSpaceAmountMb;
            private set => _requiredDiskSpaceAmountMb = value;
        }

        public static string RequiredDiskSpaceAmountGb => (RequiredDiskSpaceAmountMb / 1024.0).ToString("0.0");

        public static void Init(long requiredDiskSpaceAmountMb)
        {
            RequiredDiskSpaceAmountMb = requiredDiskSpaceAmountMb;
        }
    }
}
