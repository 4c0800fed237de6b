// Stand-in for the Google Play Games plug-in (a sign-in service, not rebuilt): the namespaces the scripts
// import, nothing more.
namespace GooglePlayGames { internal static class Namespace { } }
namespace GooglePlayGames.BasicApi { internal static class Namespace { } }
namespace GooglePlayGames.BasicApi.SavedGame { internal static class Namespace { } }
