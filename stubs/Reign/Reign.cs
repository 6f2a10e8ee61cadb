// Stand-in for the Reign plug-in's namespace: src only imports it.
namespace Reign { }
