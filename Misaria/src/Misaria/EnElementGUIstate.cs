namespace Misaria
{
/// <summary>
/// Drawing state of a GUI element. The names are the state names of the theme XML, which
/// RyGUIhelper.EnElementGUIstateFromString parses with Enum.Parse.
/// </summary>
public enum EnElementGUIstate
{
	normal,
	hover,
	active,
	toggled,
	toggled_hover,
}
}
