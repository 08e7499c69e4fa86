/*
 * Empty class with no members, so it carries no data.
 */
namespace PhotonDummy
{
	public class OperationResponse
	{
	}
}
