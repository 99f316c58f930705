// Stand-in for Signalphire's AndroidBuddy permissions plugin: there is no Android device; a permission can be requested, and the
// request answers granted, as a user who says yes to the system's dialog; a test may clear UserGrants to have it refused.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionRequestResult
{
	public Signalphire.AndroidBuddyPermissions.StatusResponse Status;
	public bool NeverAskAgain;
}

namespace Signalphire
{
	public static class AndroidBuddyPermissions
	{
		public enum StatusResponse
		{
			PERMISSION_GRANTED,
			PERMISSION_DENIED,
			PERMISSION_RESPONSE_CAN_REQUEST,
			PERMISSION_RESPONSE_PROVIDE_RATIONALE
		}
	}

	public class AndroidBuddy
	{
		static AndroidBuddy instance;

		public static event Action<List<AndroidPermissionRequestResult>> OnAndroidPermissionCallback;

		public static bool UserGrants = true;

		public static AndroidBuddy Instance
		{
			get
			{
				if(instance == null)
					instance = new AndroidBuddy();
				return instance;
			}
		}

		public void ControlledInitialize()
		{
		}

		public AndroidBuddyPermissions.StatusResponse GetAndroidPermissionStatus(string permission)
		{
			return AndroidBuddyPermissions.StatusResponse.PERMISSION_RESPONSE_CAN_REQUEST;
		}

		public void RequestAndroidPermissions(string[] permissions)
		{
			List<AndroidPermissionRequestResult> results = new List<AndroidPermissionRequestResult>();
			foreach(string permission in permissions)
				results.Add(new AndroidPermissionRequestResult { Status = UserGrants ? AndroidBuddyPermissions.StatusResponse.PERMISSION_GRANTED : AndroidBuddyPermissions.StatusResponse.PERMISSION_DENIED });
			if(OnAndroidPermissionCallback != null)
				OnAndroidPermissionCallback(results);
		}

		public void GotoAppSettings()
		{
			Debug.Log("AndroidBuddy: GotoAppSettings (no Android device)");
		}
	}
}
