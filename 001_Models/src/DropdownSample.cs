/*
 * Button handler that shows the selected index of each dropdown, or an error when the second
 * dropdown's value is below 0.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI text;
	[SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
	[SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

	public void OnButtonClick()
	{
		text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
	}
}
