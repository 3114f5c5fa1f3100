/*
 * Lazily loads and trims the SVN_Revision text resource and caches it. While the cached value is
 * empty, every call retries the load.
 */
using UnityEngine;

public static class SVNRevision {
	static string revision = "";

	public static string GetRevision() {
		if (revision == "") {
			TextAsset revisionTextAsset = Resources.Load("SVN_Revision") as TextAsset;
			if (revisionTextAsset != null) {
				revision = revisionTextAsset.text.Trim();
			}
		}
		return revision;
	}
}
