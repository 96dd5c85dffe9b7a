// Stand-in for iTween: ValueTo tweens a float linearly over game seconds, one step each frame, and
// sends onUpdate(value) and onComplete() by name to the components of the target objects, as
// Unity's SendMessage does (any access level). The tween is a component on the tweened object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable args;
	private float from;
	private float to;
	private float duration;
	private float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		tween.from = Convert.ToSingle(args["from"] ?? 0f);
		tween.to = Convert.ToSingle(args["to"] ?? 0f);
		tween.duration = Convert.ToSingle(args["time"] ?? 1f);
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		bool done = elapsed >= duration;
		Send("onUpdate", done ? to : Mathf.Lerp(from, to, elapsed / duration));
		if (done)
		{
			Destroy(this);
			Send("onComplete");
		}
	}

	private void Send(string key, params object[] values)
	{
		string message = args[key] as string;
		GameObject target = args[key + "Target"] as GameObject ?? gameObject;
		if (message == null || target == null)
		{
			return;
		}
		foreach (Behaviour component in target.GetComponents<Behaviour>())
		{
			Host.Send(component, message, values);
		}
	}
}
