/*
 * Sends analytics events to a tracking endpoint as base64-encoded GET requests and keeps them in
 * order through offline periods and restarts. SendEvent builds each payload and starts a
 * coroutine; an event that arrives while requests are in flight or cached is postponed into the
 * cache. When reachability returns, SetInternetStatus flushes the cache, merging up to 40 queued
 * single events into one batched request. OnRequestResult routes every outcome back into the
 * pending list and the cache, and ToJSON/FromJSON persist both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

namespace GARROTIX.Tracking
{ 
    public class RequestStream
    {
        private const string baseUrl = "https://api.mixpanel.com/track/?data=";
        private const string token = "YOUR_MIXPANEL_TOKEN";
        /// <summary>
        /// Maximum number of single events that FlushCache merges into one batched request.
        /// </summary>
        private const int batchLimit = 40;

        public bool doVerbose = false;
        private MonoBehaviour runner;
        private NetworkReachability status;
        /// <summary>
        /// Sent as distinct_id with every event; it stays "undefined" until CreateNewIdentity or
        /// FromJSON sets it.
        /// </summary>
        private string uniqueID = "undefined";
        
        /// <summary>
        /// Unsent requests in the order they must go out; this can hold both single events and
        /// batched requests restored from a save or retried.
        /// </summary>
        private Queue<Request> cachedPayloads = new Queue<Request>();
        /// <summary>
        /// Requests whose HTTP call is in flight; OnRequestResult removes each one whatever the
        /// outcome.
        /// </summary>
        private List<Request> pendingPayloads = new List<Request>();

        public RequestStream(MonoBehaviour runner)
        {
            this.runner = runner;
        }

        public void CreateNewIdentity()
        {
            this.uniqueID = Guid.NewGuid().ToString();
        }

        public void SetInternetStatus(NetworkReachability newStatus)
        {
            status = newStatus;
            if(status != NetworkReachability.NotReachable)
            {                
                if (pendingPayloads.Count > 0)
                    return; // maintain queue order, if second request made it after 1st, but shorter to 2nd.                                

                if (cachedPayloads.Count > 0)
                    FlushCache();
            }               
        }

        public void SendEvent(string eventName, JSONNode properties)
        {
            if (Cheats.disableTracking)
                return;

            if (Cheats.cheatMenu)
            {
                Debug.Log("[RequestStream] Tracking is disabled on cheats build.");
                return;
            }

            var eventPayload = new JSONClass();
            eventPayload["event"] = eventName;

            // The caller's properties node is changed in place, gaining the identity, token and
            // send time, before it is wrapped in the event.
            properties["distinct_id"] = uniqueID;
            properties["token"] = token;
            properties["time"] = GetTime().ToString();

            eventPayload["properties"] = properties;
            var request = new Request(eventPayload, Request.RType.Single);

            runner.StartCoroutine(SendEvent(request, OnRequestResult));
        }        

        /// <summary>
        /// Sends one request from the head of the cache. This is either a batch of consecutive
        /// single events, which stops at the first batched entry or at batchLimit, or the head
        /// batch alone if the head is already batched. Example: a cache of [S,S,B,S] sends [S,S] as
        /// one batch and leaves [B,S].
        /// </summary>
        private void FlushCache()
        {            
            Queue<Request> singleRequests = new Queue<Request>();
            while(cachedPayloads.Count > 0)
            {
                if(cachedPayloads.Peek().type != Request.RType.Single)
                {
                    break;
                }
                singleRequests.Enqueue(cachedPayloads.Dequeue());
                
                if (singleRequests.Count >= batchLimit)
                    break;
            }

            // Zero singles means the head is not Single; a Batched head is sent unchanged, and
            // anything else is dropped with a warning.
            if (singleRequests.Count == 0)
            {
                if(cachedPayloads.Peek().type != Request.RType.Batched)
                {
                    Debug.LogWarning("[RequestStream] Programmer did not intend this. Panic! Events Lost!");
                    cachedPayloads.Dequeue();
                    return;
                }
                runner.StartCoroutine(SendEvent(cachedPayloads.Dequeue(), OnRequestResult, fromCache: true));
            }
            else
            {
                // Each single request's data is a complete event object, so the batch is a JSON
                // array of events.
                JSONArray batchPayload = new JSONArray();                
                Request eventPayload;
                while(singleRequests.Count > 0)
                {
                    eventPayload = singleRequests.Dequeue();
                    batchPayload.Add(eventPayload.data);
                }                

                Request batchedRequest = new Request(batchPayload, Request.RType.Batched);
                runner.StartCoroutine(SendEvent(batchedRequest, OnRequestResult, fromCache: true));
            }
        }

        /// <summary>
        /// Order is kept because new events (fromCache false) are postponed into the cache whenever
        /// anything is already cached or in flight, so only cache flushes send ahead of newer
        /// events. Offline requests go to the cache through the NoInternet result.
        /// </summary>
        private IEnumerator SendEvent(Request request, Action<Request,Request.Result> onResult, bool fromCache=false)
        {
            if(status == NetworkReachability.NotReachable)
            {
                onResult(request, Request.Result.NoInternet);
                yield break;
            }
            
            if(!fromCache)
            {
                if (cachedPayloads.Count > 0 || pendingPayloads.Count > 0)
                {
                    onResult(request, Request.Result.Postpone);                   
                    yield break; // late sends... must FIFO if length > 0, if had to save last event, all the events after it must also have to be saved!
                }
            }

            // The request is marked pending and the state is saved before the call, so a shutdown
            // during the request keeps it for FromJSON to requeue.
            pendingPayloads.Add(request);
            MixPanelTracker.GetOrCreate().Save();

            // The JSON text is UTF-8 encoded, then base64-encoded, then URL-escaped, because
            // base64 output can contain +, / and =, which have special meanings in a query string.
            byte[] asBytes = System.Text.Encoding.UTF8.GetBytes(request.data.ToString());
            string base64encoded = Uri.EscapeDataString(Convert.ToBase64String(asBytes));

            string getUrl = string.Empty;

            if (doVerbose)
            {
                getUrl = baseUrl + base64encoded + "&verbose=1";
            }
            else
            {
                getUrl = baseUrl + base64encoded;
            }

            var www = new WWW(getUrl);
            yield return www;   
            
            // On any error, a 404 is dropped. Every other error is retried, including a status
            // line that could not be read and so parsed as 0.
            if(!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[MixPanelTracker] An error occured: " + www.error);
                // Do not retry 404
                int response = getResponseCode(www);
                if (response == 404)
                {
                    OnRequestResult(request, Request.Result.Discard);
                }
                else
                {                    
                    OnRequestResult(request, Request.Result.Retry);
                }
                yield break;
            }

            string responseText = System.Text.Encoding.ASCII.GetString(www.bytes);            
            // With verbose=1 the reply is a JSON object whose status is 0 on failure. Otherwise
            // the body is parsed as an integer, and text that fails to parse leaves 0 and is also
            // discarded.
            if (doVerbose)
            {            
                var json = JSON.Parse(responseText);

                if (json["status"].AsInt == 0)
                {
                    Debug.LogWarning("[MixPanelTracker] Error on MixPanel side: " + responseText);
                    OnRequestResult(request, Request.Result.Discard);
                    yield break;
                }
            }
            else
            {
                int intStatus;
                int.TryParse(responseText, out intStatus);
                if (intStatus == 0)
                {
                    Debug.LogWarning("[MixPanelTracker] Error on MixPanel side: " + responseText);
                    OnRequestResult(request, Request.Result.Discard);
                    yield break;
                }
            }

            OnRequestResult(request, Request.Result.Success);
        }

        /// <summary>
        /// The request always leaves the pending list first, since Retry resends the same object
        /// and Postpone or NoInternet move it to the cache. State is saved after every outcome.
        /// </summary>
        private void OnRequestResult(Request request, Request.Result result)
        {
            pendingPayloads.Remove(request);
            switch (result)
            {
                case Request.Result.Success:
                    break;
                case Request.Result.NoInternet:
                    cachedPayloads.Enqueue(request);
                    break;
                case Request.Result.Discard:
                    break;
                // A retry goes back through SendEvent as a new event, so it is resent at once only
                // if nothing else is cached or in flight; otherwise it is postponed to the back of
                // the cache.
                case Request.Result.Retry:
                    runner.StartCoroutine(SendEvent(request, OnRequestResult));
                    break;
                case Request.Result.Postpone:
                    cachedPayloads.Enqueue(request);
                    break;
            }
            MixPanelTracker.GetOrCreate().Save();
        }

        /// <summary>
        /// Writes pending requests first and then the cache in queue order; it walks a copy so the
        /// live cache is not drained.
        /// </summary>
        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["uniqueID"] = uniqueID;
            JSONArray payloadsArray = new JSONArray();

            for (int i = 0; i < pendingPayloads.Count; i++)
            {
                JSONClass payload = new JSONClass();
                payload["rType"].AsInt = (int)pendingPayloads[i].type;
                payload["data"] = pendingPayloads[i].data;
                payloadsArray.Add(payload);
            }

            var cachedCopy = new Queue<Request>(cachedPayloads);
            while(cachedCopy.Count > 0)
            {
                var cached = cachedCopy.Dequeue();
                JSONClass payload = new JSONClass();
                payload["rType"].AsInt = (int)cached.type;
                payload["data"] = cached.data;
                payloadsArray.Add(payload);
            }

            root["payloads"] = payloadsArray;
            return root;
        }

        /// <summary>
        /// All restored requests, in-flight ones included, go into the cache to wait for the next
        /// flush; entries are appended to any existing cache rather than replacing it.
        /// </summary>
        public void FromJSON(JSONNode root)
        {
            uniqueID = root["uniqueID"];

            var payloadsArray = root["payloads"].AsArray;
            for (int i = 0; i < payloadsArray.Count; i++)
            {
                var rType = (Request.RType)payloadsArray[i]["rType"].AsInt;
                var data = payloadsArray[i]["data"];                
                cachedPayloads.Enqueue(new Request(data, rType));
            }
        }

        public static int GetTime()
        {
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            int secondsSinceEpoch = (int)t.TotalSeconds;            
            return secondsSinceEpoch;
        }

        /// <summary>
        /// Returns the code from the STATUS header line, or 0 when the headers or the STATUS entry
        /// are missing.
        /// </summary>
        public static int getResponseCode(WWW request)
        {
            int result = 0;
            if (null == request.responseHeaders)
            {
                Debug.LogError("no response headers.");
            }
            else
            {
                // According to Unity, the response headers always include:
                //
                //  STATUS – Protocol status line 

                if (!request.responseHeaders.ContainsKey("STATUS"))
                {
                    Debug.LogError("response headers has no STATUS.");
                }
                else
                {
                    result = parseResponseCode(request.responseHeaders["STATUS"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Expects "PROTOCOL CODE REASON": "HTTP/1.1 404 Not Found" yields 404. Fewer than three
        /// space-separated parts, or a non-numeric second part, yields 0.
        /// </summary>
        public static int parseResponseCode(string statusLine)
        {
            int result = 0;

            string[] components = statusLine.Split(' ');
            if (components.Length < 3)
            {
                Debug.LogError("invalid response status: " + statusLine);
            }
            else
            {
                if (!int.TryParse(components[1], out result))
                {
                    Debug.LogError("invalid response code: " + components[1]);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// One tracking payload: for Single the data is one event object, and for Batched it is an
    /// array of event objects.
    /// </summary>
    class Request
    {        
        public enum RType
        {
            Single,
            Batched
        }        
        public enum Result
        {
            NoInternet,
            Discard,
            Retry,
            Postpone,
            Success
        }
        public JSONNode data;
        public RType type;

        public Request(JSONNode data, RType type)
        {
            this.data = data;
            this.type = type;
        }
    }    
}
