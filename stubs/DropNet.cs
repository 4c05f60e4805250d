// Stand-in for DropNet, the Dropbox client, which no registry serves and whose Dropbox API is gone.
// It does the work on a local folder: the DROPNET_ROOT environment variable names it, by default
// Dropbox/ beside the program. Accounts are kept in accounts.json there, and each account's files
// in a folder named by its token. Callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DropNet.Models;
using Newtonsoft.Json;
using RestSharp;

namespace DropNet.Models
{
    public class UserLogin
    {
        public string Token { get; set; }
        public string Secret { get; set; }
    }
}

namespace DropNet
{
    public class DropNetClient
    {
        string _userToken;

        /// <summary>
        /// The API key, app secret and user secret are all ignored, and only the user token is
        /// kept, to pick the account's folder. DropNet itself signs each request with all four.
        /// </summary>
        public DropNetClient(string apiKey, string appSecret, string userToken, string userSecret)
        {
            _userToken = userToken;
        }

        static string Root
        {
            get { return Environment.GetEnvironmentVariable("DROPNET_ROOT") ?? Path.Combine(AppContext.BaseDirectory, "Dropbox"); }
        }

        static string AccountsPath
        {
            get { return Path.Combine(Root, "accounts.json"); }
        }

        public void CreateAccountAsync(string email, string firstName, string lastName, string password, Action<RestResponse> callback)
        {
            var accounts = LoadAccounts();
            if (accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
            {
                callback(Respond(HttpStatusCode.BadRequest, "An account with this email already exists."));
                return;
            }

            accounts.Add(new Account
            {
                Email = email,
                FirstName = firstName,
                LastName = lastName,
                PasswordHash = Hash(password),
                Token = Guid.NewGuid().ToString("N"),
                Secret = Guid.NewGuid().ToString("N")
            });
            Directory.CreateDirectory(Root);
            File.WriteAllText(AccountsPath, JsonConvert.SerializeObject(accounts));
            callback(Respond(HttpStatusCode.OK, null));
        }

        public void LoginAsync(string email, string password, Action<RestResponse<UserLogin>> callback)
        {
            var account = LoadAccounts().FirstOrDefault(a =>
                string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) && a.PasswordHash == Hash(password));
            if (account == null)
            {
                callback(new RestResponse<UserLogin> { StatusCode = HttpStatusCode.Unauthorized, ResponseStatus = ResponseStatus.Completed });
                return;
            }

            _userToken = account.Token;
            callback(new RestResponse<UserLogin>
            {
                StatusCode = HttpStatusCode.OK,
                ResponseStatus = ResponseStatus.Completed,
                Data = new UserLogin { Token = account.Token, Secret = account.Secret }
            });
        }

        public void UploadFileAsync(string path, string filename, byte[] fileData, Action<RestResponse> callback)
        {
            var file = FilePath(path.TrimEnd('/') + "/" + filename);
            if (file == null)
            {
                callback(Respond(HttpStatusCode.Unauthorized, null));
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, fileData);
            callback(Respond(HttpStatusCode.OK, null));
        }

        public void GetFile(string path, Action<RestResponse> callback)
        {
            var file = FilePath(path);
            if (file == null)
            {
                callback(Respond(HttpStatusCode.Unauthorized, null));
                return;
            }

            if (!File.Exists(file))
            {
                callback(Respond(HttpStatusCode.NotFound, null));
                return;
            }

            callback(Respond(HttpStatusCode.OK, File.ReadAllBytes(file)));
        }

        /// <summary>
        /// The file's place in the folder of the account this client acts for; null when it acts
        /// for none.
        /// </summary>
        string FilePath(string path)
        {
            if (!LoadAccounts().Any(a => a.Token == _userToken))
                return null;

            return Path.Combine(Root, _userToken, path.TrimStart('/'));
        }

        static RestResponse Respond(HttpStatusCode status, object body)
        {
            var response = new RestResponse { StatusCode = status, ResponseStatus = ResponseStatus.Completed };
            if (body is byte[])
                response.RawBytes = (byte[])body;
            else if (body != null)
                response.Content = body.ToString();
            return response;
        }

        static List<Account> LoadAccounts()
        {
            return File.Exists(AccountsPath)
                ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(AccountsPath))
                : new List<Account>();
        }

        static string Hash(string password)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        class Account
        {
            public string Email { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string PasswordHash { get; set; }
            public string Token { get; set; }
            public string Secret { get; set; }
        }
    }
}
