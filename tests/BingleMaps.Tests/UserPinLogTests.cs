/*
 * Checks how UserPinLog keeps its Pins list and its Changes log in step. Add assigns a key and
 * logs an Add. Remove and RemoveCheckedPins either erase an unsynced Add or log a Delete.
 */
using System;
using System.Linq;
using BingleMaps.Models;
using Xunit;

namespace BingleMaps.Tests
{
    public class UserPinLogTests
    {
        [Fact]
        public void AddGivesTheClientAFreshKeyAndLogsTheAdd()
        {
            var log = new UserPinLog();
            var pin = new UserPin { Key = Guid.Empty };

            // Add must replace an empty key, since changes are looked up by key.
            log.Add(pin);

            Assert.NotEqual(Guid.Empty, pin.Key);
            Assert.Same(pin, log.Pins.Single());
            Assert.Equal(UserPinAction.Add, log.GetChange(pin.Key).Action);
        }

        [Fact]
        public void RemovingAPinAddedSinceTheLastSyncLeavesNoTrace()
        {
            var log = new UserPinLog();
            var pin = new UserPin();
            log.Add(pin);

            // The pin was never synced, so its logged Add is dropped and no Delete is recorded.
            log.Remove(pin.Key);

            Assert.Empty(log.Pins);
            Assert.Empty(log.Changes);
        }

        [Fact]
        public void RemovingASyncedPinLogsADelete()
        {
            var synced = new UserPin { Key = Guid.NewGuid() };
            var log = new UserPinLog();
            // Adding through Pins directly skips the log, which models a pin that is already
            // synced.
            log.Pins.Add(synced);

            log.Remove(synced.Key);

            Assert.Empty(log.Pins);
            Assert.Equal(UserPinAction.Delete, log.GetChange(synced.Key).Action);
        }

        [Fact]
        public void RemovingALoggedKeyWithNoPinTurnsItsChangeIntoADelete()
        {
            var key = Guid.NewGuid();
            var log = new UserPinLog();
            // A logged change with no matching pin in Pins.
            log.Changes.Add(new UserPinChange { Key = key, Action = UserPinAction.Add });

            log.Remove(key);

            Assert.Equal(UserPinAction.Delete, log.GetChange(key).Action);
        }

        [Fact]
        public void RemoveCheckedPinsRemovesOnlyTheCheckedOnes()
        {
            var log = new UserPinLog();
            var kept = new UserPin { Title = "kept" };
            var synced = new UserPin { Key = Guid.NewGuid(), IsChecked = true };
            log.Add(new UserPin { IsChecked = true });
            log.Add(kept);
            log.Pins.Add(synced);

            log.RemoveCheckedPins();

            Assert.Same(kept, log.Pins.Single());
            // The checked new pin's Add is erased, the kept pin's Add stays, and the synced
            // checked pin adds a Delete at the end.
            Assert.Equal(new[] { UserPinAction.Add, UserPinAction.Delete }, log.Changes.Select(c => c.Action));
            Assert.Equal(synced.Key, log.Changes.Last().Key);
        }
    }
}
