/*
 * Wraps the Facebook SDK's init, login and logout for the game. It remembers the logged-in user id
 * and reports login and logout events to analytics with the current player's standard report.
 * Login keeps the player and the success and failure callbacks in fields until the SDK calls
 * loginCallBack, so a second login made before the first answers replaces them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelriRia;

namespace MelriRia
{
public class FacebookManager : MonoBehaviour {	
	private static FacebookManager _sharedFacebookManager;
	
	private System.Action<FBResult> onFaliure;
	private System.Action<FBResult> onSuccsess;
	
	/// <summary>
	/// Set to the SDK user id on login and back to not_connected on logout; this value is what the
	/// login report sends.
	/// </summary>
	private string fbid = "not_connected";
    private IPlayer currentPlayer;
	
	public static FacebookManager instance
	{	
		get
		{
			if (_sharedFacebookManager == null)
			{
				_sharedFacebookManager = FacebookManager.Create();
			}
			return _sharedFacebookManager;
		}
	}
	
	void Start ()
    {
    }
	
	public void init ()
	{	
		FB.Init(SetInit, OnHideUnity, null);
		Debug.Log("Facebook was inited");
	}
	
	void SetInit ()
	{
		enabled = true;
	}
	
	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}
	
	public void login(IPlayer player,System.Action<FBResult> onSuccess = null,System.Action<FBResult> onFaliure = null)
	{
		login(player,string.Empty,onSuccess,onFaliure);
	}
	
	public void login(IPlayer player,string premissions,System.Action<FBResult> onSuccess = null,System.Action<FBResult> onFaliure = null)
	{
        this.currentPlayer = player;
		this.onSuccsess = onSuccess;
		this.onFaliure = onFaliure;
		FB.Login(premissions, loginCallBack);
	}

	void loginCallBack (FBResult result) {
		// Success is judged by FB.IsLoggedIn, not by the result object. Any other outcome, whether
		// a cancel or an error, goes to the failure callback.
		if (FB.IsLoggedIn) {
			Debug.Log(String.Format("fbid is: {0}", FB.UserId));	
			fbid = FB.UserId;
            // The report is sent before onSuccsess runs, so it uses the player given to the latest
            // login call.
            reportFBLogin();
			if (onSuccsess != null)
				onSuccsess.Invoke(result);
		} else {
			Debug.Log("User cancelled login");
			if (onFaliure != null)
				onFaliure.Invoke(result);		
		}
	}

    private void reportFBLogin()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>() { { "fbid", fbid } };
        Dictionary<string, string> report = Reporter.makeStandardReportWithParameters(currentPlayer, parameters);
        AnalyticsManager.sharedManager().reportEvent("FACEBOOK_LOGIN", report);
    }
	
	public void logout()
	{
		FB.Logout();
		fbid = "not_connected";
        reportFBLogout();
        Debug.Log("User loged out");
	}

    private void reportFBLogout()
    {
        AnalyticsManager.sharedManager().reportEvent("FACEBOOK_LOGOUT", Reporter.makeStandardReport(currentPlayer));
    }

    /// <summary>
    /// Reads the SDK directly rather than the stored fbid, so it follows the SDK's current state; a
    /// null or empty id returns not_connected.
    /// </summary>
    public string getFacebookId()
    {
        if (FB.UserId == null || FB.UserId.Equals(string.Empty))
            return "not_connected";
        return FB.UserId;
    }

	private static FacebookManager Create()
	{
		GameObject facebookManagerObject = new GameObject("Facebook Manager");
		return facebookManagerObject.AddComponent<FacebookManager>();
	}
}
}
