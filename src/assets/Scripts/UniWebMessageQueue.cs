/*
 * Sends WebMessages as JSON POST requests on coroutines and queues each result or error for a
 * caller to collect with HasNewMessages and Receive. The session id and the cookies from
 * SET-COOKIE headers are kept and sent with later requests; sessionId is static, so all instances
 * share it. While a request runs, the routine publishes a waiting notice after 5 seconds, then
 * repeated timeout notices, and finally a terminate message. Init must run before any send,
 * because it fetches the message bus used throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using UnityEngine;

public class UniWebMessageQueue : MonoBehaviour, IWebMessageQueue
{
    /// <summary>
    /// A failed send is resent only while msg.tries is below this value; at this value or above,
    /// the error is queued instead.
    /// </summary>
    private const int MaxResends = 1;

    private readonly Queue<WebMessage> messageQueue = new Queue<WebMessage>();
    private IMessageBus _messageBus;
    private Dictionary<string, string> cookieData;

    public static string sessionId;

    public int Timeout { get; set; }
    public int MaxTimeout { get; set; }
    public bool DebugSession { get; set; }
    public string SessionId { get; set; }

    public bool HasNewMessages()
    {
        return messageQueue.Count > 0;
    }

    public void Init()
    {
        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitialize);
    }

    /// <summary>
    /// Queue.Dequeue throws when the queue is empty, so check HasNewMessages first.
    /// </summary>
    public WebMessage Receive()
    {
        return messageQueue.Dequeue();
    }

    /// <summary>
    /// Sets the try count to 1 only on messages already waiting in the queue.
    /// </summary>
    public void Reset()
    {
        foreach (var msg in messageQueue)
        {
            msg.tries = 1;
        }
    }

    public void Send(WebMessage msg)
    {
        if(msg != null)
        {
            StartCoroutine(SendRoutine(msg));
        }
    }

    /// <summary>
    /// On application deinit the HTTP.Request cookie container is replaced, running sends are
    /// stopped, queued results are dropped and the session id is emptied.
    /// </summary>
    private void OnDeInitialize(DeInitializeApplicationMessage message)
    {
        HTTP.Request.cookies = new System.Net.CookieContainer();
        StopAllCoroutines();
        messageQueue.Clear();
        sessionId = string.Empty;
    }

    /// <summary>
    /// Marks the post data as a resend, rebuilds it and sends again with the try count raised by
    /// one.
    /// </summary>
    private void Resend(WebMessage msg)
    {
        msg.currentPostData.resend = true;
        msg.BuildPostData();
        msg.tries++;
        Send(msg);
    }

    private IEnumerator SendRoutine(WebMessage msg)
    {
        // A message with empty postData sends nothing and never reaches the queue.
        if (!string.IsNullOrEmpty(msg.postData))
        {
            var uri = msg.url;
            if (!string.IsNullOrEmpty(sessionId))
            {
                uri = uri + "?PHPSESSID=" + sessionId;
            }

            // The XDEBUG_SESSION cookie is added only once cookieData exists, which happens after
            // some response has set a cookie.
            if (DebugSession && cookieData != null)
            {
                cookieData["XDEBUG_SESSION"] = SessionId;
            }

            var bytes = Encoding.UTF8.GetBytes(msg.postData);
            var r = new WebRequest(uri, bytes);

            r.RequestHeaders.Add("Content-Type", "application/json");
            r.Gzip = true;
            r.BuildCookie(cookieData);
            var startTime = Time.realtimeSinceStartup;
            var sentMessage = false;
            var sending = r.Send();
            // Timeout trace: past 30 s a ServerTimeOutMessage(false) is published and the
            // threshold rises by 10, and this repeats past 40, 50 and on up to 90 s. That last
            // notice lifts the threshold to 100, so TerminateGameMessage is published and the wait
            // stops.
            var initialTimeOutThreshold = 30;
            var timeOutIncrease = 10;
            var timeOutMaxWaitTime = 100;
            while (sending.MoveNext())
            {
                if (!sentMessage && (Time.realtimeSinceStartup - startTime) > 5)
                {
                    _messageBus.Publish(new WaitingForServerCommunicationMessage(this, true));
                    sentMessage = true;
                }
                if ((Time.realtimeSinceStartup - startTime) > initialTimeOutThreshold)
                {
                    _messageBus.Publish(new ServerTimeOutMessage(this, false));
                    initialTimeOutThreshold += timeOutIncrease;
                }
                if ((initialTimeOutThreshold) >= timeOutMaxWaitTime)
                {
                    _messageBus.Publish(new TerminateGameMessage(this, TerminateError.ForceRestart, true));
                    break;
                }
                yield return sending.Current;
            }
            // The waiting notice is cleared whether or not it was raised.
            _messageBus.Publish(new WaitingForServerCommunicationMessage(this, false));
            if (!string.IsNullOrEmpty(r.Error))
            {
                if (msg.tries < MaxResends)
                {
                    Resend(msg);
                }
                else
                {
                    ProcessIncomingError(msg, r.Error, System.Net.WebExceptionStatus.RequestCanceled);
                }
            }
            else
            {
                _messageBus.Publish(new ServerTimeOutMessage(this, true));
                if (r.ResponseHeaders != null && r.ResponseHeaders.ContainsKey("SET-COOKIE"))
                {
                    if (cookieData == null)
                    {
                        cookieData = new Dictionary<string, string>();
                    }
                    // The header is split on ';' and each part on '=', so every name=value part
                    // becomes an entry, parts without '=' are skipped, and for "a=b=c" only "b" is
                    // kept as the value.
                    foreach (var cd in r.ResponseHeaders["SET-COOKIE"].Split(';'))
                    {
                        var kv = cd.Split('=');
                        if (kv.Length < 2)
                        {
                            continue;
                        }
                        cookieData[kv[0]] = kv[1];
                        // The PHPSESSID cookie also becomes the static session id that is appended
                        // to later URLs.
                        if (kv[0] == "PHPSESSID")
                        {
                            sessionId = kv[1];
                        }
                    }
                }
                ProcessIncoming(msg, r.Result);
            }
        }
        yield return 0;
    }

    private void ProcessIncoming(WebMessage msg, string result)
    {
        msg.result = result;
        msg.status = System.Net.WebExceptionStatus.Success;
        messageQueue.Enqueue(msg);
    }

    /// <summary>
    /// Errors go on the same queue as results; status tells them apart, and errors are always
    /// marked RequestCanceled.
    /// </summary>
    private void ProcessIncomingError(WebMessage msg, string error, System.Net.WebExceptionStatus webExceptionStatus)
    {
        msg.error = error;
        msg.status = webExceptionStatus;
        messageQueue.Enqueue(msg);
    }

}
