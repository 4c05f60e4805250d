/*
 * Exercises DropBoxServices sign-up, login and pin sync end to end. The constructor points
 * DROPNET_ROOT at a new temporary folder and each instance draws a new email, so no test sees
 * another's accounts or files. Results are read from locals set inside the callbacks just after
 * each call, which expects every callback to have run before its call returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using BingleMaps.Models;
using BingleMaps.Services;
using DropNet.Models;
using Xunit;

namespace BingleMaps.Tests
{
    public class DropBoxServicesTests
    {
        readonly string _email = Guid.NewGuid().ToString("N") + "@example.com";

        public DropBoxServicesTests()
        {
            Environment.SetEnvironmentVariable("DROPNET_ROOT", Path.Combine(Path.GetTempPath(), "dropnet-" + Guid.NewGuid().ToString("N")));
        }

        UserLogin SignUpAndLogIn()
        {
            // Zero is not a status the client sends, so the assert fails if the callback never
            // runs.
            HttpStatusCode created = 0;
            DropBoxServices.CreateAccount(_email, "Ada", "Lovelace", "secret1", rsp => created = rsp.StatusCode);
            Assert.Equal(HttpStatusCode.OK, created);

            UserLogin login = null;
            DropBoxServices.Login(_email, "secret1", l => login = l);
            return login;
        }

        static HttpStatusCode Sync(UserLogin login, UserPinLog log)
        {
            HttpStatusCode status = 0;
            DropBoxServices.Sync(login, log, s => status = s);
            return status;
        }

        [Fact]
        public void CreateAccountRefusesAnEmailAlreadyTaken()
        {
            SignUpAndLogIn();
            HttpStatusCode again = 0;

            DropBoxServices.CreateAccount(_email, "Ada", "Lovelace", "other12", rsp => again = rsp.StatusCode);

            Assert.NotEqual(HttpStatusCode.OK, again);
        }

        [Fact]
        public void LoginGivesTheAccountsTokenOnlyForTheRightPassword()
        {
            var login = SignUpAndLogIn();
            Assert.False(string.IsNullOrEmpty(login.Token));
            Assert.False(string.IsNullOrEmpty(login.Secret));

            var called = false;
            // Starts non-null, so Assert.Null proves that the callback passed null for the wrong
            // password.
            UserLogin wrong = new UserLogin();
            DropBoxServices.Login(_email, "wrong-password", l => { called = true; wrong = l; });

            Assert.True(called);
            Assert.Null(wrong);
        }

        [Fact]
        public void SyncMergesTheStoredPinsWithTheLocalChanges()
        {
            var login = SignUpAndLogIn();
            var phone = new UserPinLog();
            phone.Add(new UserPin { Title = "home" });
            phone.Add(new UserPin { Title = "work" });

            Assert.Equal(HttpStatusCode.OK, Sync(login, phone));    // nothing stored yet: uploads
            Assert.Empty(phone.Changes);

            var tablet = new UserPinLog();
            Assert.Equal(HttpStatusCode.OK, Sync(login, tablet));
            // The tablet has no local changes, so syncing just copies the stored pins in their
            // stored order.
            Assert.Equal(new[] { "home", "work" }, tablet.Pins.Select(p => p.Title));

            tablet.Remove(tablet.Pins.Single(p => p.Title == "work").Key);
            tablet.Add(new UserPin { Title = "gym" });
            Assert.Equal(HttpStatusCode.OK, Sync(login, tablet));

            phone.Remove(phone.Pins.Single(p => p.Title == "home").Key);    // a pending delete
            Assert.Equal(HttpStatusCode.OK, Sync(login, phone));
            // Traced: the tablet already removed work and added gym, so the stored pins are home
            // and gym. The phone's pending delete then removes home, leaving only gym.
            Assert.Equal(new[] { "gym" }, phone.Pins.Select(p => p.Title));
            Assert.Empty(phone.Changes);
        }
    }
}
