// Stand-in for NGUI's Localization and UILocalize: texts from Resources/Localization.csv ("KEY,English,German,..." header, one key per line).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> s_Texts;
	static string[] s_Languages = new string[0];
	static int s_Index;
	static string s_Language;

	// Raised after the language changes; UILocalize labels re-read their text.
	public static event System.Action onLocalize;

	// Setting an unknown language selects the first column.
	public static string language
	{
		get { Load(); return s_Language; }
		set
		{
			Load();
			int index = System.Array.IndexOf(s_Languages, value);
			s_Index = index < 0 ? 0 : index;
			s_Language = s_Languages.Length > 0 ? s_Languages[s_Index] : value;
			if (onLocalize != null)
				onLocalize();
		}
	}

	// The text in the current language, or the key itself when missing.
	public static string Get(string key)
	{
		Load();
		string[] texts;
		if (key == null || !s_Texts.TryGetValue(key, out texts))
			return key;
		return s_Index < texts.Length ? texts[s_Index] : "";
	}

	public static string Get(string key, bool warnIfMissing) { return Get(key); }

	public static bool Exists(string key)
	{
		Load();
		return s_Texts.ContainsKey(key);
	}

	static void Load()
	{
		if (s_Texts != null)
			return;
		s_Texts = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		List<List<string>> rows = asset != null ? ParseCsv(asset.text) : new List<List<string>>();
		if (rows.Count > 0)
			s_Languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
			if (rows[r][0].Length > 0)
				s_Texts[rows[r][0]] = rows[r].GetRange(1, rows[r].Count - 1).ToArray();
		s_Language = s_Languages.Length > 0 ? s_Languages[0] : s_Language;
	}

	// Fields are split on commas; a quoted field may hold commas and line breaks, with "" for a quote. "\n" in a text is a line break.
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		text = text.TrimStart('\uFEFF').Replace("\r\n", "\n");
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
					field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"')
					field.Append(text[++i]);
				else
					quoted = false;
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(field.ToString().Replace("\\n", "\n"));
				field.Clear();
				if (c == '\n')
				{
					rows.Add(row);
					row = new List<string>();
				}
			}
			else
				field.Append(c);
		}
		row.Add(field.ToString().Replace("\\n", "\n"));
		rows.Add(row);
		return rows;
	}
}

// Sets its label's text from a localization key when it starts, and again when the language changes.
public class UILocalize : MonoBehaviour
{
	// With no key, the label's own text is the key.
	public string key;
	bool m_HasStarted;

	void Start()
	{
		m_HasStarted = true;
		OnLocalize();
	}

	void OnEnable()
	{
		Localization.onLocalize += OnLocalize;
		if (m_HasStarted)
			OnLocalize();
	}

	void OnDisable()
	{
		Localization.onLocalize -= OnLocalize;
	}

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key) && label != null)
			key = label.text;
		if (!string.IsNullOrEmpty(key) && label != null)
			label.text = Localization.Get(key);
	}
}
