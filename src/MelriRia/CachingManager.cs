/*
 * Loads images by URL for callers. It prefers a PNG copy in the persistent data folder; otherwise
 * it downloads the image and writes that copy. Each URL has at most one fetch in flight: requests
 * for a URL that is already being fetched are queued in dowanloadReuests and answered together
 * when the first coroutine finishes. The shared instance is created on demand on a new GameObject,
 * and Awake and Start point the shared reference at the running instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using MelriRia;

namespace MelriRia
{
public class CachingManager : MonoBehaviour
{		
	private static CachingManager _sharedCachingManager;
	public static CachingManager instance
	{	
		get
		{
			if (_sharedCachingManager == null)
			{
				_sharedCachingManager = CachingManager.Create();
			}
			return _sharedCachingManager;
		}
	}
    /// <summary>
    /// Maps an image URL to the callbacks and senders waiting on it. An entry exists from the first
    /// request until its result is delivered or failed.
    /// </summary>
    private Dictionary<string, CachingManagerDownloadRequests> dowanloadReuests = new Dictionary<string, CachingManagerDownloadRequests>();
	
	/// <summary>
	/// Unlike instance, this returns null if no CachingManager has been created or awakened yet.
	/// </summary>
	public static CachingManager SharedCachingManager()
	{
		return _sharedCachingManager;
	}
	
	void Start ()
	{
		_sharedCachingManager = this;
	}
	
	void Awake()
	{
		_sharedCachingManager = this;
	}
	
	public void LoadImageFromCacheOrWeb(string imageURL,object sender, Action<Texture2D,object> onComplete, Action<object> onFaliure)
	{
		StartCoroutine(LoadImageFromCacheOrWebRoutine(imageURL, sender, onComplete, onFaliure));
	}
		
	public IEnumerator LoadImageFromCacheOrWebRoutine (string imageURL,object sender, Action<Texture2D, object> onComplete, Action<object> onFaliure)
	{
        CachingManagerDownloadRequests req;
        lock(this)
        {
            req = null;
            // A URL that is already being fetched only has its callbacks queued; the coroutine
            // that created the entry answers them.
            if (dowanloadReuests.ContainsKey(imageURL))
            {
                dowanloadReuests.TryGetValue(imageURL, out req);
                req.onCompletes.Add(onComplete);
                req.sender.Add(sender);
                req.onFailures.Add(onFaliure);
                yield break;
            }
            else
            {
                req = new CachingManagerDownloadRequests();
                req.onCompletes.Add(onComplete);
                req.sender.Add(sender);
                req.onFailures.Add(onFaliure);
                dowanloadReuests.Add(imageURL, req);
            }
        }
		// The cache file name is built from the URL's hash code, so the lookup, the delete and the
		// later write all use the same path for a given URL.
		bool isTextureInCache = false;
		//load from memory if already downloaded in the past
		if(File.Exists(Application.persistentDataPath+"/asset"+imageURL.GetHashCode()))
		{
			Texture2D inCacheTexture = LoadImageFromCache(Application.persistentDataPath+"/asset"+imageURL.GetHashCode());
			if (isValidTexture(inCacheTexture))
			{
				isTextureInCache = true;
				completeAllPendingRequestsForURL(inCacheTexture, imageURL);
				yield break;
			}
			else
			{
				isTextureInCache = false;
				// A cached image that fails isValidTexture is deleted, and the code falls through
				// to a fresh download.
				File.Delete(Application.persistentDataPath+"/asset"+imageURL.GetHashCode());
			}
		}
		
		//if texture is not in cache then download from the web, save it to memory and return it to user
		if(!isTextureInCache)
		{
			string filename = "asset"+imageURL.GetHashCode();
			string path = "" + Application.persistentDataPath + "/" + filename;
			WWW www = new WWW(imageURL);
			yield return www;
			// The texture is taken once: each read of www.texture makes a new one.
			Texture2D getFromWeb = www.error == null ? www.texture : null;
			www.Dispose();
			// A download error or an invalid texture fails every queued request for the URL.
			if (getFromWeb != null && isValidTexture(getFromWeb))
			{
				byte[] _bytes =getFromWeb.EncodeToPNG();
		  
			  	// A failed write is only logged; callers still receive the downloaded texture,
			  	// without a cached copy.
			  	try
			  	{
			    	using (FileStream _fileStream = new FileStream(path, FileMode.Create))
			    	{	
			      		using (BinaryWriter _binaryWriter = new BinaryWriter (_fileStream))
			      		{
			        		_binaryWriter.Write(_bytes);
			      		}
			    	}
			  	}
			  	catch(Exception e)
			  	{
			  		Debug.LogError("Cache Manager failed writing to memory, will return texture without saving it: Exception="+e.Message);
			  	}
				
				completeAllPendingRequestsForURL(getFromWeb, imageURL);
				yield break;
			} 
			else 
			{
				failAllPendingRequestsForURL(imageURL);
			}
		}
	}
	
	private Texture2D LoadImageFromCache(string path)
	{
		using (FileStream fileStream = new FileStream(path, FileMode.Open))
		{
			BinaryReader binaryReader = new BinaryReader (fileStream);
			try
			{
				FileInfo fileInfo = new FileInfo(path);
				// The whole file is read, and LoadImage resizes the 4x4 placeholder texture to the
				// stored image's real size.
				byte[] _bytes = binaryReader.ReadBytes((int)fileInfo.Length);
				Texture2D inCacheTexture = new Texture2D (4, 4, TextureFormat.ARGB32, false);
				inCacheTexture.LoadImage(_bytes);
				return inCacheTexture;
			}
			finally
			{
				if(binaryReader != null)
                    binaryReader.Dispose();
			}

		} 
	}

	private void failAllPendingRequestsForURL(string imageURL)
    {
        lock (this)
        {
            CachingManagerDownloadRequests req = null;
            dowanloadReuests.TryGetValue(imageURL, out req);
            // Callbacks and senders share indices, so the i-th callback gets the sender of the
            // i-th request; null callbacks are skipped.
            for (int i = 0; i < req.onFailures.Count; i++)
            {
                if (req.onFailures[i] != null)
                    req.onFailures[i](req.sender[i]);
            }
            dowanloadReuests.Remove(imageURL);
        }
	}
	
	private void completeAllPendingRequestsForURL(Texture2D texture, string imageURL)
    {
        lock (this)
        {
            CachingManagerDownloadRequests req = null;
            dowanloadReuests.TryGetValue(imageURL, out req);
            for (int i = 0; i < req.onCompletes.Count; i++)
            {
                if (req.onCompletes[i] != null)
                    req.onCompletes[i](texture, req.sender[i]);
            }
            // Removing the entry after delivery lets a later request for the URL start a new cache
            // read or download.
            dowanloadReuests.Remove(imageURL);
        }
	}
	
	private bool isValidTexture(Texture2D texture)
	{
		if (texture.width == 8 && texture.height == 8)
		{
			return false;   // width and height is 8 only when texture is not found (404)
		}
		else
		{
			return true;
		}
	}

	private static CachingManager Create()
	{
		GameObject cachingManagerObject = new GameObject("Caching Manager");
		return cachingManagerObject.AddComponent<CachingManager>();
	}
}

/// <summary>
/// Parallel lists with one slot per queued request. They stay in step because every add writes to
/// all three lists together.
/// </summary>
public class CachingManagerDownloadRequests
{
    public List<object> sender = new List<object>();
    public List<Action<Texture2D, object>> onCompletes = new List<Action<Texture2D,object>>();
    public List<Action<object>> onFailures = new List<Action<object>>();
}
}
