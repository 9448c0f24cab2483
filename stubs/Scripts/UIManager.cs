// Stand-in for the UI pack's UIManager: ColorManager and PopUp only hold a field of this type.
using UnityEngine;

public class UIManager : ScriptableObject
{
}
