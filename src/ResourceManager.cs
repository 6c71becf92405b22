/*
 * Keeps the game's language matched to the device language and finds stage content in downloaded
 * asset bundles or in the built-in Resources folder. Every frame, Update maps the system language
 * name to a code and switches the localisation when that code differs from the loaded one.
 * DownloadStage checks whether a stage's configured version is cached; if not, it asks the server
 * for a bundle URL. Either way, loadAssetBundle fetches the bundle, raises progress and completion
 * events, and stores the bundle by stage name. The Load methods search that stage's bundle first
 * and then fall back to Resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using MelriRia;

using SmartLocalization;

public class ResourceManager : MonoBehaviour {
    public enum DownloadCompletionResult {
        DownloadSucceeded,
        DownloadFailed
    }

    /// <summary>
    /// localDownload is true when the bundle was loaded from the cache by file name rather than
    /// from a server URL.
    /// </summary>
    public struct DownloadCompletionInfo {
        public string stageName;
        public bool localDownload;
        public DownloadCompletionResult result;

    }

    public List<string> extraPrefabNames;
    public string debugLocal;
    /// <summary>
    /// Keys are English language names as the localisation manager reports them; any name not
    /// listed falls back to "en".
    /// </summary>
    private Dictionary<string, string> supportedLanguageCodes = new Dictionary<string, string> {
        {"English", "en"},
        {"Spanish", "es"},
        {"German", "de"},
        {"French", "fr"},
        {"Italian", "it"},
        {"Russian", "ru"},
        {"Turkish", "tr"},
        {"Portuguese", "pt-BR"},
        {"Chinese", "zh-CHS"},
        {"Japanese", "ja"},
    };
    public EventHandler onLanguageChange;


    public event Action<string, float> onDownloadProgressChange;
    public event Action<string, DownloadCompletionInfo> onDownloadCompleted;

    /// <summary>
    /// Stages whose server download is under way; DownloadStage refuses a second request for a name
    /// in this list, and the success and failure paths remove it again.
    /// </summary>
    private List<string> stagesBeingDownloaded = new List<string>();
    /// <summary>
    /// A stage with a non-zero version counts as available only while its bundle is kept here.
    /// </summary>
    private Dictionary<string, AssetBundle> stageBundles = new Dictionary<string, AssetBundle>();
    private IEnumerator downloader;
    private static ResourceManager instance;

    /// <summary>
    /// Returns the component set in Awake, so it is null until one has woken; if several wake, the
    /// last one wins.
    /// </summary>
    public static ResourceManager sharedManager {
        get { return instance; }
    }

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Runs every frame, but the language change and the onLanguageChange notification happen only
    /// when the mapped code is supported and differs from the loaded one.
    /// </summary>
    void Update() {
        string languageCode = getLanguageCode(LanguageManager.Instance.GetSystemLanguageEnglishName());
        if (LanguageManager.Instance.IsLanguageSupported(languageCode)) {
            if(LanguageManager.Instance.LoadedLanguage != languageCode) {
                LanguageManager.Instance.ChangeLanguage(languageCode);
                Debug.Log("changed language to:" + languageCode);
            	
				// notify listeners
            	if(onLanguageChange != null) {
	            	onLanguageChange(this, EventArgs.Empty);
	            }
            }

        }
    }

	// this function returns the correct language code for strings from getSystemLanguageEnglishName() in the LanguageManager class
    private string getLanguageCode(string languageName) {
		// For example "German" gives "de", while "Korean", which is not in the table, gives "en".
		string initialLanguageCode = "en";
		
		if(supportedLanguageCodes.ContainsKey(languageName)) {
			initialLanguageCode = supportedLanguageCodes[languageName];
		}

        return initialLanguageCode;
    }


    // MELRIRIA STUFF

    public bool isStageAvailable(string stageName) {
        StageConfiguration config = getStageConfiguration(stageName);

        // Version 0 marks a stage that needs no bundle, so it is always available.
        if (0 < config.version) {
            if (!stageBundles.ContainsKey(stageName)) {
                return false;
            }
        }

        return true;
    }

    private StageConfiguration getStageConfiguration(string stageName) {
        foreach (StageConfiguration config in GameConfig.data.STAGE_CONFIGURATIONS) {
            if (config.name == stageName) {
                return config;
            }
        }

        return null;
    }

    public bool needToDownloadStage(string stageName) {
        StageConfiguration config = getStageConfiguration(stageName);

        int version = 0;
        if (PlayerPrefs.HasKey(stageName + "Version")) {
            version = PlayerPrefs.GetInt(stageName + "Version");
        }

        // Version 3 configured with 2 stored needs a download even if version 3 is cached; with 3
        // stored it needs one only if the cache lacks it.
        bool needToDownload = !Caching.IsVersionCached(stageName + ".unity3d", config.version) || version != config.version;

        return needToDownload;
    }

    public bool isStageDownloadInProgress(string stageName) {
        return stagesBeingDownloaded.Contains(stageName);
    }

    public void DownloadStage(string stageName, IPlayer player) {
		if (isStageDownloadInProgress(stageName) || isStageAvailable(stageName)) {
            Debug.Log("Stage Already downloading or is Available");
            return;
        }

        StageConfiguration config = getStageConfiguration(stageName);

		bool needToDownload = needToDownloadStage(stageName);
        if (needToDownload) {
            // Only versioned stages are fetched, so a version 0 stage gets neither a request nor a
            // completion event here.
            if (config.name == stageName && config.version != 0) {
                // Marked before the request goes out so that calls made while waiting for the
                // server are refused.
                stagesBeingDownloaded.Add(stageName);

                Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    {"stage", stageName}
                };

                ServerRequest request = Reporter.getStandardServerRequestWithParameters(player, parameters);
                request.addField("stage_version", config.version);

                // The reply is JSON whose url field names the bundle to load from the server.
                request.sendRequest("getupdates.php",
                    (WWW completedRequest) => {

                        JSONObject downloadJsonObject = new JSONObject(completedRequest.text);

                        if (downloadJsonObject) {
							string downloadURL = downloadJsonObject.GetField("url").str;
							Debug.Log("downloadURL=" + downloadURL);
							
							StartCoroutine(loadAssetBundle(downloadURL, stageName, config.version, false));
                        }
                        else {
                            // A reply that does not parse is reported as a failed download, the
                            // same as a request error below.
                            stagesBeingDownloaded.Remove(stageName);

                            DownloadCompletionInfo info = new DownloadCompletionInfo();
                            info.stageName = stageName;
                            info.localDownload = false;
                            info.result = DownloadCompletionResult.DownloadFailed;
                            if (onDownloadCompleted != null) {
                                onDownloadCompleted(stageName, info);
                            }
                        }
                    },
                    (WWW completedRequest) => {

                        stagesBeingDownloaded.Remove(stageName);

                        DownloadCompletionInfo info = new DownloadCompletionInfo();
                        info.stageName = stageName;
                        info.localDownload = false;
                        info.result = DownloadCompletionResult.DownloadFailed;
                        if (onDownloadCompleted != null) {
                            onDownloadCompleted(stageName, info);
                        }

                    });
            }
        }
        else {
            // Nothing to download: the bundle is loaded from the cache by its file name, and this
            // path does not use the in-progress list.
            StartCoroutine(loadAssetBundle(stageName + ".unity3d", stageName, config.version, true));
        }

    }

    public void UnloadStage(string stageName) {
        if (stageBundles.ContainsKey(stageName)) {
            // Unload(true) also destroys objects already loaded from the bundle; removing the
            // entry makes a versioned stage unavailable again.
            stageBundles[stageName].Unload(true);
            stageBundles.Remove(stageName);
        }
    }

    private IEnumerator loadAssetBundle(string url, string name, int version, bool localDownload) {
        DownloadCompletionInfo info;

        yield return null;

        float progress = 0;
        float wwwProgress = 0;
        float downloadStart = 0;
        float downloadEnd = 1;
        bool startWatchingHitMax = false;


        // With a version number, LoadFromCacheOrDownload uses Unity's cached copy of that version
        // if there is one and otherwise downloads and caches it; the using block disposes the WWW
        // at the end.
        using (WWW www = WWW.LoadFromCacheOrDownload(url, version)) {
            while (!www.isDone) {
                wwwProgress = www.progress;
                // With downloadStart 0 and downloadEnd 1, the reported value equals the raw
                // progress, so 0.4 reports 0.4.
                progress = downloadStart + wwwProgress * (downloadEnd - downloadStart);
                if (onDownloadProgressChange != null) {
                    onDownloadProgressChange(name, progress);
                }

                // After progress reaches 0.99, a later reading below 0.1 ends the wait loop, and
                // the error check below decides the outcome.
                if (0.99 <= www.progress) {
                    startWatchingHitMax = true;
                }

                if (startWatchingHitMax && www.progress < 0.1) {
                    break;
                }
                yield return null;
            }


            if (www.error == null || www.error == string.Empty) {
                info.stageName = name;
                info.localDownload = localDownload;
                info.result = DownloadCompletionResult.DownloadSucceeded;

                stageBundles[name] = www.assetBundle;
                // Recording the version makes needToDownloadStage return false next time, as long
                // as the cache still holds that version.
                PlayerPrefs.SetInt(name + "Version", version);

                if (onDownloadProgressChange != null) {
                    onDownloadProgressChange(name, 1.0f);
                }

                // Only remote downloads were added to the in-progress list, so only they are
                // removed here.
                if (!localDownload) {
                    stagesBeingDownloaded.Remove(name);
                }

                if (onDownloadCompleted != null) {
                    onDownloadCompleted(name, info);
                }

            }
            else {
                info.stageName = name;
                info.localDownload = localDownload;
                info.result = DownloadCompletionResult.DownloadFailed;
                stagesBeingDownloaded.Remove(name);
                if (onDownloadCompleted != null) {
                    onDownloadCompleted(name, info);
                }

                Debug.Log(www.error + ": " + www.url);
            }
        }
    }

    private void RemoveAssetBundleFromCache(string url, int version) {
        uint crc = 305402420;
        WWW.LoadFromCacheOrDownload(url, version, crc);
    }


    public GameObject LoadPrefab(string name) {
        return LoadPrefab(name, string.Empty);
    }

    public void LoadPrefabAsync(string name, string requestTag, Action<GameObject> onPrefabLoad) {
        StartCoroutine(AsyncPrefabLoadRoutine(requestTag, name, onPrefabLoad));
    }

    private IEnumerator AsyncPrefabLoadRoutine(string requestTag, string name, Action<GameObject> onPrefabLoad) {
        GameObject prefab;

        // Uses the same three-step lookup as LoadPrefab, but asynchronously; the callback is
        // called on every path, with null after an error log when nothing is found.
        if (stageBundles.ContainsKey(requestTag)) {
            AssetBundle stageBundle = stageBundles[requestTag];
            AssetBundleRequest prefabRequest = stageBundle.LoadAsync(name, typeof(GameObject));
            yield return prefabRequest;

            prefab = (GameObject)prefabRequest.asset;
            if (prefab != null) {
                onPrefabLoad(prefab);
                yield break;
            }
        }

        // For example, tag "Stage1" with name "Boss" looks up "Stage1/Boss".
        string prefabPath = requestTag + "/" + name;
        ResourceRequest resourceRequest = Resources.LoadAsync<GameObject>(prefabPath);
        yield return resourceRequest;

        prefab = (GameObject)resourceRequest.asset;
        if (prefab != null) {
            onPrefabLoad(prefab);
            yield break;
        }

        resourceRequest = Resources.LoadAsync<GameObject>(name);
        yield return resourceRequest;

        prefab = (GameObject)resourceRequest.asset;
        if (prefab == null) {
            Debug.LogError("could not find prefab: " + name);
        }
        onPrefabLoad(prefab);
        yield break;
    }

    /// <summary>
    /// Looks in the stage's bundle, then at "&lt;requestTag&gt;/&lt;name&gt;" in Resources, then at
    /// the name alone, and returns null after logging if all three miss.
    /// </summary>
    public GameObject LoadPrefab(string name, string requestTag) {
        GameObject prefab;

        if (stageBundles.ContainsKey(requestTag)) {
            AssetBundle stageBundle = stageBundles[requestTag];
            prefab = (GameObject)stageBundle.Load(name, typeof(GameObject));
            if (prefab != null) {

                return prefab;
            }
        }

        string prefabPath = requestTag + "/" + name;
        prefab = Resources.Load<GameObject>(prefabPath);
        if (prefab != null) {
            return prefab;
        }

        prefab = Resources.Load<GameObject>(name);
        if (prefab == null) {
            Debug.LogError("could not find prefab: " + name);
        }

        return prefab;
    }

    public AudioClip LoadSound(string name, string requestTag) {
        AudioClip sound;

        if (stageBundles.ContainsKey(requestTag)) {
            AssetBundle stageBundle = stageBundles[requestTag];
            sound = (AudioClip)stageBundle.Load(name, typeof(AudioClip));
            if (sound != null) {
                return sound;
            }
        }

        // No asset bundle loaded prefabs, load from resources
        string prefabPath = requestTag + "/" + name;
        sound = Resources.Load<AudioClip>(prefabPath);
        if (sound != null) {
            return sound;
        }

        sound = Resources.Load<AudioClip>(name);
        if (sound == null) {
            Debug.LogError("could not find audio clip: " + name);
        }

        return sound;
    }

    public TextAsset LoadTextAsset(string name, string requestTag) {
        TextAsset textAsset;

        // Text assets come only from the tagged Resources path, never from a stage bundle or from
        // the untagged name.
        string textPath = requestTag + "/" + name;
        textAsset = Resources.Load<TextAsset>(textPath);

        if (textAsset == null) {
            Debug.LogError("could not find xml: " + textPath);
        }

        return textAsset;
    }
}
