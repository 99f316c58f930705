/*
 * Plain data for one camera rectangle change: its frame number, flag, size, position and time in
 * milliseconds.
 */
using UnityEngine;

public class CameraRect {
	public uint nroFrameChange;
	public bool valorCameraRect;
	public Vector3 sizeCameraRect;
	public Vector3 posCameraRect;

    public float msPosition;

}
