// Stand-in for the LitJson library's namespace (not the library): src only imports it; JSON work is done with Newtonsoft.Json.
namespace LitJson
{
}
