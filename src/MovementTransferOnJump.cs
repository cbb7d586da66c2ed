/*
 * Serializable enum of four options for how movement carries over on a jump.
 */
using UnityEngine;

[System.Serializable]
public enum MovementTransferOnJump {
	None,
	InitTransfer,
	PermaTransfer,
	PermaLocked,
}
