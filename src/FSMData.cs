/// <summary>
/// Optional data handed to State.Enter by FiniteStateMachine.SetState.
/// </summary>
public class FSMData
{
	public string StringData { get; set; }
}
