/*
 * Finds a pin by its Guid key, returning null when none matches, and treats two pins as equal if
 * == holds or both share a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BingleMaps.Models;

namespace BingleMaps.Extensions
{
	public static class UserPinExtensions
	{
		public static UserPin GetUserPin( this IEnumerable<UserPin> source, Guid key )
		{
			return source.FirstOrDefault( pin => pin.Key == key );
		}

		public static bool Equals( UserPin pin1, UserPin pin2 )
		{
			if ( pin1 == pin2 )
				return true;

			if ( pin1 == null || pin2 == null )
				return false;

			return pin1.Key == pin2.Key;
		}
	}
}
