// Stand-in for the maker's social user record (ExtendedUser): only mainUser.socialId, which UserSubscription.cs
// reads; empty (nobody signed in). Nothing in the game calls UserSubscription.
public class ExtendedUser
{
    public static ExtendedUser mainUser = new ExtendedUser();

    public string socialId = string.Empty;
}
