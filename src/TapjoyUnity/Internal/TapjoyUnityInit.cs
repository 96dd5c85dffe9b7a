using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity.Internal{
	public sealed class TapjoyUnityInit : MonoBehaviour 
	{
	#if UNITY_ANDROID
		void Awake()
		{
			ApiBindingAndroid.Install();
		}
	#endif
	}
}
