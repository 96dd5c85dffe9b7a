/*
 * Forces an input field's text to lowercase as it is typed; the comparison stops the rewrite from
 * repeating through onValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	[RequireComponent(typeof(InputField))]
	public class UsernameInputField : MonoBehaviour
	{
		InputField field;

		void Awake()
		{
			field = GetComponent<InputField>();
			field.onValueChanged.AddListener(ValueChanged);
		}

		public void ValueChanged(string newText)
		{
			var lowerCaseText = newText.ToLower();
			if (newText != lowerCaseText)
			{
				field.text = lowerCaseText;
			}
		}
	}
}
