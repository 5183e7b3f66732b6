namespace NormeRex.Security.Data.Interfaces
{
    public static class SessionStateExtensions
    {
        /// <summary>
        /// Determines whether this <see cref="SessionChangedState"/> corresponds to a valid authentication
        /// (<see cref="SessionChangedState.LoggedInToSession">LoggedInToSession</see> /
        /// <see cref="SessionChangedState.SessionResumed">SessionResumed</see> /
        /// <see cref="SessionChangedState.SessionSuspended"/>).
        /// </summary>
        public static bool IsAuthenticatedState(this SessionChangedState state)
        {
            // A suspended session counts as authenticated, and every other state, including ones
            // added later, returns false.
            switch (state)
            {
                case SessionChangedState.LoggedInToSession:
                case SessionChangedState.SessionResumed:
                case SessionChangedState.SessionSuspended:
                    return true;
                default:
                    return false;
            }
        }
    }
}
