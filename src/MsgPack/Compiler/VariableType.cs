/*
 * Marks whether a compiler variable is a local or an argument.
 */
namespace MsgPack.Compiler
{
	public enum VariableType
	{
		Local,
		Arg,
	}
}
