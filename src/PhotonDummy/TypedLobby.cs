/*
 * Names a lobby and its type; the parameterless constructor and Default give an empty name with
 * LobbyType.Default, which IsDefault reports as true.
 */
using System;

namespace PhotonDummy
{
	public class TypedLobby
	{
		public string Name;

		public LobbyType Type;

		public TypedLobby()
		{
			this.Name = string.Empty;
			this.Type = LobbyType.Default;
		}

		public TypedLobby(string name, LobbyType type)
		{
			this.Name = name;
			this.Type = type;
		}

		public static readonly TypedLobby Default = new TypedLobby();

		public bool IsDefault
		{
			get { return Type == LobbyType.Default && String.IsNullOrEmpty(Name); }
		}
	}
}
