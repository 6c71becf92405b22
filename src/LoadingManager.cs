/*
 * Shows a loading screen prefab with a timeout, and loads stages through a StageLoader prefab;
 * both are fetched from ResourceManager under a request tag. isLoading keeps a single loading
 * screen at a time. startLoading is ignored while a screen is up. stopLoading destroys the screen,
 * whether it is called directly or by the screen's timeout.
 */
using UnityEngine;
using MelriRia;

public class LoadingManager
{
	public static LoadingManager instance;
	
	private bool isLoading = false;
	private LoadingScreen loadingScreen = null;
    /// <summary>
    /// This tag is passed to ResourceManager by startLoading only; until setResourceRequestTag
    /// runs, it is the empty string.
    /// </summary>
    private string resourceRequestTag = string.Empty;
    private GameObject loadingScreenGameObject = null;
	
	private IStageLoader stageLoader= null;
	
	
	public static LoadingManager sharedManager()
	{
		if (instance == null)
		{
			instance = new LoadingManager();
		}
		return instance;
	}

    public void setResourceRequestTag(string resourceRequestTag)
    {
        this.resourceRequestTag = resourceRequestTag;
    }
	
	public void startLoading(float timeout,string loadingText)
	{
		if (!isLoading)
		{
            GameObject loadingScreenPrefab = ResourceManager.sharedManager.LoadPrefab("LoadingScreen", resourceRequestTag);
            loadingScreenGameObject = (GameObject)MonoBehaviour.Instantiate(loadingScreenPrefab);
			loadingScreen = loadingScreenGameObject.GetComponent<LoadingScreen>();
			loadingScreen.timeout = timeout;
			loadingScreen.LoadingText = loadingText;			
			// On timeout the screen calls back into stopLoading, which clears isLoading so that a
			// later startLoading can show a new screen.
			loadingScreen.onTimeout += onLoadingScreenTimeout;
			isLoading=true;
		}		
	}
	
	private IStageLoader CreateStageLoader(string resourceRequestTag)
    {
        GameObject stageLoaderPrefab = ResourceManager.sharedManager.LoadPrefab("StageLoader", resourceRequestTag);
        GameObject stageLoaderGoj = (GameObject)MonoBehaviour.Instantiate(stageLoaderPrefab);
        IStageLoader stageLoader = (IStageLoader)stageLoaderGoj.GetComponent(typeof(IStageLoader));
		return stageLoader;
	}
	
	public void LoadStage(string requestTag,string stageName,StageOpenTriggerType triggerType)
	{
		IStageLoader stageLoader = CreateStageLoader(requestTag);
		stageLoader.LoadStage(stageName,triggerType);
		this.stageLoader = stageLoader;
	}
	
	public void stopLoading()
	{
		if (isLoading)
		{
			MonoBehaviour.DestroyImmediate(loadingScreenGameObject);
			isLoading=false;
		}
	}
	
	private void onLoadingScreenTimeout()
	{
		stopLoading();
	}
}
