// Stand-in for MsgPack.ObjectPacker from the old MessagePack for .NET library the game shipped.
// Unpack<T> hands the bytes to the MessagePack NuGet package with a contractless resolver that
// also sees private members: a MessagePack map is read into a T made with its parameterless
// constructor, each key filling the field or property of the same name; keys with no matching
// member are skipped. Bad or truncated data throws MessagePack.MessagePackSerializationException.
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		private static readonly MessagePackSerializerOptions s_Options =
			MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolverAllowPrivate.Instance);

		public ObjectPacker()
		{
		}

		/// <summary>
		/// A MessagePack nil gives default(T). A null array is read as empty data and throws.
		/// </summary>
		public T Unpack<T>(byte[] buf)
		{
			return MessagePackSerializer.Deserialize<T>(buf, s_Options);
		}
	}
}
