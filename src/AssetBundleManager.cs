/*
 * Loads asset bundles synchronously or as coroutines. Each resource name becomes a lower-cased
 * path under AssetBundleDir, and a bundle already held in the path-keyed cache is reused. On a
 * fresh load, the bundle's dependencies are read from a manifest that is loaded lazily on first
 * need. Each dependency goes through the same load methods, which in turn load their own
 * dependencies. When no bundle file exists for a name, the sync load and LoadAsync retry with the
 * bundle of the name's enclosing folder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads asset bundles from AppConst.AssetBundleDir together with their manifest dependencies. Each
/// bundle is cached by full path and held, since a bundle that stays loaded cannot be loaded again;
/// one that was unloaded is loaded anew.
/// </summary>
public class AssetBundleManager : Manager {

	/// <summary>
	/// Callback for the coroutine loads: LoadAsync passes the AssetBundle, and LoadAllAsync passes
	/// the AssetBundleRequest for its assets.
	/// </summary>
	public delegate void OnAsyncCallback (params object[] kArgs);


	/// <summary>
	/// Loaded on the first dependency lookup and then kept; while it stays null, dependency loading
	/// is skipped and the load is tried again on the next call.
	/// </summary>
	private AssetBundleManifest m_Manifest = null;
	/// <summary>
	/// Keyed by the lower-cased full path, so names that differ only in case share one entry.
	/// </summary>
	private Dictionary<string, AssetBundle> m_kBundleList = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Loads one bundle and then all of its assets, and hands the finished asset request to the
	/// callback; there is no folder fallback, and a missing file ends the coroutine without calling
	/// back.
	/// </summary>
	public IEnumerator LoadAllAsync(string strResName, OnAsyncCallback kCallback) {
		string strFullPath = GetAssetbundleFullName (strResName);

		// Waits one frame before the cache is checked.
		yield return null;
		AssetBundle kABObj = null;
		if (m_kBundleList.ContainsKey (strFullPath) && null != m_kBundleList [strFullPath]) {
			kABObj = m_kBundleList [strFullPath];
		} else {
			bool bExists = PathUtils.IsFileExists (strFullPath);
			if (!bExists) {
				yield break;
			}
			AssetBundleCreateRequest kRequest = AssetBundle.LoadFromFileAsync (strFullPath);
			yield return kRequest;
			if (null != kRequest.assetBundle) {
				kABObj = kRequest.assetBundle;
				m_kBundleList [strFullPath] = kABObj;
				// Dependencies are only loaded with a freshly loaded bundle, not a cached one; the
				// inner coroutine is stepped here and each of its yields is passed up, so the
				// caller's coroutine waits on them.
				IEnumerator iter = LoadDependenciesASync (strResName);
				while (iter.MoveNext()) {
					yield return iter.Current;
				}
			}
		}

		AssetBundleRequest kABRequest = null;
		// If the file existed but failed to load, the callback gets a null request.
		if (null != kABObj) {
			kABRequest = kABObj.LoadAllAssetsAsync ();
			yield return kABRequest;
		}

		if (kCallback != null) {
			kCallback (kABRequest);
		}
		yield return null;
	}

	public IEnumerator LoadAsync(string strResName, OnAsyncCallback kCallback = null) {
		string strFullPath = GetAssetbundleFullName (strResName);
		yield return null;

		AssetBundle kABObj = null;
		if (m_kBundleList.ContainsKey (strFullPath) && null != m_kBundleList [strFullPath]) {
			kABObj = m_kBundleList [strFullPath];
		} else {
			bool bExists = PathUtils.IsFileExists (strFullPath);
			if (!bExists) {
				// Example: "UI/Login/bg" becomes AssetBundleDir + "/ui/login" + ABPostfix, the
				// bundle of the enclosing folder; the recursive call strips AssetBundleDir and its
				// slash back off, and since the name now holds ABPostfix it is not appended again.
				strFullPath = GetAssetbundleFullNameDir (strResName);
				bExists = PathUtils.IsFileExists (strFullPath);
				if (!bExists) {
					yield break;
				}
				// The folder's bundle is cached and finds its dependencies under its own name.
				IEnumerator iterDir = LoadAsync (strFullPath.Substring (AppConst.AssetBundleDir.Length + 1), kCallback);
				while (iterDir.MoveNext()) {
					yield return iterDir.Current;
				}
				yield break;
			}
			AssetBundleCreateRequest kRequest = AssetBundle.LoadFromFileAsync (strFullPath);
			yield return kRequest;
			if (null != kRequest.assetBundle) {
				kABObj = kRequest.assetBundle;
				m_kBundleList [strFullPath] = kABObj;
				IEnumerator iter = LoadDependenciesASync (strResName);
				while (iter.MoveNext()) {
					yield return iter.Current;
				}
			}
		}

		// The callback receives null when the file exists but can't be loaded; if neither the file
		// nor the folder bundle exists, it is not called.
		if (kCallback != null) {
			kCallback (kABObj);
		}

		yield return null;
	}

	/// <summary>
	/// Synchronous counterpart of LoadAsync with the same cache, folder fallback and dependency
	/// loading; returns null when nothing could be loaded.
	/// </summary>
	public AssetBundle LoadSync(string strResName) {
		string strFullPath = GetAssetbundleFullName ( strResName);
		AssetBundle kABObj = null;
		if (m_kBundleList.ContainsKey (strFullPath) && null != m_kBundleList [strFullPath]) {
			kABObj = m_kBundleList [strFullPath];
		} else {
			bool bExists = PathUtils.IsFileExists ( strFullPath);
			if (!bExists) {
				strFullPath = GetAssetbundleFullNameDir ( strResName);
				bExists = PathUtils.IsFileExists (strFullPath);
				if (!bExists) {
					return kABObj;
				}
				return LoadSync (strFullPath.Substring (AppConst.AssetBundleDir.Length + 1));
			}
			kABObj = AssetBundle.LoadFromFile (strFullPath);
			if (null != kABObj ) {
				m_kBundleList [strFullPath] = kABObj;
				LoadDependenciesSync ( strResName);
			}
		}
		return kABObj;
	}

	/// <summary>
	/// ABPostfix is appended only when the name holds it nowhere, e.g. "Hero" gives AssetBundleDir
	/// + "/hero" + ABPostfix; the whole path, directory included, is lower-cased.
	/// </summary>
	protected string GetAssetbundleFullName(string strResName) {
		int iPos = strResName.LastIndexOf(AppConst.ABPostfix);
		if (iPos == -1) {
			strResName += AppConst.ABPostfix;
		}
		string strFullName = AppConst.AssetBundleDir + "/" + strResName;
		strFullName = strFullName.ToLower ();
		return strFullName;
	}

	/// <summary>
	/// Turns backslashes into slashes, then drops the last path segment, so "UI\Login\bg" maps to
	/// the "ui/login" bundle; a name without a slash is kept whole.
	/// </summary>
	protected string GetAssetbundleFullNameDir(string strResName) {
		strResName = strResName.Replace ("\\", "/");
		int iPos = strResName.LastIndexOf ("/");
		if (iPos != -1) {
			strResName = strResName.Substring (0, iPos);
		}
		iPos = strResName.LastIndexOf (AppConst.ABPostfix);
		if (iPos == -1) {
			strResName += AppConst.ABPostfix;
		}
		string strFullName = AppConst.AssetBundleDir + "/" + strResName;
		strFullName = strFullName.ToLower ();
		return strFullName;
	}

	/// <summary>
	/// Builds the name the manifest knows a bundle by: the project data path prefix is removed, and
	/// the result is lower-cased and given ABPostfix if it lacks it.
	/// </summary>
	protected string GetAssetBundleRelativeName(string strResName) {
		strResName = strResName.Replace( Application.dataPath + "/", string.Empty);
		strResName = strResName.ToLower ();
		int iPos = strResName.LastIndexOf (AppConst.ABPostfix);
		if (iPos == -1) {
			strResName += AppConst.ABPostfix;
		}
		return strResName;
	}

	protected void LoadDependenciesSync(string strResName) {
		if (null == m_Manifest) {
			// The manifest lives in the bundle named StreamingAssets under AssetBundleDir; that
			// bundle is not put in the cache.
			AssetBundle kManifestFile = AssetBundle.LoadFromFile (AppConst.AssetBundleDir + "/StreamingAssets");
			if (null != kManifestFile) {
				m_Manifest = kManifestFile.LoadAsset<AssetBundleManifest> ("AssetBundleManifest");
			}
		}
		if (null == m_Manifest) {
			return;
		}
		strResName = GetAssetBundleRelativeName (strResName);
		// GetAllDependencies lists indirect dependencies too; bundles already cached come back
		// from LoadSync without reloading.
		string[] deps = m_Manifest.GetAllDependencies (strResName);
		for (int i = 0; i < deps.Length; i++) {
			LoadSync (deps [i]);
		}
	}

	protected IEnumerator LoadDependenciesASync(string strResName) {
		if (null == m_Manifest) {
			// Same lazy manifest load as LoadDependenciesSync, done with async requests.
			AssetBundleCreateRequest kRequest = AssetBundle.LoadFromFileAsync (AppConst.AssetBundleDir + "/StreamingAssets");
			yield return kRequest;
			if (null != kRequest.assetBundle) {
				AssetBundle kAssetBundle = kRequest.assetBundle;
				AssetBundleRequest kABRequest = kAssetBundle.LoadAssetAsync<AssetBundleManifest> ("AssetBundleManifest");
				yield return kABRequest;
				m_Manifest = kABRequest.asset as AssetBundleManifest;
			}
		}
		if (null == m_Manifest) {
			yield break;
		}
		strResName = GetAssetBundleRelativeName (strResName);
		string[] depNames = m_Manifest.GetAllDependencies (strResName);
		for (int i = 0; i < depNames.Length; i++) {
			// Each dependency is loaded with no callback, and its own dependencies follow in turn
			// when it was not cached.
			IEnumerator iter = LoadAsync (depNames[i], null);
			while (iter.MoveNext()) {
				yield return iter.Current;
			}
		}
		yield return null;
	}

}
