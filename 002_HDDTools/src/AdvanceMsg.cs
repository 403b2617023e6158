namespace HDD_Tools
{
    /// <summary>
    /// The options of the "..." dialog for the next search: a card number for card-number
    /// recordings, an event type for intelligent events. The search clears them.
    /// </summary>
    public static class AdvanceMsg
    {
        public static string cardMsg = string.Empty;
        public static int capacityType;
    }
}
