// Stand-in for MyBox.ReadOnlyAttribute (MyBox asset): an inspector marker only.
using UnityEngine;

namespace MyBox
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute { }
}
