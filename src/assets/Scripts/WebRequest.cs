/*
 * Wraps a Unity WWW POST. Send starts the request on a coroutine from the registered
 * ICoroutineStarter and returns an enumerator that yields until the request finishes; afterwards
 * Result and ResponseHeaders hold a success, or Error holds the failure text. Set the headers,
 * cookie and Gzip before Send, because starting the coroutine creates the WWW with the current
 * RequestHeaders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using Unity.IO.Compression;
using UnityEngine;

public class WebRequest
{
    private readonly byte[] bytes;
    private readonly string url;
    private bool isDone;


    public WebRequest(string url, byte[] bytes)
    {
        RequestHeaders = new Dictionary<string, string>();
        this.url = url;
        this.bytes = bytes;
    }

    /// <summary>
    /// Gzip adds an Accept-Encoding header in Send and makes Call try to decompress the response
    /// body.
    /// </summary>
    public bool Gzip { private get; set; }
    public string Error { get; private set; }
    public Dictionary<string, string> RequestHeaders { get; private set; }
    public Dictionary<string, string> ResponseHeaders { get; private set; }
    public string Result { get; private set; }

    public IEnumerator Send()
    {
        if (Gzip)
        {
            RequestHeaders.Add("Accept-Encoding", "gzip");
        }
        ServiceLocator.Instance.GetService<ICoroutineStarter>()
                    .StartCoroutine(Call());
        return Wait();
    }
    /// <summary>
    /// Reads the whole gzip stream as text with StreamReader's default UTF-8 decoding.
    /// </summary>
    private static string UnZip(byte[] byteArray)
    {
        using (var originalFileStream = new MemoryStream(byteArray))
        {
            using (var zipStream = new GZipStream(originalFileStream,
                CompressionMode.Decompress))
            {
                using (var sr = new StreamReader(zipStream))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }

    /// <summary>
    /// Each pair is written as "key=value; ", including after the last pair, so {a:1, b:2} gives
    /// "a=1; b=2; ". A null or empty dictionary adds no header, and a second call throws because
    /// Dictionary.Add rejects the existing Cookie key.
    /// </summary>
    public void BuildCookie(Dictionary<string, string> cookie)
    {
        var dcookie = string.Empty;
        if (cookie != null)
        {
            foreach (var kv in cookie)
            {
                dcookie += kv.Key + "=" + kv.Value + "; ";
            }
        }
        if (!string.IsNullOrEmpty(dcookie))
        {
            RequestHeaders.Add("Cookie", dcookie);
        }
    }

    private IEnumerator Call()
    {
        var www = new WWW(url, bytes, RequestHeaders);

        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                // If decompression throws, for example on a body that is not gzip, the raw text is
                // used instead.
                Result = Gzip ? UnZip(www.bytes) : www.text;
            }
            catch (Exception)
            {
                Result = www.text;
            }
            Error = null;
            ResponseHeaders = www.responseHeaders;
        }
        else
        {
            Result = null;
            Error = www.error;
        }
        // isDone is set last, so Wait ends only after Result, Error and ResponseHeaders are filled
        // in.
        isDone = true;
    }

    /// <summary>
    /// Yields null each frame until Call marks the request done.
    /// </summary>
    private IEnumerator Wait()
    {
        while (!isDone)
        {
            yield return null;
        }
    }
}
