/*
 * Merge copies every key of addHash into target and overwrites existing values; a null or
 * same-object argument changes nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PhotonDummy
{
	public static class Extensions
	{
		public static void Merge(this IDictionary target, IDictionary addHash)
		{
			if (addHash == null || target.Equals(addHash))
			{
				return;
			}

			foreach (var key in addHash.Keys)
			{
				target[key] = addHash[key];
			}
		}
	}
}
