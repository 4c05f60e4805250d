/*
 * Syncs the user's pins with one file in a Dropbox account through a single shared DropNet client
 * that is created lazily. CreateAccount and Login create it with empty token and secret, while
 * Validate creates it from a login's token and secret; each does so only when no client exists
 * yet, so whichever runs first sets the credentials. Sync downloads the stored file and uploads
 * the local pins if the file is missing, unreadable or empty. If nothing local exists, it takes
 * the online pins; otherwise it merges both lists against the change log and uploads the result.
 * The log's changes are cleared only when an upload succeeds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Collections.ObjectModel;
using System.Windows;

using BingleMaps.Models;
using BingleMaps.Extensions;

using DropNet.Models;
using RestSharp;
using Serialization;

namespace BingleMaps.Services
{
    public static class DropBoxServices
    {
        /// <summary>
        /// Shared by every call and null until the first method that needs it creates it.
        /// </summary>
        static DropNet.DropNetClient _client;
        /// <summary>
        /// Read from application resources when the class is first used; a missing entry makes the
        /// static initialization fail.
        /// </summary>
        static readonly string ApiKey = Application.Current.Resources["DropBoxAppKey"].ToString();
        static readonly string AppSecret = Application.Current.Resources["DropBoxAppSecret"].ToString();

        public static void CreateAccount(string email, string firstName, string lastName, string password, Action<RestResponse> callback)
        {
            if (_client == null)
                _client = new DropNet.DropNetClient(ApiKey, AppSecret, String.Empty, String.Empty);

            // The caller gets the raw response and does its own status handling.
            _client.CreateAccountAsync(email, firstName, lastName, password, callback);
        }

        public static void Login(string email, string password, Action<UserLogin> callback)
        {
            if (_client == null)
                _client = new DropNet.DropNetClient(ApiKey, AppSecret, String.Empty, String.Empty);

            _client.LoginAsync(email, password,
                rsp =>
                {
                    // Any status other than 200 becomes a null login, so callers must check for
                    // null.
                    if (rsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback(null);
                        return;
                    }

                    callback(rsp.Data);
                });
        }

        /// <summary>
        /// Rejects a null login; a client that already exists keeps its credentials, and the
        /// login's token and secret are then not used.
        /// </summary>
        static void Validate(UserLogin login)
        {
            if (login == null)
                throw new ArgumentException("login cannot be null.", "login");

            if (_client == null)
                _client = new DropNet.DropNetClient(ApiKey, AppSecret, login.Token, login.Secret);
        }

        static void Upload(UserLogin login, ObservableCollection<UserPin> userPins, Action<RestResponse> callback)
        {
            Validate(login);

            // The whole pin collection is serialized and written as BingleMaps.dat in the account
            // root.
            _client.UploadFileAsync("/", "BingleMaps.dat", SilverlightSerializer.Serialize(userPins), callback);
        }

        static void Download(UserLogin login, Action<RestResponse> callback)
        {
            Validate(login);

            _client.GetFile("/BingleMaps.dat", callback);
        }

        /// <summary>
        /// On failure the changes are kept so the next sync can still use them; the status is
        /// passed on unchanged either way.
        /// </summary>
        static void SyncCallback(ref UserPinLog log, HttpStatusCode statusCode, Action<HttpStatusCode> callback)
        {
            if (statusCode == HttpStatusCode.OK)
            {
                log.Changes.Clear();
            }

            callback(statusCode);
        }

        public static void Sync(UserLogin login, UserPinLog log, Action<HttpStatusCode> callback)
        {
            Download(login, downloadRsp =>
                {
                    // No file online yet, so uploading the local pins creates it.
                    if (downloadRsp.StatusCode == HttpStatusCode.NotFound)
                    {
                        Upload(login, log.Pins, uploadRsp => SyncCallback(ref log, uploadRsp.StatusCode, callback));
                        return;
                    }

                    // Any other download failure ends the sync with that status and keeps the
                    // pending changes.
                    if (downloadRsp.StatusCode != HttpStatusCode.OK)
                    {
                        SyncCallback(ref log, downloadRsp.StatusCode, callback);
                        return;
                    }

                    ObservableCollection<UserPin> onlineUserPins;

                    try
                    {
                        onlineUserPins = (ObservableCollection<UserPin>)SilverlightSerializer.Deserialize(downloadRsp.RawBytes);
                    }
                    catch
                    {
                        // If the stored bytes don't deserialize to a pin collection, the local
                        // pins are uploaded in their place.
                        Upload(login, log.Pins, uploadRsp => SyncCallback(ref log, uploadRsp.StatusCode, callback));
                        return;
                    }

                    // An empty online list has nothing to merge, so the local list is uploaded as
                    // it is.
                    if (onlineUserPins.Count == 0)
                    {
                        Upload(login, log.Pins, uploadRsp => SyncCallback(ref log, uploadRsp.StatusCode, callback));
                        return;
                    }

                    // Nothing local and no pending changes: take the online pins, report OK and
                    // skip the upload.
                    if (log.Pins.Count == 0 && log.Changes.Count == 0)
                    {
                        log.Pins = onlineUserPins;
                        callback(HttpStatusCode.OK);
                        return;
                    }

                    UserPin matchingUserPin;
                    UserPinChange userPinChange;

                    // First pass: an online pin missing locally is added, unless a recorded change
                    // explains its absence. Example: online A and B, local A, no change for B, so
                    // B is added; with a Delete recorded for B it stays out and the final upload
                    // drops it.
                    foreach (var onlineUserPin in onlineUserPins)
                    {
                        matchingUserPin = log.GetPin(onlineUserPin.Key);

                        if (matchingUserPin == null)
                        {
                            userPinChange = log.GetChange(onlineUserPin.Key);

                            if (userPinChange == null)
                            {
                                // Pins added from the online list are not left in editing mode.
                                onlineUserPin.IsEditing = false;
                                log.Pins.Add(onlineUserPin);
                                continue;
                            }

                            // Only a deletion may explain an online pin that is missing locally;
                            // any other action throws inside the download callback, and the
                            // caller's callback is never called.
                            if (userPinChange.Action != UserPinAction.Delete)
                                throw (new InvalidOperationException(
                                        "There shouldn't be the case that an online user pin is missing from local list and " +
                                        "the registered local change action for this pin is not deletion."));
                        }
                    }

                    // Removals are collected first because log.Pins cannot be changed while the
                    // loop below enumerates it.
                    Collection<UserPin> userPinsToBeRemoved = new Collection<UserPin>();

                    // Second pass: a local pin missing online is dropped unless a recorded
                    // addition explains it. Example: local A and C, online A, no change for C, so
                    // C is removed; with an Add recorded for C it is kept and uploaded. Pins added
                    // in the first pass are always found online.
                    foreach (var localUserPin in log.Pins)
                    {
                        matchingUserPin = onlineUserPins.GetUserPin(localUserPin.Key);

                        if (matchingUserPin == null)
                        {
                            userPinChange = log.GetChange(localUserPin.Key);

                            if (userPinChange == null)
                            {
                                userPinsToBeRemoved.Add(localUserPin);
                                continue;
                            }

                            // Only an addition may explain a local pin that is missing online; any
                            // other action throws.
                            if (userPinChange.Action != UserPinAction.Add)
                                throw (new InvalidOperationException(
                                        "There shouldn't be the case that an local user pin is missing from the online list and " +
                                        "the registered local change action is not addition."));
                        }
                    }

                    foreach (var userPinToBeRemoved in userPinsToBeRemoved)
                        log.Pins.Remove(userPinToBeRemoved);

                    userPinsToBeRemoved.Clear();

                    // The merged list replaces the online copy, and a successful upload clears the
                    // change log.
                    Upload(login, log.Pins, uploadRsp => SyncCallback(ref log, uploadRsp.StatusCode, callback));
                });
        }
    }
}
