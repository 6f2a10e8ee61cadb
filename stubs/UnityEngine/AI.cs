// Stand-in for the UnityEngine.AI namespace (navigation): src only imports it.
namespace UnityEngine.AI { }
