using UnityEngine;

/// <summary>
/// One group on the Upgrades screen (prefab "UIElements/UpgradeButton"): a title and one row per
/// bonus, each with an icon, a name and a value.
/// </summary>
public class UpgradeButton : MonoBehaviour
{
	public UIWidget m_Container;
	public UILabel m_TitleLabel;

	public int m_EntryHeight = 60;

	private int m_EntryCount = 0;

	public void Init(string title)
	{
		m_TitleLabel.text = title;
	}

	/// <summary>
	/// Adds a row below the previous ones and grows the container to fit.
	/// </summary>
	public void AddEntry(string spriteName, string name, string text)
	{
		GameObject entry = new GameObject("Entry" + m_EntryCount.ToString("0"));
		entry.transform.SetParent(m_Container.transform, false);
		entry.transform.localPosition = new Vector3(0f, -m_EntryHeight * (m_EntryCount + 1), 0f);
		entry.AddComponent<UISprite>().spriteName = spriteName;
		AddLabel(entry, "Name", name);
		AddLabel(entry, "Text", text);

		m_EntryCount++;
		m_Container.height = m_EntryHeight * (m_EntryCount + 1);
	}

	private void AddLabel(GameObject entry, string objectName, string text)
	{
		GameObject label = new GameObject(objectName);
		label.transform.SetParent(entry.transform, false);
		label.AddComponent<UILabel>().text = text;
	}
}
