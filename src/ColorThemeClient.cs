/*
 * Tells ColorManager which component to theme and which colour to use.
 */
using UnityEngine;

public class ColorThemeClient : MonoBehaviour
{
    [SerializeField] public ColorScheme.ElementType ThisElementType;
    [SerializeField] public ColorScheme.ConsumingColor ColorToConsume;
}
