/*
 * Serializable holder for a build's version number, kept as text.
 */
namespace BuildTools
{
	[System.Serializable]
	public class BuildSettings
	{
		public string versionNumber;
	}
}
