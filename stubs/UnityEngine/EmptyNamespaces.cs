// Stand-in for the Unity engine and its standard assets: namespaces that the scripts name in using
// lines and take nothing from. An empty namespace exists only in the assembly that declares it, so
// the scripts' project compiles this file too.
namespace UnityEngine.Assertions.Must { }

namespace UnityStandardAssets.CrossPlatformInput { }
