// Stand-in for the maker's own server plugin (DortadorServerComponent): only the subscription and time URLs
// that UserSubscription.cs reads, all empty (no host). Nothing in the game calls UserSubscription.
public class DortadorServerComponent
{
    public class ComponentParameters
    {
        public string URL_GET_SUBSCRIPTION = string.Empty;
        public string URL_GET_SUBSCRIPTION_SANDBOX = string.Empty;
        public string URL_SEND_SUBSCRIPTION = string.Empty;
        public string URL_SEND_SUBSCRIPTION_SANDBOX = string.Empty;
        public string URL_GET_TIME = string.Empty;
    }

    public static ComponentParameters componentParameters = new ComponentParameters();
}
