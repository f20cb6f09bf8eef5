// Stand-in for the JsonFx library's namespace: nothing of it is used, it only lets "using JsonFx.Json;" compile.
namespace JsonFx.Json
{
	// An empty namespace leaves nothing in the assembly, so another assembly could not name it: this class keeps it there.
	internal class JsonFxNamespace { }
}
