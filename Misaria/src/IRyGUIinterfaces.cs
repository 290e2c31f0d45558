/// <summary>
/// Marker interfaces of the GUI elements: controls that take input, elements drawn with a themed
/// style, and elements showing localised text. Nothing is called through them.
/// </summary>
public interface IRyGUIcontrol
{
}

public interface IRyGUIstyled
{
}

public interface IRyGUIlocalised
{
}
