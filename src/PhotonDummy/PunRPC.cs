/*
 * Attribute class with no members, so applying it adds only a marker.
 */
using System;

namespace PhotonDummy
{
	public class PunRPC : Attribute
	{
	}
}
