using UnityEngine;
using UnityEngine.UI;

public class CreditsUI : MonoBehaviour
{

	public GameObject creditEntryPrefab;

	public GameObject creditEntryParent;

	public CreditsDatabase creditsDatabase;

	public ScrollRect scrollRect;

	private float progress;

	private bool autoScrolling;

	private bool creditsInitialised;

	private readonly float SCROLL_SPEED = 0.05f;

	public void PopulateCredits()
	{
		autoScrolling = true;
		progress = 0.0f;

		// If already initialised, return before creating more entries and sizing them
		if (creditsInitialised)
		{
			return;
		}

		// Remove any existing entries
		foreach (Transform child in creditEntryParent.transform)
		{
			Destroy(child.gameObject);
		}

		// Add entries for each credit info in the database
		foreach (CreditEntry creditEntry in creditsDatabase.credits)
		{
			GameObject creditEntryObject = Instantiate(creditEntryPrefab);
			creditEntryObject.transform.SetParent(creditEntryParent.transform);
			creditEntryObject.GetComponent<CreditsEntryUI>().SetContent(creditEntry);
		}

		// Set rect according to number of credits
		float height = creditsDatabase.credits.Count * creditEntryPrefab.GetComponent<LayoutElement>().preferredHeight;
		RectTransform parentTransform = creditEntryParent.GetComponent<RectTransform>();
		parentTransform.sizeDelta = new Vector2(parentTransform.sizeDelta.x, height);

		// Set credits as being already initialised
		creditsInitialised = true;
	}

	public void CloseButtonPress()
	{
		SetState(false);
	}

	public void SetState(bool show)
	{
		this.gameObject.SetActive(show);
	}

	void Update()
	{
		if (autoScrolling)
		{
			progress += Time.deltaTime * SCROLL_SPEED;

			if (scrollRect.verticalNormalizedPosition < 0.001f)
			{
				scrollRect.verticalNormalizedPosition = 0.0f;
				autoScrolling = false;
			}
			else
			{
				scrollRect.verticalNormalizedPosition = Mathf.Lerp(1.0f, 0.0f, progress);
			}
		}
	}

	public void DraggingView()
	{
		autoScrolling = false;
	}
}
