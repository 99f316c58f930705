/*
 * Holds a single inspector flag, positionFlash, and has no behaviour of its own.
 */
using UnityEngine;

public class GemsonaContainerManager : MonoBehaviour {

	public bool positionFlash;
}
