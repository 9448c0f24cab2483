/*
 * Extends the Unity Button so a key code string from ServerMessageHandler can also click it, and
 * so presses inside an optional dead zone are ignored. It subscribes to key code messages on
 * enable and unsubscribes on disable, and isPressed records whether a pointer press is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomButton : Button
{
    [SerializeField] private RectTransform deadZone;

    public bool isPressed { get ; private set; } = false;
    public string KeyCodeID = "";
    public ScrollRect ScrollRect { get; private set; }

    /// <summary>
    /// Keeps the scroll view above the button.
    /// </summary>
    public void FindCorrectScrollRect()
    {
        ScrollRect = GetComponentInParent<ScrollRect>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Key codes from the device are only subscribed to during play, as in ConnectData.
        if (Application.isPlaying)
        {
            ServerMessageHandler.Instance.OnKeyCodeMessageReceive += HandleServerMessage;
        }
    }

    protected override void OnDisable()
    {
        if (Application.isPlaying)
        {
            ServerMessageHandler.Instance.OnKeyCodeMessageReceive -= HandleServerMessage;
        }
        base.OnDisable();
    }

    /// <summary>
    /// An empty KeyCodeID never matches, so buttons without an ID ignore every message, as do
    /// non-interactable ones.
    /// </summary>
    private void HandleServerMessage(string serverMsg)
    {
        if (KeyCodeID != "" && serverMsg == KeyCodeID && interactable)
        {
            onClick.Invoke();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (interactable)
        {
            if (deadZone == null)
            {
                base.OnPointerDown(eventData);
                isPressed = true;
                return;
            }

            Vector2 localMousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                deadZone, Input.mousePosition, null, out localMousePosition);

            // Dividing by half the rect size makes magnitude above 1 mean outside the ellipse
            // centred on the pivot; a 200x100 zone and point (80,40) give (0.8,0.8), magnitude
            // about 1.13, so the press passes.
            if ((localMousePosition / (deadZone.rect.size / 2.0f)).magnitude > 1.0f)
            {
                base.OnPointerDown(eventData);
                isPressed = true;
                return;
            }
            isPressed = false;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (interactable)
        {
            base.OnPointerUp(eventData);
            isPressed = false;
        }
    }
}
