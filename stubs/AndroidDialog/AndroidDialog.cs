// Stand-in for the Android native dialog plug-in: a yes/no dialog that reports its answer with a
// "complete" event whose data is an AndroidDialogResult. No Android here, so nothing is shown and
// no answer comes.
using System;
using System.Collections.Generic;

public enum AndroidDialogResult
{
    YES,
    NO
}

public class CEvent
{
    public readonly object dispatcher;
    public readonly object data;
}

public class AndroidDialog
{
    private readonly Dictionary<string, List<Action<CEvent>>> m_Listeners = new Dictionary<string, List<Action<CEvent>>>();

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        return new AndroidDialog();
    }

    public void addEventListener(string eventName, Action<CEvent> listener)
    {
        List<Action<CEvent>> list;
        if (!m_Listeners.TryGetValue(eventName, out list))
        {
            m_Listeners[eventName] = list = new List<Action<CEvent>>();
        }
        list.Add(listener);
    }

    public void removeEventListener(string eventName, Action<CEvent> listener)
    {
        List<Action<CEvent>> list;
        if (m_Listeners.TryGetValue(eventName, out list))
        {
            list.Remove(listener);
        }
    }
}
