/*
 依次拖入需要指向的按键列表，通过tab键进行指向
*/

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
/// <summary>
/// On start, selects the entry at currentIndex in the EventSystem. Each Tab press moves the
/// selection forward through selectables, wrapping to the start and skipping entries inactive in
/// the hierarchy.
/// </summary>
public class SelectNavigator : MonoBehaviour
{
	public Selectable[] selectables;
	public int currentIndex;

	EventSystem es;

	// Start is called before the first frame update
	void Start()
	{
		if (selectables.Length == 0)
		{
			Debug.LogError("Error in SelectNavigator");
		}
		es = EventSystem.current;
		es.SetSelectedGameObject(selectables[currentIndex].gameObject);

	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			Selectable next = GetNextSelectable();
			if (next != null)
			{
				es.SetSelectedGameObject(next.gameObject);
			}
		}
	}
	/// <summary>
	/// Advances at least one step and at most selectables.Length steps, stopping at the first
	/// active entry; currentIndex keeps the new position for the next Tab.
	/// </summary>
	Selectable GetNextSelectable()
	{
		int count = 0;
		do
		{
			count++;
			currentIndex++;
			if (currentIndex >= selectables.Length)
			{
				currentIndex = 0;
			}
		}
		while (!selectables[currentIndex].gameObject.activeInHierarchy && count < selectables.Length);//活跃才接受


		if (count > selectables.Length)
		{
			return null;
		}
		return selectables[currentIndex];
	}
}
}
