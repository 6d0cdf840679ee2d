using System.Collections.Generic;

/// <summary>
/// The gates of a route in the order the bus went through them: the gates it entered sections by and
/// the gates it left them by. Saved as arrays of gate ids.
/// </summary>
public class GateVisited
{
    List<Gate> _entered = new List<Gate>();
    List<Gate> _exited = new List<Gate>();

    public void Add(Gate gate, bool entered)
    {
        (entered ? _entered : _exited).Add(gate);
    }

    /// <summary>
    /// The last gate entered (or left, with entered false); null when there is none.
    /// </summary>
    public Gate GetLastVisited(bool entered = true)
    {
        List<Gate> list = entered ? _entered : _exited;
        return list.Count > 0 ? list[list.Count - 1] : null;
    }

    public void RemoveLastVisited(bool entered)
    {
        List<Gate> list = entered ? _entered : _exited;
        if (list.Count > 0)
        {
            list.RemoveAt(list.Count - 1);
        }
    }

    /// <summary>
    /// Restores saved gates. They carry only their ids; the live gates of a section give the rest.
    /// </summary>
    public void SetGateArray(string[] enterGates, string[] exitGates)
    {
        _entered = ToGates(enterGates);
        _exited = ToGates(exitGates);
    }

    public string[] GetEnterGateArray()
    {
        return _entered.ConvertAll(g => g.id).ToArray();
    }

    public string[] GetExitGateArray()
    {
        return _exited.ConvertAll(g => g.id).ToArray();
    }

    static List<Gate> ToGates(string[] ids)
    {
        List<Gate> gates = new List<Gate>();
        if (ids != null)
        {
            foreach (string id in ids)
            {
                gates.Add(new Gate { id = id });
            }
        }
        return gates;
    }
}
