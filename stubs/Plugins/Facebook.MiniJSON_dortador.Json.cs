// Stand-in for the namespace Facebook.MiniJSON_dortador (the Facebook SDK's JSON parser, renamed by the maker):
// World.cs names it in a using directive; a namespace exists for another assembly only through a type in it,
// so this empty class holds it. The decoder every caller uses is the global MiniJSON_dortador.
namespace Facebook.MiniJSON_dortador
{
    public static class Json
    {
    }
}
