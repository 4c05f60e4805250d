using System;

namespace BingleMaps.Models
{
    /// <summary>
    /// One pending local change of a pin, keyed by the pin's Key.
    /// </summary>
    public class UserPinChange
    {
        public Guid Key { get; set; }
        public UserPinAction Action { get; set; }
    }
}
