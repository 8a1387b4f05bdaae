/*
 * Contract for movement code that is handed a NavMeshAgent in each Update call.
 */
using UnityEngine;

public interface UserMovement {

	void Update(NavMeshAgent navigation);
}
