// Stand-in for namespaces that src/ imports (using) but takes no type from, and that no package here serves:
// Amazon.CognitoIdentity (AWSSDK.CognitoIdentity), Tapjoy (Tapjoy SDK), UnityEngine.WSA, UnityEngine.SocialPlatforms(.Impl)
// and UnityEngine.Purchasing.Security (Unity). An empty namespace declaration doesn't cross an assembly reference,
// so this file is compiled INTO THE GAME'S ASSEMBLY (src/NBPT.csproj includes it; stubs/Stubs.csproj leaves it out).
// An empty declaration is enough for `using X;` and `using Alias = X;` to compile.
namespace Amazon.CognitoIdentity { }
namespace Tapjoy { }
namespace UnityEngine.WSA { }
namespace UnityEngine.SocialPlatforms.Impl { }
namespace UnityEngine.Purchasing.Security { }
