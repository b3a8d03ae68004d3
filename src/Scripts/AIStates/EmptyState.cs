using UnityEngine;

//used to close out an AI state at the beginning of initialization.
public class EmptyState : AIState {
	
	/// <summary>
	/// Sets nothing, so instances carry no state.
	/// </summary>
	public EmptyState(){

	}
}
