// Stand-in for the UnityEngine.Assertions namespace: src only imports it (no Assert call).
namespace UnityEngine.Assertions { }
