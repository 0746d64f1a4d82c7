/*
 * Implements the contract by turning each call into a JSON POST to a remote REST service, whose
 * base URL comes from the PASURL app setting, and unwrapping the reply through ExecuteTask. Table
 * names are turned into ids through the shared DataCache, which GetMsiTables fills the first time
 * it is needed. The result of ShowMsiTableTips is also pushed to every subscribed callback
 * channel, kept in a static set that is guarded by locks. Most public methods catch exceptions,
 * log them and return null, false or an empty default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Services.Response;
using Infopulse.Common.Logging;
using System.Configuration;
using PackageAdvicesService.Entities;
using PackageAdvicesService.Services.Cash;
using PackageAdvicesService.Services.Request;
using PackageAdvicesService.Requests;
using PackageAdvicesService.Request;

namespace PackageAdvicesService.Services
{
    public class PAService : IPAService
    {
        /// <summary>
        /// Read from the PASURL key each time a service instance is created; a missing key yields
        /// null.
        /// </summary>
        private readonly string BaseUrl = ConfigurationManager.AppSettings["PASURL"];

        /// <summary>
        /// Static, so subscriptions outlive any one service instance and are shared by all of them.
        /// SessionComparer decides which channels count as the same subscriber, so Contains and
        /// Remove follow its rule rather than reference equality.
        /// </summary>
        private static readonly HashSet<IPAServiceCallback> subscribers = new HashSet<IPAServiceCallback>(new SessionComparer());

        /// <summary>
        /// Keeps token values out of logs: only the presence of a token is written, "&lt;empty&gt;"
        /// for null or empty and "***" otherwise.
        /// </summary>
        private static string MaskToken(string token)
        {
            return string.IsNullOrEmpty(token) ? "<empty>" : "***";
        }

        /// <summary>
        /// Sends the request synchronously by blocking on the async task, deserializes the body as
        /// ResponseTemplate&lt;T&gt;, and returns Content only when the transport completed and
        /// IsOk is true. Every other outcome gives null: a status other than Completed, IsOk false
        /// (after its errors are logged), or an exception (after its message and any raw body read
        /// so far are logged). Callers therefore treat null as failure.
        /// </summary>
        private T ExecuteTask<T>(RestRequest request) where T : class
        {
            Logger.Log(LogLevel.All, "ExecuteTask started");
            T resultContainer = null;
            string rawContent = string.Empty;
            try
            {
                Logger.Log(LogLevel.All, string.Format("BaseUrl: {0}", BaseUrl));
                // A new client is built from BaseUrl for each call; nothing is shared between
                // requests.
                RestClient client = new RestClient(BaseUrl);
                // Result blocks the calling thread until the reply arrives; a failed task surfaces
                // as an exception that lands in the catch below.
                IRestResponse response = client.ExecuteTaskAsync(request).Result;
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    // Captured before deserializing, so a parse failure can still log what the
                    // server sent.
                    rawContent = response.Content;
                    ResponseTemplate<T> content = SimpleJson.DeserializeObject<ResponseTemplate<T>>(response.Content);
                    if (content.IsOk)
                    {
                        resultContainer = content.Content;
                    }
                    else
                    {
                        // If Errors is null, ToList throws and the catch logs the raw body instead
                        // of the error list.
                        content.Errors.ToList().ForEach(error =>
                        {
                            Logger.Log(LogLevel.Error, string.Format("Error code: {0}, message: {1}", error.Code, error.Message));
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged at the All level here, while the public methods log theirs
                // at Error.
                Logger.Log(LogLevel.All, string.Format("Error: {0}", exception.Message));
                Logger.Log(LogLevel.All, string.Format("Response content: {0}", rawContent));
            }

            Logger.Log(LogLevel.All, "ExecuteTask ended");
            return resultContainer;
        }

        /// <summary>
        /// Looks up advices for the given MSI table names and returns one FindAdviceResult per
        /// table. Tables the server returned tips for come first, then recognized tables with no
        /// tips, then names missing from the cache; the last two kinds carry only a header. The
        /// result is also pushed to subscribers, even when it is null because the remote call
        /// failed.
        /// </summary>
        public IEnumerable<FindAdviceResult> ShowMsiTableTips(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode, List<string> msiTableNameList)
        {
            Logger.Log(LogLevel.All, "Method ShowMsiTableTips started");
            Logger.Log(LogLevel.All, string.Format("AccessToken: {0}", MaskToken(accessToken)));
            List<FindAdviceResult> result = null;
            try
            {
                var dataCache = DataCache.Instance();
                // Fills the cache only when it is empty; once it holds anything, it is not
                // refreshed here.
                if (!dataCache.MsiTables.Any())
                {
                    dataCache.UpdateTables(GetMsiTables(accessToken, refreshToken, accountType));
                }
                // Maps the ids of recognized tables to their cached, correctly cased names. The
                // Select below fills it, and later it turns reply keys back into headers.
                Dictionary<int, string> tblNames = new Dictionary<int, string>();
                IEnumerable<int> msiTableIdList = null;
                // A null list throws here and the catch makes the method return null; an empty
                // list sends an empty id array.
                if (msiTableNameList.Count != 0)
                {
                    // Select is lazy, so the lookups and tblNames.Add run only when ToArray
                    // enumerates it while the request is built; tblNames stays empty until then.
                    // Unknown names map to -1: ["File", "Nope"] with File cached as id 6 sends [6,
                    // -1]. A name repeated in the list makes Add throw on the duplicate id, and
                    // the method returns null.
                    msiTableIdList = msiTableNameList.Select(tName =>
                        {
                            string key = tName.ToLowerInvariant();
                            if (dataCache.MsiTables.ContainsKey(key))
                            {
                                tblNames.Add(dataCache.MsiTables[key].Id, dataCache.MsiTables[key].Name);
                                return dataCache.MsiTables[key].Id;
                            }
                            return -1;
                        });
                }
                RestRequest request = new RestRequest(ServiceMethods.FindAdvice, Method.POST);
                // The request carries only table ids: the UI id list is empty, the search text is
                // empty and ApplicationId is -1.
                FindAdviceRequest content = new FindAdviceRequest()
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    ApplicationId = -1,
                    AppUIIdList = new int[0],
                    MsiTableIdList = msiTableIdList != null ? msiTableIdList.ToArray() : new int[0],
                    SearchText = string.Empty
                };
                // The Json format makes AddBody serialize the object as a JSON body, so it is set
                // before AddBody.
                request.RequestFormat = DataFormat.Json;
                request.AddBody(content);
                var responseContent = ExecuteTask<FindAdviceResponseContent>(request);
                if (responseContent != null)
                {
                    // Each key is a table id in string form, parsed back with Int32.Parse. For
                    // example, key "6" with [10, 12] yields header "File" with advices 10 and 12
                    // in that order. First throws for an advice id missing from Advices, and
                    // tblNames throws for an id that was not sent; either throw happens before
                    // result is assigned, so the method returns null.
                    result = responseContent.MsiTableIdAdvices.Keys.Select(tId =>
                        new FindAdviceResult()
                        {
                            Tips = new List<Advice>(responseContent.MsiTableIdAdvices[tId].Select(aId => responseContent.Advices.Where(adv => adv.Id == aId).First())),
                            HeaderText = tblNames[Int32.Parse(tId)]
                        }
                    ).ToList();

                    // Adds a header-only entry for each recognized table that the reply had no key
                    // for, matching names without regard to case. With tblNames {6: File, 7:
                    // Property} and a reply keyed only "6", the counts 1 and 2 differ and
                    // "Property" is added.
                    if (result.Count() != tblNames.Count() || !result.Any())
                    {
                        tblNames.ToList().ForEach(tName =>
                            {
                                if (!result.Exists(fa => tName.Value.Equals(fa.HeaderText, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    result.Add(new FindAdviceResult() { HeaderText = tName.Value });
                                }
                            });
                    }

                    // Runs when some names were not recognized, and adds each name absent from the
                    // cached names as a header-only entry in the caller's spelling.
                    if (tblNames.Count() != msiTableNameList.Count())
                    {
                        msiTableNameList.ForEach(tName =>
                            {
                                if (!tblNames.Values.Contains(tName))
                                {
                                    result.Add(new FindAdviceResult() { HeaderText = tName });
                                }
                            });
                    }
                }
                // Runs before returning, so subscribers get the same list object as the caller, or
                // null when the reply was not usable.
                OnShowTips(result);
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
            }

            Logger.Log(LogLevel.All, "Method ShowMsiTableTips ended");
            return result;
        }

        /// <summary>
        /// Always returns one result under a fixed header. Tips stays null when the call fails or
        /// returns no advices, so callers must handle a null Tips.
        /// </summary>
        public FindAdviceResult GetNotModaratedTableTips(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode)
        {
            Logger.Log(LogLevel.All, "Method GetNotModaratedTableTips started");
            Logger.Log(LogLevel.All, string.Format("AccessToken: {0}", MaskToken(accessToken)));
            FindAdviceResult result = new FindAdviceResult() { HeaderText = "Not moderated tips" };
            try
            {
                RestRequest request = new RestRequest(ServiceMethods.GetNotModeratedTableAdvices, Method.POST);
                BasicRequest content = new BasicRequest()
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    ApplicationId = -1
                };
                request.RequestFormat = DataFormat.Json;
                request.AddBody(content);
                var responseContent = ExecuteTask<GetNotModeratedTableAdvicesResponseContent>(request);
                if (responseContent != null && responseContent.Advices != null && responseContent.Advices.Any())
                {
                    result.Tips = responseContent.Advices.ToList();
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
            }

            Logger.Log(LogLevel.All, "Method GetNotModaratedTableTips ended");
            return result;
        }

        /// <summary>
        /// Maps table names to ids through the cache and posts the advice with them. It returns
        /// true only when the reply is ok and carries non-null string content, because
        /// ExecuteTask&lt;string&gt; yields null otherwise. A null name list throws, and the method
        /// returns false.
        /// </summary>
        public bool SubmitTableAdvice(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode, List<string> msiTableNameList, Advice advice)
        {
            Logger.Log(LogLevel.All, "Method SubmitTableAdvice started");
            Logger.Log(LogLevel.All, string.Format("AccessToken: {0}", MaskToken(accessToken)));
            bool result = false;
            try
            {
                var dataCache = DataCache.Instance();
                if (!dataCache.MsiTables.Any())
                {
                    dataCache.UpdateTables(GetMsiTables(accessToken, refreshToken, accountType));
                }

                // Unknown names are skipped rather than sent as -1, so ["File", "Nope"] with File
                // cached as 6 sends [6], and all-unknown names send an empty array.
                List<int> msiTableIdList = new List<int>();
                msiTableNameList.ForEach(tName =>
                    {
                        string key = tName.ToLowerInvariant();
                        if (dataCache.MsiTables.ContainsKey(key))
                        {
                            msiTableIdList.Add(dataCache.MsiTables[key].Id);
                        }
                    });

                RestRequest request = new RestRequest(ServiceMethods.SubmitAdvice, Method.POST);
                // ApplicationId is not set here, so it goes out as 0 rather than the -1 that the
                // other calls send.
                SubmitAdviceRequest content = new SubmitAdviceRequest()
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    AppUIIdList = new int[0],
                    MsiTableIdList = msiTableIdList.ToArray(),
                    Advice = advice
                };
                request.RequestFormat = DataFormat.Json;
                request.AddBody(content);
                result = ExecuteTask<string>(request) != null;
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
            }

            Logger.Log(LogLevel.All, "Method SubmitTableAdvice ended");
            return result;
        }

        /// <summary>
        /// Returns an empty list, never null, on failure or when the server sends no tables, so
        /// cache callers can pass the result straight to UpdateTables. An empty result leaves the
        /// cache empty, and the next name lookup fetches the tables again.
        /// </summary>
        public List<MsiTable> GetMsiTables(string accessToken, string refreshToken, UserAccountType accountType)
        {
            Logger.Log(LogLevel.All, "Method GetMsiTables started");
            Logger.Log(LogLevel.All, string.Format("AccessToken: {0}", MaskToken(accessToken)));
            List<MsiTable> result = new List<MsiTable>();
            try
            {
                RestRequest request = new RestRequest(ServiceMethods.GetMsiTables, Method.POST);
                BasicRequest content = new BasicRequest()
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    ApplicationId = -1
                };
                request.RequestFormat = DataFormat.Json;
                request.AddBody(content);
                var responseContent = ExecuteTask<GetMsiTablesResponseContent>(request);
                if (responseContent != null && responseContent.MsiTables != null && responseContent.MsiTables.Any())
                {
                    result = responseContent.MsiTables.ToList();
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
            }

            Logger.Log(LogLevel.All, "Method GetMsiTables ended");
            return result;
        }

        /// <summary>
        /// Returns the server's record, or a new Permissions with zero ids and all flags false when
        /// the call fails or carries none.
        /// </summary>
        public Permissions GetUserPermissions(string accessToken, string refreshToken, UserAccountType accountType)
        {
            Logger.Log(LogLevel.All, "Method GetUserPermissions started");
            Logger.Log(LogLevel.All, string.Format("AccessToken: {0}", MaskToken(accessToken)));
            Permissions result = new Permissions();
            try
            {
                RestRequest request = new RestRequest(ServiceMethods.GetUserPermissions, Method.POST);
                BasicRequest content = new BasicRequest()
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    ApplicationId = -1
                };
                request.RequestFormat = DataFormat.Json;
                request.AddBody(content);
                var responseContent = ExecuteTask<GetUserPermissionsResponseContent>(request);
                if (responseContent != null && responseContent.Permissions != null)
                {
                    result = responseContent.Permissions;
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
            }

            Logger.Log(LogLevel.All, "Method GetUserPermissions ended");
            return result;
        }

        /// <summary>
        /// Pushes a result to each subscriber whose channel is Opened, and removes channels that
        /// are not open or whose callback throws. The loop runs over a ToList copy, so removing
        /// from the set inside it does not break enumeration. Each callback runs while the lock is
        /// held, so a slow client delays Subscribe, Unsubscribe and the close handlers.
        /// </summary>
        private void OnShowTips(IEnumerable<FindAdviceResult> result)
        {
            Logger.Log(LogLevel.All, "Method OnShowTips started");
            Logger.Log(LogLevel.All, string.Format("Subscribers count: {0}", subscribers.Count()));
            lock (subscribers)
            {
                subscribers.ToList().ForEach(callback =>
                    {
                        // The cast works because WCF callback channel objects implement
                        // ICommunicationObject.
                        if (((ICommunicationObject)callback).State == CommunicationState.Opened)
                        {
                            try
                            {
                                callback.OnShowTips(result);
                            }
                            catch (Exception exception)
                            {
                                // Under Mono a callback channel stays Opened after its client is gone: the failed push drops it.
                                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
                                subscribers.Remove(callback);
                            }
                        }
                        else
                        {
                            subscribers.Remove(callback);
                        }
                    });
            }
            Logger.Log(LogLevel.All, "Method OnShowTips ended");
        }

        /// <summary>
        /// Registers the current caller's callback channel and hooks its Faulted and Closed events,
        /// so the channel leaves the set on its own when it ends. Outside a WCF operation,
        /// OperationContext.Current is null, the call throws and false is returned. Subscribing
        /// again adds the handlers again; removing an absent channel does nothing, so the extra
        /// handlers change no state.
        /// </summary>
        public bool Subscribe()
        {
            Logger.Log(LogLevel.All, "Method Subscribe started");
            try
            {
                IPAServiceCallback callback = OperationContext.Current.GetCallbackChannel<IPAServiceCallback>();
                ICommunicationObject communicationObject = (ICommunicationObject)callback;
                communicationObject.Faulted += clientCallbackCommunicationObject_Faulted;
                communicationObject.Closed += clientCallbackCommunicationObject_Closed;
                lock (subscribers)
                {
                    if (!subscribers.Contains(callback))
                    {
                        subscribers.Add(callback);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
                return false;
            }
            finally
            {
                Logger.Log(LogLevel.All, string.Format("Subscribers count: {0}", subscribers.Count()));
                Logger.Log(LogLevel.All, "Method Subscribe ended");
            }
        }

        /// <summary>
        /// Closed fires with the channel as sender. Monitor locks are re-entrant, so if this runs
        /// on the thread inside OnShowTips it does not block, and the removal is fine because
        /// OnShowTips loops over a copy.
        /// </summary>
        private void clientCallbackCommunicationObject_Closed(object sender, EventArgs e)
        {
            IPAServiceCallback callback = sender as IPAServiceCallback;
            if (callback != null)
            {
                lock (subscribers)
                {
                    subscribers.Remove(callback);
                }
            }
        }

        /// <summary>
        /// Same removal as for Closed, for a channel that faulted, for example when its connection
        /// drops.
        /// </summary>
        private void clientCallbackCommunicationObject_Faulted(object sender, EventArgs e)
        {
            IPAServiceCallback callback = sender as IPAServiceCallback;
            if (callback != null)
            {
                lock (subscribers)
                {
                    subscribers.Remove(callback);
                }
            }
        }

        /// <summary>
        /// Returns true even when the caller was not subscribed; only a failure to get the channel,
        /// such as a call outside an operation, returns false. The Faulted and Closed handlers stay
        /// attached.
        /// </summary>
        public bool Unsubscribe()
        {
            Logger.Log(LogLevel.All, "Method Unsubscribe started");
            try
            {
                IPAServiceCallback callback = OperationContext.Current.GetCallbackChannel<IPAServiceCallback>();
                lock (subscribers)
                {
                    if (subscribers.Contains(callback))
                    {
                        subscribers.Remove(callback);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, string.Format("Error: {0}", exception.Message));
                return false;
            }
            finally
            {
                Logger.Log(LogLevel.All, "Method Unsubscribe ended");
            }
        }

        public string Ping(string name)
        {
            return name;
        }
    }
}
