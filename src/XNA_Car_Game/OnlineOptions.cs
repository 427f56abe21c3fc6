namespace XNA_Car_Game
{
    /// <summary>
    /// Online mode settings from the challenge screen: the nickname put on the player's car and
    /// its uploaded replays, and whether replays are uploaded and downloaded.
    /// </summary>
    public class OnlineOptions
    {
        /// <summary>
        /// Never null or empty by default: CarRaceState.Load refuses a replay saved with an empty name.
        /// </summary>
        public string PlayerName = "Player";
        public bool OnlineModEnable;
    }
}
