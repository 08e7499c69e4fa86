/// <summary>
/// What a state machine hands its state functions: the phase they are called in, and the function type.
/// </summary>
public class StateMachineDef
{
	public enum Phase
	{
		ENTER,
		UPDATE,
		EXIT,
	}

	public delegate void Function( Phase phase );
}
