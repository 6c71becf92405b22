/*
 * Sends a form POST to the game server through a throwaway GameObject that carries one request.
 * createRequest makes the object, and the addField methods fill its form. A send method then
 * builds the URL from the MELRIRIA host constant and starts getResult, which waits for the reply,
 * calls the completion or failure delegate, and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerRequest : MonoBehaviour
{
    public static readonly string HOST_DEV = "203.0.113.10";
    public static readonly string HOST_MELRIRIA = "game-server.example";

    public delegate void OnCompletion(WWW completedRequest);
    public delegate void OnFailure(WWW completedRequest);

    private OnCompletion onCompletionDelegate;
    private OnFailure onFailureDelegate;

    private WWWForm parameters = new WWWForm();

    public static ServerRequest createRequest()
    {
        // Each call builds a new GameObject, so every request has its own form and delegates.
        GameObject gameObject = new GameObject("ServerRequest");
        gameObject.AddComponent(typeof(ServerRequest));
        return gameObject.GetComponent<ServerRequest>();
    }

    public void addField(string fieldName, int val)
    {
        parameters.AddField(fieldName, val);
    }

    public void addField(string fieldName, string val)
    {
        parameters.AddField(fieldName, val);
    }

    public void addFields(Dictionary<string,string> parameters)
    {
        foreach(KeyValuePair<string,string> kv in parameters)
        {
            this.parameters.AddField(kv.Key,kv.Value);
        }
    }

    public void sendRequest(string requestUrl)
    {
        sendRequest(requestUrl, null, null);
    }

    public void sendRequest(string requestUrl, OnCompletion onCompletion)
    {
        sendRequest(requestUrl, onCompletion, null);
    }

    public void sendRequest(string requestUrl, OnCompletion onCompletion, OnFailure onFailure)
    {
        string url = string.Format("http://{0}/{1}", HOST_MELRIRIA, requestUrl);
        // The WWW is built from the form here, so fields must be added before sending.
        WWW www = new WWW(url, parameters);
        onCompletionDelegate = onCompletion;
        onFailureDelegate = onFailure;
        StartCoroutine(getResult(www));
    }

    public void sendSessionRequest(string requestUrl, string sessionId, OnCompletion onCompletion)
    {
        // The session ID goes in the query string; no failure delegate is set on this path, so
        // errors are only logged.
        string url = string.Format("http://{0}/{1}?PHPSESSID={2}", HOST_MELRIRIA, requestUrl, sessionId);
	WWW www = new WWW(url, parameters);
        onCompletionDelegate = onCompletion;
        StartCoroutine(getResult(www));
    }

    private IEnumerator getResult(WWW www)
    {
        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            if (onCompletionDelegate != null)
            {
                onCompletionDelegate(www);
            }
        }
        else
        {
            if (onFailureDelegate != null)
            {
                onFailureDelegate(www);
            }
            Debug.Log("error www: " + www.error + " --- " + www.url);
        }

        // The object is destroyed after either outcome, so a request component serves one send
        // only.
        Destroy(this.gameObject);
    }
}
