// Stand-in for the MiniJSON script's namespace (not the script): src only imports it; JSON work is done with Newtonsoft.Json.
namespace MiniJSON
{
}
