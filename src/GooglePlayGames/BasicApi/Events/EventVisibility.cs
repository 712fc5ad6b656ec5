namespace GooglePlayGames.BasicApi.Events {
    /// Defines the visibility of an event.
    public enum EventVisibility {
        /// <summary>
        /// No member is 0, so a default value is neither Hidden nor Revealed.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
}
