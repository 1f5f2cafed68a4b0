// Stand-in for the Fyber SDK's namespace FyberPlugin (not the real SDK): src only imports it; the rewarded-video wrapper is
// stubs/Services/FyberService.cs.
namespace FyberPlugin
{
}
