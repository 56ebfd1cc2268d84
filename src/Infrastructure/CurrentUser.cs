namespace FenvoRix.OnSite.Infrastructure
{
    // Stand-in for sign-in, which is not rebuilt here: a plain holder of the signed-in user that the caller hands in.
    public class CurrentUser : ICurrentUser
    {
        public CurrentUser(Guid currentUserId, string currentUserFullName)
        {
            CurrentUserId = currentUserId;
            CurrentUserFullName = currentUserFullName;
        }

        public Guid CurrentUserId { get; }
        public string CurrentUserFullName { get; }
    }
}
