using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


/// <summary>
/// Immutable result handed to callbacks: status, server message and the response's data object.
/// </summary>
[Serializable]
public class APICallBack
{
    private readonly APIStatus _status;
    private readonly string _message;
    private readonly JObject _data;

    public APICallBack(APIStatus status,string message,JObject data)
    {
        _status = status;
        _message = message;
        _data = data;
    }

    public JObject Data
    {
        get
        {
            return _data;
        }
    }

    public string Message
    {
        get
        {
            return _message;
        }
    }
    public APIStatus Status
    {
        get
        {
            return _status;
        }
    }
}

public class ServerAPI : MonoBehaviour
{
    public enum Actions
    {
        exchange,
        check_code,
        iap,
        info
    }

    public const string NETWORK_UNSTABABLE = "NetworkUnstabable";
    public const float TIMEOUT = 5f; 
    /// <summary>
    /// Set by the first instance to wake; later instances destroy their GameObject.
    /// </summary>
    public static ServerAPI instanse;
    /// <summary>
    /// Callbacks waiting to be bound to a request; each entry is consumed when its request starts.
    /// </summary>
    public Dictionary<string, Action<APICallBack>> ToDos = new Dictionary<string, Action<APICallBack>>();
    /// <summary>
    /// Running request coroutines by id; an id must be absent here before a new request with it
    /// starts, since Add throws on duplicates.
    /// </summary>
    public Dictionary<string, Coroutine> Coroutines = new Dictionary<string, Coroutine>();
    Dictionary<string, Temperary> _temperary = new Dictionary<string, Temperary>();
    /// <summary>
    /// Saved copy of a request's inputs and callback, kept so RunTemperary can resend it.
    /// </summary>
    private class Temperary
    {
        public string url;
        public string[] paramKey;
        public string[] paramValue;
        public Action<APICallBack> todo;
        public string id;
        public Method method;
    }

    void Awake()
    {
        if (instanse == null)
        {
            instanse = this;
        }
        else if (instanse != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// GET and POST share one builder; any other Method value is ignored and nothing is sent.
    /// </summary>
    public void Remote(string url, string[] paramKey, string[] paramValue, string id,Method method)
    {
        switch(method)
        {
            case Method.GET:
            case Method.POST:
                POST_OR_GET(url,paramKey,paramValue,id, (method == Method.POST));
                break;
            case Method.PUT:
                Put(url,paramKey,paramValue,id);
                break;
            default:
                break;
        }

     }

    public void StopAPI(string id)
    {
        if(Coroutines.ContainsKey(id))
        {
            if (Coroutines[id] != null)
                StopCoroutine(Coroutines[id]);
            Coroutines.Remove(id);
        }
    }

    #region POST_OR_GET
    void POST_OR_GET(string url, string[] paramKey, string[] paramValue, string id,bool post = false)
    {
        _temperary.Add(id, new Temperary() { id = id, paramKey = paramKey, paramValue = paramValue, url = url,method = post?(Method.POST):(Method.GET),
            todo = (Action<APICallBack>)ToDos[id].Clone() });
        
        WWWForm wwwForm = new WWWForm();
        WWW www;
        var header = wwwForm.headers;
        byte[] body = null;
        if (paramKey.Length > 0)
        {
            if(!post)
            {
                string param = "?";
                // For GET the token moves into a fresh header dictionary and the other pairs form
                // the query string; for example keys a, token, b with values 1, t, 2 give ?a=1&b=2
                // plus a token header.
                header = new Dictionary<string, string>();
                for (int i = 0; i < paramKey.Length; i++)
                {
                    if (paramKey[i].Equals("token"))
                    {
                        header.Add("token", paramValue[i]);
                        
                    }
                    else
                    {
                        param += paramKey[i] + "="+Uri.EscapeDataString(paramValue[i]);
                        if (i != paramKey.Length - 1)
                            param += "&";
                    }
                }
                url += param;
            }
            else
            {
                // For POST the pairs become form fields, except the token, which goes into the
                // form's header dictionary.
                for (int i = 0; i < paramKey.Length; i++)
                {
                    if (paramKey[i].Equals("token"))
                    {
                        header.Add("token", paramValue[i]);

                    }
                    else
                    {
                        wwwForm.AddField(paramKey[i], paramValue[i]);
                    }
                }
                body = wwwForm.data;
            }          
        }

        if (post)
        {
            // Forces a URL-encoded content type on every POST, including one with no parameters.
            header["Content-Type"] = "application/x-www-form-urlencoded";
        }

        www = new WWW(url, body, header);
        Coroutines.Add(id, StartCoroutine(Post_Or_Get(www, ToDos.ContainsKey(id) == false ? null : ToDos[id], id)));
        if (ToDos.ContainsKey(id))
            ToDos.Remove(id);
    }

    IEnumerator Post_Or_Get(WWW www, Action<APICallBack> ToDo,string id)
    {
        yield return null;
        bool failed = false;
        float time = 0f;
        // Counts scaled frame time; once it passes TIMEOUT the loop gives up while the request may
        // still be pending.
        while (!www.isDone)
        {
            if (time > TIMEOUT)
            {
                failed = true;
                break;
            }
            time += Time.deltaTime;
            yield return null;
        }
        DialogManager.instance.CloseLoading();
        string message;
        JObject jObject;
        // On timeout or error the response still goes through ResponseFirstDeal for its dialogs
        // and cleanup, but the callback is not called.
        if (failed)
        {
            Debug.Log("-----------------------------" + www.url + ":::" + NETWORK_UNSTABABLE + "-----------------------------");
            www.Dispose();
            ResponseFirstDeal(NETWORK_UNSTABABLE, out message, out jObject, id);          
        }
        else
        {
            if (www.error != null)
            {
                Debug.Log("-----------------------------" + www.url + ":::" + www.error + "-----------------------------");
                ResponseFirstDeal(NETWORK_UNSTABABLE, out message, out jObject, id);
            }
                
            else
            {
                Debug.Log("-----------------------------" + www.url + ":::" + www.text + "-----------------------------");
                var status = ResponseFirstDeal(www.text, out message, out jObject, id);
                var response = new APICallBack(status, message, jObject);
                if (ToDo != null)
                    ToDo(response);
            }               
            www.Dispose();
        }
        StopAPI(id);
    }
    #endregion

    #region PUT
    void Put(string url, string[] paramKey, string[] paramValue, string id)
    {
        _temperary.Add(id, new Temperary() { id = id, paramKey = paramKey, paramValue = paramValue, url = url, method = Method.PUT,
            todo = (Action<APICallBack>)ToDos[id].Clone()});

        WWWForm wwwForm = new WWWForm();
        UnityWebRequest www;
        var header = wwwForm.headers;
        byte[] body = null;
        // PUT always sends a URL-encoded content type, and all headers are copied onto the request
        // one by one below.
        header["Content-Type"] = "application/x-www-form-urlencoded";

        if (paramKey.Length > 0)
        {
            for (int i = 0; i < paramKey.Length; i++)
            {
                if (paramKey[i].Equals("token"))
                {
                    header.Add("token", paramValue[i]);

                }
                else
                {
                    wwwForm.AddField(paramKey[i], paramValue[i]);
                }
            }
            body = wwwForm.data;
        }

        www = UnityWebRequest.Put(url, body);
        foreach(var pair in header)
        {
            www.SetRequestHeader(pair.Key, pair.Value);
        }
        Coroutines.Add(id, StartCoroutine(PUT(www, ToDos.ContainsKey(id) == false ? null : ToDos[id], id)));
        if (ToDos.ContainsKey(id))
            ToDos.Remove(id);
    }

    IEnumerator PUT(UnityWebRequest www, Action<APICallBack> ToDo, string id)
    {
        // Starts sending at once; the loop below polls and times out the same way as the GET/POST
        // coroutine.
        www.SendWebRequest();
        bool failed = false;
        float time = 0f;
        while (!www.isDone)
        {
            if (time > TIMEOUT)
            {
                failed = true;
                break;
            }
            time += Time.deltaTime;
            yield return null;
        }
        DialogManager.instance.CloseLoading();
        string message;
        JObject jObject;
        if (failed)
        {
            Debug.Log("-----------------------------" + www.url + ":::" + NETWORK_UNSTABABLE + "-----------------------------");
            www.Dispose();
            ResponseFirstDeal(NETWORK_UNSTABABLE, out message, out jObject, id);
        }
        else
        {
            // Status codes of 400 and above count as failures here too, so such responses never
            // reach the callback.
            if (www.isNetworkError || www.isHttpError || www.error != null)
            {             
                Debug.Log("-----------------------------" + www.url + ":::" + www.error + "-----------------------------");
                ResponseFirstDeal(NETWORK_UNSTABABLE, out message, out jObject, id);
            }
            else
            {
                Debug.Log("-----------------------------" + www.url + ":::" + www.downloadHandler.text + "-----------------------------");
                var status = ResponseFirstDeal(www.downloadHandler.text, out message, out jObject, id);
                var response = new APICallBack(status, message, jObject);
                if (ToDo != null)
                    ToDo(response);
            }
            www.Dispose();
        }
        StopAPI(id);
    }
    #endregion

    /// <summary>
    /// Turns raw response text into a status and, on success, the data object; every return path
    /// removes the saved request copy for id.
    /// </summary>
    APIStatus ResponseFirstDeal(object www, out string message, out JObject jObject, string id = "")
    {
        jObject = new JObject();
        message = string.Empty;

        // The text is first checked by APIManager; a failed check yields TimeOut with no dialog.
        if (!APIManager.NetWorkAvailable(www))
        {
            _temperary.Remove(id);
            return APIStatus.TimeOut;
        }

        try
        {
            // Text that is not a JSON object throws here and ends as TechError after a failure
            // dialog.
            jObject = JObject.Parse(www.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            DialogManager.instance.ShowDialog(
                  LanguageLean.Dialog.Common.com_tech_fail,
                  LanguageLean.Button.Common.com_confirm);
            _temperary.Remove(id);
            return APIStatus.TechError;   
        }
        if (jObject.ContainsKey("status"))
        {
            JToken status_token;
            if(jObject.TryGetValue("status", out status_token))
            {
                message = jObject.TryValue<string>("message");
                // The fixed invalid-token message asks the user to sign in again and returns
                // TokenUpdate without reading data.
                if(message.Equals("無效的token"))
                {
                    DialogManager.instance.ReLoginRequire();
                    _temperary.Remove(id);
                    return APIStatus.TokenUpdate;
                }
                else
                {
                    _temperary.Remove(id);
                    jObject = jObject.TryValue<JObject>("data");
                    // The status string must match an APIStatus name exactly, or Enum.Parse throws
                    // after the saved copy is already removed.
                    APIStatus status = (APIStatus)Enum.Parse(typeof(APIStatus), status_token.Value<string>());
                    return status;
                }
            }
            else
            {
                DialogManager.instance.ShowDialog(
                    LanguageLean.Dialog.Common.com_tech_fail,
                    LanguageLean.Button.Common.com_confirm);
                _temperary.Remove(id);
                return APIStatus.TechError;
            }
        }
        else
        {
            DialogManager.instance.ShowDialog(
                      LanguageLean.Dialog.Common.com_tech_fail,
                      LanguageLean.Button.Common.com_confirm);
            _temperary.Remove(id);
            return APIStatus.TechError;
        }
    }


    /// <summary>
    /// Returns an action that resends the saved request for id with the current token, or null if
    /// nothing is saved; the lookup happens when the action runs, so the entry must still exist
    /// then.
    /// </summary>
    Action RunTemperary(string id)
    {
        Action todo = null;
        if(_temperary.ContainsKey(id))
        {
            todo += () =>
            {
                var temperary = _temperary[id];
                _temperary.Remove(id);
                // Restores the saved callback so the request method can find it under the same id.
                ToDos.Add(temperary.id, temperary.todo);

                //Replace with newest token
                int index = temperary.paramKey.ToList().IndexOf("token");
                // paramKey must contain token; otherwise IndexOf gives -1 and this assignment
                // throws.
                temperary.paramValue[index] = DB.GetData().Token;

                Remote(temperary.url, temperary.paramKey, temperary.paramValue, temperary.id,temperary.method);
            };
        }
        return todo;
    }
}
