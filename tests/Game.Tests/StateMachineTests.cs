using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
	readonly List<string> log = new List<string>();

	StateMachine_Int Make()
	{
		StateMachine_Int sm = new StateMachine_Int(3);
		sm.Setup();
		sm.AddState(0, p => log.Add("A:" + p));
		sm.AddState(1, p => log.Add("B:" + p));
		return sm;
	}

	[Fact]
	public void ChangeStateExitsTheOldStateEntersTheNewAndUpdatesIt()
	{
		StateMachine_Int sm = Make();
		sm.ChangeState(1);
		sm.Update();
		sm.ChangeState(0);
		Assert.Equal(new[] { "A:EXIT", "B:ENTER", "B:UPDATE", "B:EXIT", "A:ENTER" }, log);
		Assert.Equal(0, sm.currentState);
	}

	[Fact]
	public void TheSameStateIsSkippedUnlessForced()
	{
		StateMachine_Int sm = Make();
		sm.Update();
		sm.ChangeState(0);
		Assert.Empty(log);
		sm.ChangeState(0, true);
		Assert.Equal(new[] { "A:EXIT", "A:ENTER" }, log);
	}

	[Fact]
	public void AStateWithoutAFunctionLeavesUpdateIdle()
	{
		StateMachine_Int sm = Make();
		sm.ChangeState(2);
		sm.Update();
		Assert.Equal(new[] { "A:EXIT" }, log);
		Assert.Equal(2, sm.currentState);
	}
}
