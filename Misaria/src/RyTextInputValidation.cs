/*
 * Provides pluggable validators for text input fields. Each is a ScriptableObject asset whose
 * Validate decides whether a string is acceptable, and it can be linked back to its field through
 * SetTextInputField. Subclasses check e-mail shape, minimum length, non-empty text and a
 * configurable regular expression.
 */
using UnityEngine;

[System.Serializable]
[InspectorName("Abstract TextValidation Functionality")]
[InspectorTooltip("Implement an own class")]
public abstract class RyTextInputValidation:ScriptableObject
{
	/// <summary>
	/// Serialized, so the link to the field is stored with the asset.
	/// </summary>
	[SerializeField]
	protected RyGUItextInputField				m_TextInputField;

	public RyGUItextInputField TextInputField
	{
		get { return m_TextInputField; }
	}
	public void SetTextInputField(RyGUItextInputField textInputField)
	{
		m_TextInputField = textInputField;
	}

	public abstract bool Validate(string text);

	/// <summary>
	/// Hook for editor code; the base and the overrides shown do nothing.
	/// </summary>
	public virtual void EditorFunctions()
	{
	}
}

[System.Serializable]
[InspectorName("EMail")]
[InspectorTooltip("Test if the input text is an E-Mail")]
public class RyTextInputValidation_EMail:RyTextInputValidation
{
	/// <summary>
	/// The pattern is anchored, so the whole text must be the address.
	/// </summary>
	private const string			RegexString = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\." + @")+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

	public override bool Validate(string text)
	{
		// Regex.IsMatch throws on a null string, and an empty string fails the pattern.
		return System.Text.RegularExpressions.Regex.IsMatch(text, RegexString);
	}
}

[System.Serializable]
[InspectorName("Minimum Text Length")]
[InspectorTooltip("Test if the input text has the required length")]
public class RyTextInputValidation_MinChars:RyTextInputValidation
{
	public int						m_MinChars;

	public override bool Validate(string text)
	{
		// Length counts UTF-16 code units, so a character outside the basic plane counts as two. A
		// value of 0 or less accepts every string, including the empty one.
		return text.Length >= m_MinChars;
	}

	public override void EditorFunctions()
	{

	}
}

[System.Serializable]
[InspectorTooltip("Test if the input text is nothing - and reverse that")]
[InspectorName("No Nothing")]
public class RyTextInputValidation_NoNothing:RyTextInputValidation
{
	public override bool Validate(string text)
	{
		// Rejects both null and empty text; a single space passes.
		return !string.IsNullOrEmpty(text);
	}
}

[System.Serializable]
[InspectorTooltip("Test if the given regular expression is a match")]
[InspectorName("Regular Expression")]
public class RyTextInputValidation_Regex:RyTextInputValidation
{
	/// <summary>
	/// The default matches only a text made wholly of characters outside the set, so "a&lt;" and
	/// empty strings fail.
	/// </summary>
	public string					m_RegexPattern = @"^[^<>\\ &\#]+$";

	public override bool Validate(string text)
	{
		// A custom pattern without ^ and $ succeeds when any part of the text matches.
		return System.Text.RegularExpressions.Regex.IsMatch(text, m_RegexPattern);
	}

	public override void EditorFunctions()
	{
		
	}
}
