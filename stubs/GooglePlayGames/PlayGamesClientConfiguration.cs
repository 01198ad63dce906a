// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): the client configuration
// and its builder, plain (no options are used).
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        PlayGamesClientConfiguration() { }

        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}
