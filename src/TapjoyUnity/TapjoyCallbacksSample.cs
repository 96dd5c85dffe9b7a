/*
 * Overrides the runtime callbacks so the user id lookup returns an empty string.
 */
using UnityEngine;

namespace TapjoyUnity {
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		public override string GetFyberUserId()
		{
			return string.Empty;
		}
	}
}
