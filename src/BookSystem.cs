/*
 * Drives a shared page bar with a page counter and next and previous buttons. Start caches the bar
 * and wires the buttons. SetUI shows or hides the bar and stores the callback that the buttons
 * invoke, with true for next and false for previous.
 */
using UnityEngine;
using UnityEngine.UI;

public static class BookSystem
{
	private static GameObject parentObject;
	private static Text pageText;

	private static BoolFunction pageTurnCallback;

	public static void Start()
	{
		pageText = GOCache.Find("/CANVAS/book_pages_system/page_number").GetComponent<Text>();
		GOCache.Find("/CANVAS/book_pages_system/next_button").GetComponent<Button>().onClick.AddListener(nextPressed);
		GOCache.Find("/CANVAS/book_pages_system/previous_button").GetComponent<Button>().onClick.AddListener(previousPressed);

		parentObject = GOCache.Find("/CANVAS/book_pages_system");
		parentObject.SetActive(false);
	}

	public static void SetUI(bool value, BoolFunction pageTurnCallback = null, bool includeArrows = true)
	{
		parentObject.SetActive(value);

		GOCache.Find("/CANVAS/book_pages_system/next_button").SetActive(includeArrows);
		GOCache.Find("/CANVAS/book_pages_system/previous_button").SetActive(includeArrows);

		// The callback is replaced on every call, so hiding with the default argument clears it
		// and later clicks do nothing.
		BookSystem.pageTurnCallback = pageTurnCallback;
	}

	public static void UpdatePageNumber(int currentPage, int maxPage)
	{
		pageText.text = $"{currentPage}/{maxPage}";
	}

	private static void nextPressed()
	{
		pageTurnCallback?.Invoke(true);
	}

	private static void previousPressed()
	{
		pageTurnCallback?.Invoke(false);
	}
}
