/*
 * Deactivate hides the GameObject this component is attached to.
 */
using UnityEngine;

public class WindowUtil : MonoBehaviour {

	public void Deactivate() {
		gameObject.SetActive(false);
	}
}
