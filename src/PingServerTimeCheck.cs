/*
 * Periodically asks the game server for its time and compares it with the game clock, then reports
 * success or an error to GameSettings. FixedUpdate accumulates time and, once past pingInterval,
 * starts the OnGetRequest coroutine. Its success callback parses the server time and checks the
 * drift, and its error callback records a connection failure. Both paths end in
 * SetConnectionDetails, which publishes the status and clears the forced-recheck flag that
 * remoteRequestCompleted reports on.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

public class PingServerTimeCheck : MonoBehaviour
{
    public static PingServerTimeCheck Instance { get; set; }

    private float elaspedTime = 0;
    public float pingInterval = 60;
    public string serverUrl = "http://game-server.example";
    private string _errorMessage = string.Empty;
    private bool _hasError = false;
    private ErrorType _errorType = ErrorType.None;
    private bool _forceRecheck;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Starting at the interval makes the first ping fire on the first FixedUpdate that adds
        // any time. The call below reports success until a response says otherwise, because no
        // error is set yet.
        elaspedTime = pingInterval;
        SetConnectionDetails();
    }

    /// <summary>
    /// Makes the next FixedUpdate ping at once. remoteRequestCompleted then returns false until a
    /// response or error reaches SetConnectionDetails, which clears the flag.
    /// </summary>
    public void forceNextCheck()
    {
        _forceRecheck = true;
        elaspedTime = pingInterval;
    }

    public bool remoteRequestCompleted()
    {
        return !_forceRecheck;
    }

    void FixedUpdate()
    {
        elaspedTime += Time.deltaTime;

        if (elaspedTime > pingInterval)
        {
            elaspedTime = 0;

            StartCoroutine(OnGetRequest("Service/Ping/Get", (data) =>
            {
                _errorMessage = string.Empty;
                _hasError = false;
                _errorType = ErrorType.None;

                // Strips quotes in case the time arrives as a quoted JSON string, which the parse
                // would otherwise reject.
                var cleanDateTime = data.Replace("\"", string.Empty);

                DateTime serverTime = DateTime.MinValue;
                // A zone marker or offset is turned to UTC; a time without one is taken as it is.
                if (!DateTime.TryParse(cleanDateTime, null, DateTimeStyles.AdjustToUniversal, out serverTime))
                {
                    serverTime = DateTime.MinValue;
                    _errorMessage = "Invalid date time conversion";
                    _hasError = true;
                    _errorType = ErrorType.InvalidConversion;

                    SetConnectionDetails();
                    return;
                }


                var localTime = GameSettings.CurrentDateTime.ToUniversalTime();
                // This is the absolute gap in minutes. For example, local 12:00 against server
                // 12:20 gives 20, which is over 14 and so flags DateTimeOutOfSync. A gap of 10
                // minutes passes.
                var timeDiff = (localTime > serverTime ? localTime.Subtract(serverTime) : serverTime.Subtract(localTime)).TotalMinutes;

                if (timeDiff > 14)
                {
                    _errorMessage = "Invalid date time, server time does not match local time.";
                    _hasError = true;
                    _errorType = ErrorType.DateTimeOutOfSync;
                }
                


                SetConnectionDetails();

            }, (error) =>
            {
                _errorMessage = error;
                _hasError = true;
                _errorType = ErrorType.NoConnection;

                SetConnectionDetails();
            }));

            
        }
    }

    private void SetConnectionDetails()
    {
        _forceRecheck = false;
        if (_hasError)
        {
            GameSettings.updateTimeCheckStatus(new TimeCheckError(_errorMessage, _errorType));
        }
        else
        {
            GameSettings.updateTimeCheckStatus(new TimeCheckSuccess());
        }
    }

    IEnumerator OnGetRequest(string methodUrl, Action<string> onComplete, Action<string> onError)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(string.Format("{0}/{1}", serverUrl.TrimEnd('/'), methodUrl.TrimStart('/'))))
        {
            yield return www.SendWebRequest();

            // Only network-level failures take the error path. An HTTP error status still reaches
            // onComplete with its body, which then goes through the same parse and drift check.
            if (www.isNetworkError)
            {
                if (onError != null)
                {
                    onError(www.error);
                }
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete(www.downloadHandler.text);
                }
            }
        }
    }
}
